/*
 * Save-file dialog service returning the chosen path, given folder, suggested name, extensions and
 * owner.
 */
using System.Windows;

namespace WeldMonitorCommonClasses
{
    public interface ISaveFileDlgService
    {
        string SaveFileDialog(string initialPath, string suggestedFileName, string fileDescription, string[] supportedFileExtensions, Window parentWindow);
    }
}
