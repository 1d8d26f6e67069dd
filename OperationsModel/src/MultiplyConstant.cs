/*
 * Makes the shared constant-arithmetic behaviour perform multiplication by naming the operation.
 */
namespace Operations.Model
{
    class MultiplyConstant :WaveformConstantArithmetic
    {
        public MultiplyConstant()
        {
            ArithmeticOperation = "Multiplication";
        }
    }
}
