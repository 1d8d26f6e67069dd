/*
 * Makes the shared constant-arithmetic behaviour perform addition by naming the operation.
 */
namespace Operations.Model
{
    class AddConstant :WaveformConstantArithmetic
    {
        public AddConstant()
        {
            ArithmeticOperation = "Addition";
        }
    }
}
