using System.Linq;

namespace Operations.Model
{
	/// <summary>
	/// Reads samples data from an ISampleProvider.
	/// </summary>
    internal interface ISampleReader
    {
		/// <summary>
		/// A sample provider to read samples from
		/// </summary>
        ISampleProvider ISP { get; set; }
        
    }
}
