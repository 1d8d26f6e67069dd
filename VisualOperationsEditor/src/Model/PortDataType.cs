/*
 * Lists the kinds of data a port can carry, with fixed numeric values.
 */
namespace VisualOperationsEditor.Model
{
    public enum PortDataType
    {
        DataVectors = 0,        
        Booleans = 1,
        WaveformProperties = 2,
        Scalars = 3
    }
}
