/*
 * Hosts a FileExplorerUserControl that lists the .txt, .csv and .log files of the working
 * directory. A double-click on a file shows the text the control reports in a message box.
 */
using System.IO;
using System.Windows;

namespace FileExplorerExample
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // Extensions first: setting DirectoryPath lists the folder at once.
            explorer.SupportedFileExtensions = new[] { ".txt", ".csv", ".log" };
            explorer.DirectoryPath = Directory.GetCurrentDirectory();
        }

        private void Explorer_DoubleClickedOnFile(object sender, FileExplorerUserControl.FileExplorerUserControl.StringEventArg e)
        {
            MessageBox.Show(this, e.Text, "Double-clicked file");
        }
    }
}
