namespace Operations.Model
{
	/// <summary>
	/// Implements a single method, GetData() to, when successfully called before a timeout, return a vector
	/// of floats containing all the channel datavalues for a single time slice.  Intended to be available to DAQSampleReader
	/// </summary>
	interface IChannelDataProvider
	{
		/// <summary>
		/// Returns every channel's value for one time slice, one element per channel.
		/// </summary>
		float[]  GetData();
		float GetDataRate();
	}
}
