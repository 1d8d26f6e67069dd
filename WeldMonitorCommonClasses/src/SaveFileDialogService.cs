/*
 * Shows an Ookii.Dialogs Vista-style save dialog owned by parentWindow and returns the path the
 * user chose, or null when the dialog is cancelled. The filter and default extension come from
 * supportedFileExtensions, and the starting folder from initialPath.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.Linq;
using System.Windows;

namespace WeldMonitorCommonClasses
{
    public class SaveFileDialogService : ISaveFileDlgService
    {
        public string SaveFileDialog(string initialPath, string suggestedFileName, string fileDescription, string[] supportedFileExtensions, Window parentWindow)
        {
            int nSupportedFileExtensions = supportedFileExtensions.Count();

            Ookii.Dialogs.Wpf.VistaSaveFileDialog saveFileDialog = new Ookii.Dialogs.Wpf.VistaSaveFileDialog();

            string currentDirectory = initialPath;

            // A null initialPath falls back to the process's current directory.
            if (currentDirectory == null)
            {
                currentDirectory = Directory.GetCurrentDirectory();
            }

            string defaultExtension = ".*";
            string filterString = "";

            // The first extension becomes the default; for [".sss", ".txt"] the filter reads "Log
            // Files|*.sss|Log Files|*.txt", one entry per extension.
            if (nSupportedFileExtensions > 0)
            {
                defaultExtension = supportedFileExtensions[0];

                for (int extensionIdx = 0; extensionIdx < nSupportedFileExtensions; extensionIdx++)
                {
                    filterString += "Log Files|";
                    filterString += "*" + supportedFileExtensions[extensionIdx];
                    if (extensionIdx < (nSupportedFileExtensions - 1))
                    {
                        filterString += "|";
                    }
                }
            }
            else
            {
                // With no extensions, fileDescription labels a single entry that matches every
                // file, and the default extension stays ".*".
                filterString = fileDescription+ "|*.*";
            }

            bool pathExists = Directory.Exists(currentDirectory);

            saveFileDialog.FileName = suggestedFileName;
            saveFileDialog.InitialDirectory = currentDirectory;
            saveFileDialog.DefaultExt = defaultExtension;
            saveFileDialog.Filter = filterString;

            string destinationPathWithExtension = "";

            bool? rc;
            rc = saveFileDialog.ShowDialog(parentWindow);

            if (rc.HasValue && rc.Value )
            {
                destinationPathWithExtension = saveFileDialog.FileName;
            }

            if (!rc.Value)
            {
                return null;
            }
            return destinationPathWithExtension;
        }
    }
}
