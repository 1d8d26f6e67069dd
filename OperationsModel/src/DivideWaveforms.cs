/*
 * Makes the shared two-waveform arithmetic behaviour perform division by naming the operation.
 */
namespace Operations.Model
{
    class DivideWaveforms :WaveformArithmetic
    {
        public DivideWaveforms()
        {
            ArithmeticOperation = "Division";
        }
    }
}
