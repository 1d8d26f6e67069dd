/*
 * Event argument types for a scanner discovery control: a lock carries the scanner name, its sync
 * domain handle and the library's domain info; an unlock carries only the name; an error carries a
 * name or message text plus a ScanPack code. Two enums follow, one for message level and one for a
 * scanner's LAN status.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Imaging;
using ScanPackHelper;


namespace BelneDex
{
    public class EvrariaScannerLockedEventArgs : EventArgs
    {
        public string ScannerName { get; set; }
        public uint SyncDomainHandle { get; set; }
        public ScanPackLib.SyncDomainInformation ScannerInfo { get; set; }
        public EvrariaScannerLockedEventArgs(string _name, uint _handle, ScanPackLib.SyncDomainInformation _scannerInfo)
        {
            ScannerName = _name;
            SyncDomainHandle = _handle;
            ScannerInfo = _scannerInfo;
        }
    }

    public class EvrariaScannerUnLockedEventArgs : EventArgs
    {
        public string ScannerName { get; set; }
        public EvrariaScannerUnLockedEventArgs(string _name)
        {
            ScannerName = _name;
        }
    }

    public class EvrariaScannerScanPackErrorEventArgs : EventArgs
    {
        public string ScannerName { get; set; }
        /// <summary>
        /// Holds an SPK_RC value cast to uint, or 0 and 10000 when the control reports a plain text
        /// message in ScannerName.
        /// </summary>
        public uint ScanPackError { get; set; }
        public EvrariaScannerScanPackErrorEventArgs(string _name, uint _spkErr)
        {
            ScannerName = _name;
            ScanPackError = _spkErr;
        }
    }

    public enum DiscoverMsgType
    {
        Info,
        Warning,
        Fatal
    }

    /// <summary>
    /// LaserDiscoveryCtrl compares lower-cased names of these members with the grid's Status text,
    /// so renaming a member changes that matching.
    /// </summary>
    public enum EvrariaLaserLANConnectionStatus
    {
        UNAVAILABLE,
        AVAILABLE,
        BUSY,
        READY
    }
}
