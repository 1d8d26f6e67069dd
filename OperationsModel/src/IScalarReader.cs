/*
 * Contract for operations that read from one upstream scalar provider.
 */
namespace Operations.Model
{
    interface IScalarReader
    {
        IScalarProvider ISP { get; set; }
    }
}
