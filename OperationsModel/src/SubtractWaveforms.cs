/*
 * Makes the shared two-waveform arithmetic behaviour perform subtraction by naming the operation.
 */
namespace Operations.Model
{
    class SubtractWaveforms :WaveformArithmetic
    {
        public SubtractWaveforms()
        {
            ArithmeticOperation = "Subtraction";
        }
    }
}
