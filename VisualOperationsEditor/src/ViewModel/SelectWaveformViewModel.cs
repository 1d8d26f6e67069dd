using Operations.Model;

namespace VisualOperationsEditor.ViewModel
{
    /// <summary>
    /// Diagram symbol model for the Select Waveform block: holds the operation the editor wires for
    /// the preview of the blocks after it.
    /// </summary>
    internal class SelectWaveformViewModel
    {
        public SelectWaveform selectWaveformVisualEditor { get; set; } = new SelectWaveform();
    }
}
