/*
 * Names this ConstantArithmetic subclass's operation "Multiplication" when it is constructed.
 */
namespace Operations.Model
{
    class MultiplyConstants : ConstantArithmetic
    {
        public MultiplyConstants() : base()
        {
            ArithmeticOperation = "Multiplication";
        }
    }
}
