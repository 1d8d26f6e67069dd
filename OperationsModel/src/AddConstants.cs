/*
 * Names this ConstantArithmetic subclass's operation "Addition" when it is constructed.
 */
namespace Operations.Model
{
    class AddConstants : ConstantArithmetic
    {
        public AddConstants() : base()
        {
            ArithmeticOperation = "Addition";
        }
    }
}
