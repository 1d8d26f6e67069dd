using System;

namespace VisualOperationsEditor.ViewModel
{
    /// <summary>
    /// Model for the 3D data set options dialog; raising CloseWindow closes the dialog.
    /// </summary>
    internal class ThreeDDataSetOptionsViewModel
    {
        public event EventHandler CloseWindow;
    }
}
