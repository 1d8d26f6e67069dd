/*
 * Makes the shared two-waveform arithmetic behaviour perform addition by naming the operation.
 */
namespace Operations.Model
{
    class AddWaveforms : WaveformArithmetic
    {
        public AddWaveforms()
        {
            ArithmeticOperation = "Addition";
        }
    }
}
