/*
 * Names this ConstantArithmetic subclass's operation "Division" when it is constructed.
 */
namespace Operations.Model
{
    class DivideConstants : ConstantArithmetic
    {
        public DivideConstants() : base()
        {
            ArithmeticOperation = "Division";
        }
    }
}
