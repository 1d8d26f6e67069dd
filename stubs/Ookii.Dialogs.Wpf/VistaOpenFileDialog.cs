// Stand-in for Ookii.Dialogs.Wpf.VistaOpenFileDialog (Ookii.Dialogs.Wpf package): hands on to the
// .NET Framework open dialog Microsoft.Win32.OpenFileDialog.
using System.Windows;

namespace Ookii.Dialogs.Wpf
{
    public class VistaOpenFileDialog
    {
        private readonly Microsoft.Win32.OpenFileDialog _dialog = new Microsoft.Win32.OpenFileDialog();

        public string InitialDirectory { get { return _dialog.InitialDirectory; } set { _dialog.InitialDirectory = value; } }
        public string DefaultExt { get { return _dialog.DefaultExt; } set { _dialog.DefaultExt = value; } }
        public string Filter { get { return _dialog.Filter; } set { _dialog.Filter = value; } }
        public bool Multiselect { get { return _dialog.Multiselect; } set { _dialog.Multiselect = value; } }
        public string FileName { get { return _dialog.FileName; } set { _dialog.FileName = value; } }
        public string[] FileNames { get { return _dialog.FileNames; } }

        public bool? ShowDialog(Window owner)
        {
            return owner == null ? _dialog.ShowDialog() : _dialog.ShowDialog(owner);
        }
    }
}
