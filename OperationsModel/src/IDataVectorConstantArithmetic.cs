/*
 * Declares a settable pairing of a data vector source with an optional constant.
 */
namespace Operations.Model
{
    interface IDataVectorConstantArithmetic
    {
        IDataVectorProvider IDVP { get; set; }
        /// <summary>
        /// Nullable, so an implementation can hold no constant at all.
        /// </summary>
        double? Constant { get; set; }

    }
}
