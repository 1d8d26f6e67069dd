/*
 * After setup finishes, grants the Everyone group modify access to a fixed set of analysis files
 * in a shared program-data folder. For each file it reads the file's ACL, adds one allow rule and
 * writes the ACL back.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace CustomInstallAction
{
    /// <summary>
    /// RunInstaller(true) lets the installer host find and run this class during setup.
    /// </summary>
    [RunInstaller(true)]
    public class CustomInstallAction : Installer
    {
        public CustomInstallAction()
        {
            // Hooked to AfterInstall so the ACL changes run only after the install step has
            // completed.
            AfterInstall += new InstallEventHandler(CustomInstallAction_AfterInstall);
        }

        private void CustomInstallAction_AfterInstall(object sender, InstallEventArgs e)
        {
            // Define the file paths
            string baseDirectory = @"c:\ProgramData\EVRARIA Photonics\WeldMonitor\Analysis\";
            string[] filePaths = {
                "Acquire Welding Reference Waveforms.analysis",
                "Compare with Limit - Weld Monitor.analysis",
                "Create Limit Waveforms - Four Channel Weld Monitoring.analysis",
                "New.analysis"
            };

            // If a file is missing, File.GetAccessControl throws, which ends the loop, so the
            // files after it keep their old ACLs.
            foreach (string filePath in filePaths)
            {
                // Plain concatenation works only because baseDirectory ends with a backslash.
                string fullPath = baseDirectory + filePath;

                // Get the current ACL for the file
                FileSecurity fileSecurity = File.GetAccessControl(fullPath);

                // Add read and modify access for the Everyone group
                fileSecurity.AddAccessRule(new FileSystemAccessRule(
                    new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                    FileSystemRights.Modify | FileSystemRights.Synchronize,
                    AccessControlType.Allow));

                // Set the updated ACL back to the file
                File.SetAccessControl(fullPath, fileSecurity);
            }
        }
    }
}
