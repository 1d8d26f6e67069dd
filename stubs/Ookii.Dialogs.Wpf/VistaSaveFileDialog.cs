// Stand-in for Ookii.Dialogs.Wpf.VistaSaveFileDialog (Ookii.Dialogs.Wpf package): hands on to the
// .NET Framework save dialog Microsoft.Win32.SaveFileDialog.
using System.Windows;

namespace Ookii.Dialogs.Wpf
{
    public class VistaSaveFileDialog
    {
        private readonly Microsoft.Win32.SaveFileDialog _dialog = new Microsoft.Win32.SaveFileDialog();

        public string FileName { get { return _dialog.FileName; } set { _dialog.FileName = value; } }
        public string InitialDirectory { get { return _dialog.InitialDirectory; } set { _dialog.InitialDirectory = value; } }
        public string DefaultExt { get { return _dialog.DefaultExt; } set { _dialog.DefaultExt = value; } }
        public string Filter { get { return _dialog.Filter; } set { _dialog.Filter = value; } }

        public bool? ShowDialog(Window owner)
        {
            return owner == null ? _dialog.ShowDialog() : _dialog.ShowDialog(owner);
        }
    }
}
