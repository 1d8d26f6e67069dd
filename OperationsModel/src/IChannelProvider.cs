using System.Collections.Generic;

using WeldMonitorCommonClasses.Model;

namespace Operations.Model
{
	/// <summary>
	/// Provides list of enabled channel datav1s and a set of time series of channel data
	/// </summary>
    internal interface IChannelProvider 
	{
		/// <summary>
		/// provides channel data parameters
		/// </summary>
		/// <returns>list of channel data parameters</returns>
		List<ChannelDatav1> GetChannels();

	}
}
