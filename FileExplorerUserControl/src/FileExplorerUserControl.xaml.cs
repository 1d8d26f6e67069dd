/*
 * Lists the files of one directory whose extensions appear in a configured set, and reports
 * double-clicked files to the host as a WPF user control. Setting DirectoryPath, whether from a
 * binding or from the folder browser dialog, fires the change callback, which rebuilds ListOfFiles
 * from that directory. A missing or unset directory falls back to the process's current directory.
 * A double-click raises DoubleClickedOnFile and then executes SelectedFileCommand, each with the
 * file's full path. As a drop target the control shows a copy effect while dragging, but a drop
 * has no effect.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ookii.Dialogs.Wpf;
using GongSolutions.Wpf.DragDrop;
using System.Windows.Markup;
using System.ComponentModel;

namespace FileExplorerUserControl
{
    /// <summary>
    /// Interaction logic for FileExplorerUserControl.xaml
    /// </summary>
    public partial class FileExplorerUserControl : UserControl, IDropTarget
    {
        /// <summary>
        /// Carries the full path of a double-clicked file to DoubleClickedOnFile handlers.
        /// </summary>
        public class StringEventArg : EventArgs
        {
            public string Text { get; set; }
            public StringEventArg(string str)
            {
                Text = str;
            }
        }

        public event EventHandler<StringEventArg> DoubleClickedOnFile;

        public static readonly DependencyProperty SelectedFileCommandProperty = DependencyProperty.Register(nameof(SelectedFileCommand),typeof(ICommand),typeof(FileExplorerUserControl));

        public ICommand SelectedFileCommand
        {
            get { return (ICommand)GetValue(SelectedFileCommandProperty); }
            set { SetValue(SelectedFileCommandProperty, value); }
        }

        #region Directory Path property 
        /// <summary>
        /// WPF runs the callback only when the value actually changes, so assigning the same path
        /// again does not refresh the list.
        /// </summary>
        public static readonly DependencyProperty DirectoryPathProperty =
              DependencyProperty.Register(nameof(DirectoryPath), typeof(string),
              typeof(FileExplorerUserControl), new PropertyMetadata(OnDirectoryPathChangedCallBack));

        // Path of the displayed directory
        public string DirectoryPath
        {
            get { return (string)GetValue(DirectoryPathProperty); }
            set { SetValue(DirectoryPathProperty, value); }
        }

        private static void OnDirectoryPathChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FileExplorerUserControl explorer = d as FileExplorerUserControl;
            if (explorer != null)
            {
                explorer.UpdateDirectoryViewer();
            }
        }
        #endregion Directory Path property

        #region ListOfFile dependency property
        private ObservableCollection<FileInfo> _listOfFiles = new ObservableCollection<FileInfo>();

        // List of files in the  directory
        public ObservableCollection<FileInfo> ListOfFiles
        {
            get { return (ObservableCollection<FileInfo>)GetValue(ListOfFilesProperty); }
            set { SetValue(ListOfFilesProperty, value); }
        }
        /// <summary>
        /// Each refresh assigns a whole new collection, so bindings see one property change rather
        /// than per-item notifications.
        /// </summary>
        public static readonly DependencyProperty ListOfFilesProperty = DependencyProperty.Register(nameof(ListOfFiles),
                    typeof(ObservableCollection<FileInfo>),  typeof(FileExplorerUserControl));
        #endregion

        #region Supported Extension property 
        public static readonly DependencyProperty SupportedFileExtensionsProperty = DependencyProperty.Register(nameof(SupportedFileExtensions), typeof(string[]), typeof(FileExplorerUserControl));

        public string[] SupportedFileExtensions
        {
            get { return (string[])GetValue(SupportedFileExtensionsProperty); }
            set { SetValue(SupportedFileExtensionsProperty, value); }
        }

        /// <summary>
        /// Equals compares case-sensitively and ordinally, and FileInfo.Extension includes the
        /// leading dot. So the entry ".txt" matches "a.txt" but not "a.TXT" or "txt". A null
        /// SupportedFileExtensions matches nothing, which leaves the list empty.
        /// </summary>
        private bool IsSupportedExtensions(string extension)
        {
            bool res = false;
            if (extension != null && SupportedFileExtensions != null)
            {
                foreach(string s in SupportedFileExtensions)
                {
                    if (extension.Equals(s))
                    {
                        res = true;
                        break;
                    }
                }
            }

            return res;
        }

        #endregion Supported Extension property 
        public FileExplorerUserControl()
        {
            // InitializeComponent must run first so that Content exists. Its DataContext is then
            // pointed at this control for the XAML's own bindings, while the control's own
            // DataContext stays inherited so that host bindings on it still resolve.
            InitializeComponent();
            (this.Content as FrameworkElement).DataContext = this;
        }


        /// <summary>
        /// Update file list with the supported files of the directory.
        /// </summary>
        protected virtual void UpdateDirectoryViewer()
        {
            string directoryPath = DirectoryPath;
            // Directory.Exists returns false for a null or empty path, so an unset DirectoryPath
            // also lists the current directory; DirectoryPath itself is left unchanged.
            if (!Directory.Exists(directoryPath))
            {
                directoryPath = Directory.GetCurrentDirectory();
            }
            DirectoryInfo di = new DirectoryInfo(directoryPath);

            // GetFiles returns only the top-level files, not those in subdirectories.
            FileInfo[] files = di.GetFiles();
            ObservableCollection<FileInfo> list = new ObservableCollection<FileInfo>();

            foreach (FileInfo fileInfo in files)
            {
                string extension = fileInfo.Extension;
                if(IsSupportedExtensions(extension))
                {
                    list.Add(fileInfo);
                }
            }
            ListOfFiles = list;
        }

        private void btnBrowseDirectory_Click(object sender, RoutedEventArgs e)
        {
            ShowFolderBrowserDialog();
            // This refreshes even when the dialog was cancelled or the chosen path equals the old
            // one, cases in which the property callback does not run.
            UpdateDirectoryViewer();
        }

        private void InitView()
        {
            UpdateDirectoryViewer();
        }

        /// <summary>
        /// Display folder browser dialog and assign the DirectoryPath property.
        /// </summary>
        private void ShowFolderBrowserDialog()
        {
            VistaFolderBrowserDialog dlg = new VistaFolderBrowserDialog();

            string path = DirectoryPath;
            if ( path == null)
            {
                path = Directory.GetCurrentDirectory();
            }

             // A separator is appended only when neither kind is present, so "C:\data" becomes
             // "C:\data/" while "C:\data\" is kept as is.
             if (!path.EndsWith("\\") && !path.EndsWith("/")) 
            {
                path = path + "/";
            }

            dlg.SelectedPath = path;
            dlg.Description = "Please select a folder.";
            dlg.UseDescriptionForTitle = true;

            // Only an accepted dialog assigns DirectoryPath, and that assignment fires the change
            // callback.
            if (dlg.ShowDialog().Value)
            {
                DirectoryPath = dlg.SelectedPath;
            }
        }

        private void listBoxDirectoryView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // SelectedItem is null when nothing is selected, and both checks below then skip the
            // notification.
            var item = (sender as ListView).SelectedItem as FileInfo;

            if(DoubleClickedOnFile != null && item != null)
            {
                StringEventArg arg = new StringEventArg(item.FullName);
                DoubleClickedOnFile.Invoke(this, arg);
            }
            // The command runs after the event, with the full path as its parameter; CanExecute is
            // not consulted.
            if(SelectedFileCommand != null && item != null)
            {
                SelectedFileCommand.Execute(item.FullName);
            }
             
        }

        /// <summary>
        /// Every drag over the control is offered the copy effect, whatever its data.
        /// </summary>
        void IDropTarget.DragOver(IDropInfo dropInfo)
        {
            dropInfo.Effects = DragDropEffects.Copy;
        }

        void IDropTarget.Drop(IDropInfo dropInfo)
        {
            // A drop sets the effect to none and does nothing with the dropped data.
            dropInfo.Effects = DragDropEffects.None;
        }
    }
}
