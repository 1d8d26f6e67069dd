/*
 * Makes the shared two-waveform arithmetic behaviour perform multiplication by naming the
 * operation.
 */
namespace Operations.Model
{
    class MultiplyWaveforms :WaveformArithmetic
    {
        public MultiplyWaveforms()
        {
            ArithmeticOperation = "Multiplication";
        }
    }
}
