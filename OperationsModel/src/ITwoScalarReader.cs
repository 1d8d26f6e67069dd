/*
 * Contract for operations that read from two upstream scalar providers.
 */
namespace Operations.Model
{
    interface ITwoScalarReader
    {
        IScalarProvider ISP1 { get; set; }
        IScalarProvider ISP2 { get; set; }
    }
}
