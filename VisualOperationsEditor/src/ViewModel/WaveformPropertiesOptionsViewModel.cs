using System;

namespace VisualOperationsEditor.ViewModel
{
    /// <summary>
    /// Model for the waveform properties options dialog; raising CloseWindow closes the dialog.
    /// </summary>
    internal class WaveformPropertiesOptionsViewModel
    {
        public event EventHandler CloseWindow;
    }
}
