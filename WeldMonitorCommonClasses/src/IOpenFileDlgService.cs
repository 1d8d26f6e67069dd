/*
 * Open-file dialog service returning one or several chosen paths, given a start folder, file
 * description, extensions and owner window.
 */
using System.Collections.Generic;
using System.Windows;

namespace WeldMonitorCommonClasses
{
    public interface IOpenFileDlgService
    {
        string OpenFileDialog(string initialPath, string fileDescription, string[] supportedFileExtensions, Window parentWindow);
        List<string> OpenMultipleFilesDialog(string initialPath, string fileDescription, string[] supportedFileExtensions, Window parentWindow);
    }
}
