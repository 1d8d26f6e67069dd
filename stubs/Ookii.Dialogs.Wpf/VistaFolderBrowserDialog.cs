// Stand-in for Ookii.Dialogs.Wpf.VistaFolderBrowserDialog (Ookii.Dialogs.Wpf package): hands on to
// the .NET Framework folder dialog System.Windows.Forms.FolderBrowserDialog. That dialog has no
// title of its own, so the description is shown in its text line in either case.
using System.Windows.Forms;

namespace Ookii.Dialogs.Wpf
{
    public class VistaFolderBrowserDialog
    {
        public string SelectedPath { get; set; }
        public string Description { get; set; }
        public bool UseDescriptionForTitle { get; set; }

        public bool? ShowDialog()
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.SelectedPath = SelectedPath ?? "";
                dialog.Description = Description ?? "";
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }
                SelectedPath = dialog.SelectedPath;
                return true;
            }
        }
    }
}
