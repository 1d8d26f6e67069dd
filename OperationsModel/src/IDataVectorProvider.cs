using System.Collections.Generic;

using WeldMonitorCommonClasses.Model;

namespace Operations.Model
{
	/// <summary>
	/// Provides fast access to DataVector data.  Returns a numerically indexed list of DataVector's, index of the channel.
	/// </summary>
    public interface IDataVectorProvider
    {
        /// <summary>
        /// Returns DataVector's associated with all "enabled" channels in a system configuration.  
        /// Normally based on an active recipe's ChannelData element.  The list index is the channel id which by convention is one-based
        /// and coincident with the DAQ hardware channel that the data from a given channel came from.  When reading a file the exact value
        /// is obtained from the MetaData in the file.
        /// </summary>
        /// <returns>List of DataVector's indexed by channel id</returns>
        List<DataVector> GetDataVectors();

	}
}
