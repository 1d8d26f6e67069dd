/*
 * Shows the Ookii Vista open-file dialog for picking one file or several, and returns the chosen
 * path or paths. Both methods build the same filter, starting folder and default extension, then
 * show the dialog modally over the given window.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Microsoft.Win32;
using Ookii.Dialogs.Wpf;

namespace WeldMonitorCommonClasses
{
	public class OpenFileDialogService : IOpenFileDlgService
	{
		public string OpenFileDialog(string initialPath, string fileDescription, string[] supportedFileExtensions, Window parentWindow)
		{
			// A null extensions array makes Count() throw.
			int numExtensions = supportedFileExtensions.Count();

			VistaOpenFileDialog openFileDlg = new VistaOpenFileDialog();
            // Only null falls back to the current directory; an empty string is passed through.
            string initialDirectory = initialPath ?? Directory.GetCurrentDirectory();

            string defaultFilterExtension = ".*";
			string fileFilterText = "";

			if (numExtensions > 0)
			{
				defaultFilterExtension = supportedFileExtensions[0];

				for (int fileExtnIdx = 0; fileExtnIdx < numExtensions; fileExtnIdx++)
				{
					fileFilterText += fileDescription + "|";
					// Each extension, expected with its leading dot, gets its own entry labelled
					// with the same description: "Data" with ".csv" and ".txt" gives
					// "Data|*.csv|Data|*.txt".
					fileFilterText += "*" + supportedFileExtensions[fileExtnIdx];
					if (fileExtnIdx < numExtensions - 1)
						fileFilterText += "|";
				}
			}
			else
			{
				// With no extensions the filter is one all-files entry and DefaultExt stays ".*".
				fileFilterText = fileDescription + "|*.*";
			}

			openFileDlg.InitialDirectory = initialDirectory;
			openFileDlg.DefaultExt = defaultFilterExtension;
			openFileDlg.Filter = fileFilterText;

			string openFileName = "";

			var result = openFileDlg.ShowDialog(parentWindow);

			// Process open file dialog box results
			if (result == true)
			{
				openFileName = openFileDlg.FileName;
			}

			// A null dialog result matches neither test, so the method then returns the empty
			// string rather than null.
			if (result == false)
			{
				return null;
			}
			return openFileName;
		}

        public List<string> OpenMultipleFilesDialog(string initialPath, string fileDescription,
            string[] supportedFileExtensions, Window parentWindow)
        {
            List<string> retFileNames = new List<string>();

            int numExtensions = supportedFileExtensions.Count();

			VistaOpenFileDialog openFileDlg = new VistaOpenFileDialog();

            string initialDirectory = initialPath ?? Directory.GetCurrentDirectory();

            string defaultFilterExtension = ".*";
			string fileFilterText = "";

			if (numExtensions > 0)
			{
				defaultFilterExtension = supportedFileExtensions[0];

				for (int fileExtnIdx = 0; fileExtnIdx < numExtensions; fileExtnIdx++)
				{
					fileFilterText += fileDescription + "|";
					fileFilterText += "*" + supportedFileExtensions[fileExtnIdx];
					if (fileExtnIdx < numExtensions - 1)
						fileFilterText += "|";
				}
			}
			else
			{
				fileFilterText = fileDescription + "|*.*";
			}

			openFileDlg.InitialDirectory = initialDirectory;
			openFileDlg.DefaultExt = defaultFilterExtension;
			openFileDlg.Filter = fileFilterText;
			openFileDlg.Multiselect = true;

            var result = openFileDlg.ShowDialog(parentWindow);

			// Process open file dialog box results
			if (result == true)
			{
				retFileNames.AddRange(openFileDlg.FileNames);
			}

			// Cancel leaves the list empty, so callers get an empty list, never null.
			return retFileNames;
			
        }
	}
}
