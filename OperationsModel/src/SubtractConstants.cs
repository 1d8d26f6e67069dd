/*
 * Names this ConstantArithmetic subclass's operation "Subtraction" when it is constructed.
 */
namespace Operations.Model
{
    class SubtractConstants : ConstantArithmetic
    {
        public SubtractConstants() : base()
        {
            ArithmeticOperation = "Subtraction";
        }
    }
}
