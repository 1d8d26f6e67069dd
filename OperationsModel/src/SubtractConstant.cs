/*
 * Makes the shared constant-arithmetic behaviour perform subtraction by naming the operation.
 */
namespace Operations.Model
{
    class SubtractConstant :WaveformConstantArithmetic
    {
        public SubtractConstant()
        {
            ArithmeticOperation = "Subtraction";
        }
    }
}
