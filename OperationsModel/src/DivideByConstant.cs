/*
 * Makes the shared constant-arithmetic behaviour perform division by naming the operation.
 */
namespace Operations.Model
{
    class DivideByConstant :WaveformConstantArithmetic
    {
        public DivideByConstant()
        {
            ArithmeticOperation = "Division";
        }
    }
}
