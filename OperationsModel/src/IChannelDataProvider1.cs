using System.Collections.Generic;

using WeldMonitorCommonClasses.Model;

namespace Operations.Model
{
	/// <summary>
	/// Provides list of enabled ChannelDatav1's and a set of time series of channel data
	/// </summary>
    internal interface IChannelDataProvider1 
	{
		/// <summary>
		/// provides channel data parameters
		/// </summary>
		/// <returns>list of channel data parameters</returns>
		List<ChannelDatav1> GetChannels();

		/// <summary>
		/// gets the sample values
		/// </summary>
		/// <returns>a list indexed by channel id containing the sample values</returns>
		List<float[]> GetChannelData();

	}
}
