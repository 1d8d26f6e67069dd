/*
 * A user control that lists the scanners reported by the ScanPack library in a grid bound to a
 * DataTable keyed by name, and locks or unlocks one when its image column is clicked. OnLoad
 * builds the status images and the table, then registers a repeating thread pool wait on _stop
 * that times out every 1000 ms. Each timeout queues a refresh on the UI thread that adds new
 * names, updates status and status code, and marks vanished scanners unavailable. A click signals
 * _stop to end the monitor, runs the lock or unlock, raises an event and registers the monitor
 * again. scannersLANStatus records READY for scanners locked here, and the refresh uses it to
 * choose the row icon.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Drawing.Imaging;
using System.Drawing;
using System.Reflection;
using System.Collections.Concurrent;
using ScanPackHelper;

namespace BelneDex
{
    public partial class LaserDiscoveryCtrl : UserControl
    {
        public LaserDiscoveryCtrl()
        {
            InitializeComponent();

            // Subscribed in the constructor so that it already applies to the first binding made
            // in OnLoad.
            dgvScanners.DataBindingComplete += new DataGridViewBindingCompleteEventHandler(dgvScanners_DataBindingComplete);
        }

        void dgvScanners_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            // Until the user first clicks a cell, every binding completion clears the selection
            // and current cell, so no row looks chosen by default.
            if (!firstSelectionByUser)
            {
                dgvScanners.ClearSelection();
                dgvScanners.CurrentCell = null;
            }
        }

        /// <summary>
        /// Resource names are this prefix plus the file name, e.g. "BelneDex.Resources.Lock.png"; it
        /// must match the namespace under which the images are embedded.
        /// </summary>
        public string GetEmbeddedResourcePath()
        {
            // Both OnLoad and ImageToByteArray build resource names from this prefix.
            return "BelneDex.Resources.";
        }

        #region Behavior
        /// <summary>
        /// Read once in OnLoad for the StatusCode column's visibility. During each refresh it also
        /// decides whether a changed status code alone triggers AcceptChanges.
        /// </summary>
        public bool show_status_code = false;
        // unsupported experiments
        public bool enable_experiments = false;
        /// <summary>
        /// Set by the click handler from the clicked row. DisconnectAndCloseSyncDomain reads it
        /// directly to check the lock bit.
        /// </summary>
        private string ScannerNameSelected = string.Empty;
        /// <summary>
        /// Timeout in milliseconds of the registered wait. Because executeOnlyOnce is false, the
        /// callback runs again after every timeout until the wait is unregistered.
        /// </summary>
        int checkIpglasersConfigurationInterval = 1000;
        /// <summary>
        /// Signalled to end the monitor and reset before each new registration. Being auto-reset,
        /// one Set releases a single wait.
        /// </summary>
        AutoResetEvent _stop = new AutoResetEvent(false);
        // false - we will view selection change as the first user activity
        // and use it to start first working cycle
        // true - we will use selection change as the standard list event
        volatile bool firstSelectionByUser = false;
        #endregion

        #region Generic
        private byte[] imgAvail;
        private byte[] imgUnAvail;
        private byte[] imgBusy;
        private byte[] imgReadyToGo;
        /// <summary>
        /// Created in OnLoad only when still null, so a subclass or earlier load can supply it.
        /// </summary>
        private DataTable Scanners_Table;
        /// <summary>
        /// Maps a scanner name to the status this control last decided on. READY is only stored
        /// after a successful lock from the grid.
        /// </summary>
        private Dictionary<string, EvrariaLaserLANConnectionStatus> scannersLANStatus = new Dictionary<string,EvrariaLaserLANConnectionStatus>();

        /// <summary>
        /// Carries the registration handle into the callback so the callback can unregister itself.
        /// The handle is assigned after RegisterWaitForSingleObject returns, so the callback tests
        /// it for null.
        /// </summary>
        internal class TaskInfo
        {
            // The handle that identifies our wait operation.
            public RegisteredWaitHandle handle = null;
        }

        /// <summary>
        /// Form load.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // First initialize the images.
            imgAvail = ImageToByteArray("AvailableToAnyApp.ico", ImageFormat.Icon);
            // The images are kept as byte arrays because the StatusImage column is typed byte[].
            // ImageToByteArray returns null instead of throwing when a resource fails to load.
            imgUnAvail = ImageToByteArray("UnAvailable.ico", ImageFormat.Icon);
            imgBusy = ImageToByteArray("LockedByAnotherApp.png", ImageFormat.Png);
            imgReadyToGo = ImageToByteArray("LockedByThisApp.ico", ImageFormat.Icon);

            // data table for visuals
            if (Scanners_Table == null)
                Scanners_Table = CreateScannersTable();

            dgvScanners.AutoGenerateColumns = true;
            // With AutoGenerateColumns, binding creates one grid column per table column, named
            // after it. The checks below find no columns if CreateScannersTable returned null.
            dgvScanners.DataSource = Scanners_Table;

            if (dgvScanners.Columns["Status"] != null)
            {
                // The text status stays in the table for comparisons, but only its icon in
                // StatusImage is shown.
                dgvScanners.Columns["Status"].Visible = false;
            }
            if (dgvScanners.Columns["StatusImage"] != null)
            {
                dgvScanners.Columns["StatusImage"].HeaderText = "Status";
            }

            if (dgvScanners.Columns["StatusCode"] != null)
            {
                dgvScanners.Columns["StatusCode"].Visible = show_status_code;
            }

            // The Lock and UnLock columns are unbound and added after the data columns, so every
            // cell shows the column's Image. A failed image load leaves the column without an
            // image, but it is still added.
            DataGridViewImageColumn LockButtonImageColumn = new DataGridViewImageColumn();
            try
            {
                Image LockImage = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream(
                    GetEmbeddedResourcePath() + "Lock.png"));

                LockButtonImageColumn.Image = LockImage;
            }
            catch (Exception)
            {
            }
            dgvScanners.Columns.Add(LockButtonImageColumn);
            LockButtonImageColumn.HeaderText = "Lock";
            // The click handler recognises this column by this Name.
            LockButtonImageColumn.Name = "LockButton";

            DataGridViewImageColumn UnLockButtonImageColumn = new DataGridViewImageColumn();
            try
            {
                Image UnLockImage = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream(
                    GetEmbeddedResourcePath() + "Unlock.png"));

                UnLockButtonImageColumn.Image = UnLockImage;
            }
            catch
            {
            }
            dgvScanners.Columns.Add(UnLockButtonImageColumn);
            // The click handler recognises this column by this Name.
            UnLockButtonImageColumn.Name = "UnLockButton";
            UnLockButtonImageColumn.HeaderText = "UnLock";

            dgvScanners.RowsDefaultCellStyle.BackColor = Color.White;
            dgvScanners.AlternatingRowsDefaultCellStyle.BackColor = Color.WhiteSmoke;
            dgvScanners.CellContentClick += new DataGridViewCellEventHandler(dgvScanners_CellContentClick);

            txtFilterByName.TextChanged += new EventHandler(txtFilterByName_TextChanged);

            // To start discovery
            StartStopEvrariaLasersDiscoveryMonitor(true);
        }

        void txtFilterByName_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // The trimmed text is escaped and wrapped in %, so the view keeps rows whose Name
                // contains it anywhere. For example, "a[1]" becomes the filter Name LIKE
                // '%a[[]1[]]%'. An empty box gives '%%', which keeps every row.
                string filter = EscapeLikeValue(txtFilterByName.Text.Trim());

                // An expression the view rejects throws, and the catch leaves the previous filter
                // in place.
                Scanners_Table.DefaultView.RowFilter = string.Format("Name LIKE '%{0}%'", filter);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Puts each LIKE wildcard or bracket inside brackets so it matches literally, and doubles
        /// a single quote so it stays inside the quoted literal. For example, x'y becomes x''y and
        /// 5% becomes 5[%].
        /// </summary>
        private static string EscapeLikeValue(string value)
        {
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (c == '[' || c == ']' || c == '*' || c == '%')
                    sb.Append('[').Append(c).Append(']');
                else if (c == '\'')
                    sb.Append("''");
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        private void dgvScanners_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // After the first click, later binding completions keep the user's selection.
            if (!firstSelectionByUser)
                firstSelectionByUser = true;

            // False from the last row click until a refresh finishes. In that case the click is
            // ignored and the monitor is left running.
            if (!allowUserToClickButtons)
                return;

            // Stop LasersDiscovery monitor while handling the buttons
            StartStopEvrariaLasersDiscoveryMonitor(false);

            // A header click gives RowIndex -1 and only stops and restarts the monitor.
            if (e.RowIndex >= 0)
            {
                // Disable buttons to prevent multi-click action...
                allowUserToClickButtons = false;

                // The value is stored in a field because DisconnectAndCloseSyncDomain reads it.
                ScannerNameSelected = dgvScanners.Rows[e.RowIndex].Cells["Name"].Value.ToString();

                // Matches either the names given to the button columns in OnLoad or the table's
                // column names.
                string columnTip = dgvScanners.Columns[e.ColumnIndex].Name;

                if (columnTip == "LockButton")
                {
                    SPK_RC res;
                    uint handle = 0;

                    // GetSyncDomainAndConnect both looks up and locks the domain. On success the
                    // map entry is replaced with READY.
                    if ((res = GetSyncDomainAndConnect(ScannerNameSelected, out handle)) == SPK_RC.SPK_OPERATION_OK)
                    {
                        if (scannersLANStatus.Keys.Contains(ScannerNameSelected))
                        {
                            scannersLANStatus.Remove(ScannerNameSelected);
                        }
                        scannersLANStatus.Add(ScannerNameSelected, EvrariaLaserLANConnectionStatus.READY);

                        // get scanner info...
                        ScanPackHelper.ScanPackLib.SyncDomainInformation si = new ScanPackHelper.ScanPackLib.SyncDomainInformation();
                        // Info is fetched with the handle that was just locked. If this fails,
                        // only an error is raised, so no Locked event is sent while the entry
                        // stays READY.
                        res = (ScanPackHelper.SPK_RC)ScanPackHelper.ScanPackLib.spk_get_sync_domain_info(handle, ref si);
                        if (res != SPK_RC.SPK_OPERATION_OK)
                        {
                            OnScanPackError(new EvrariaScannerScanPackErrorEventArgs(ScannerNameSelected, (uint)res));
                        }
                        else
                        {
                            OnEvrariaScannerLocked(new EvrariaScannerLockedEventArgs(ScannerNameSelected, handle, si));
                        }
                    }
                    else
                    {
                        OnScanPackError(new EvrariaScannerScanPackErrorEventArgs(ScannerNameSelected, (uint)res));
                    }

                }
                else if (columnTip == "UnLockButton")
                {
                    SPK_RC res;

                    // On success the entry becomes AVAILABLE and the Unlocked event is raised. Any
                    // failure, including the lock-bit check, raises only an error.
                    if ((res = DisconnectAndCloseSyncDomain(ScannerNameSelected)) == SPK_RC.SPK_OPERATION_OK)
                    {
                        if (scannersLANStatus.Keys.Contains(ScannerNameSelected))
                        {
                            scannersLANStatus.Remove(ScannerNameSelected);
                        }
                        scannersLANStatus.Add(ScannerNameSelected, EvrariaLaserLANConnectionStatus.AVAILABLE);

                        OnEvrariaScannerUnLocked(new EvrariaScannerUnLockedEventArgs(ScannerNameSelected));
                    }
                    else
                    {
                        OnScanPackError(new EvrariaScannerScanPackErrorEventArgs(ScannerNameSelected, (uint)res));
                    }
                }
                else if (columnTip == "StatusImage")
                {
                    // This diagnostic branch reports through ScanPackError with code 0, putting
                    // its message in the ScannerName field. A failing library call is reported
                    // with its own code instead.
                    if (enable_experiments)
                    {
                        // ScannerNameSelected is a name of scanner or a proxy_connection_string

                        uint status = 0;
                        ScanPackHelper.ScanPackLib.CheckScanner(ScannerNameSelected, ref status);

                        // In case that scanner is locked by some other app...
                        uint handle = 0;
                        SPK_RC res = (SPK_RC)ScanPackHelper.ScanPackLib.spk_get_sync_domain(ScannerNameSelected, ref handle);
                        if (res == SPK_RC.SPK_OPERATION_OK)
                        {
                            string errMsg = ScannerNameSelected + " is connected with SyncDomain handle: " + handle.ToString();
                            OnScanPackError(new EvrariaScannerScanPackErrorEventArgs(errMsg, 0));

                            // get lock owner
                            ScanPackHelper.ScanPackLib.MessageBag msgBag = new ScanPackHelper.ScanPackLib.MessageBag();
                            // Passed to the library as the size it may write into the message bag.
                            uint msgBagSz = 1024;
                            res = (SPK_RC)ScanPackHelper.ScanPackLib.spk_get_lock_owner(handle, ref msgBag, msgBagSz);
                            if (res == SPK_RC.SPK_OPERATION_OK)
                            {
                                errMsg = ScannerNameSelected + " is locked by: " + msgBag.Message;
                                OnScanPackError(new EvrariaScannerScanPackErrorEventArgs(errMsg, 0));
                            }
                            else
                            {
                                OnScanPackError(new EvrariaScannerScanPackErrorEventArgs(ScannerNameSelected, (uint)res));
                            }
                        }
                        else
                        {
                            OnScanPackError(new EvrariaScannerScanPackErrorEventArgs(ScannerNameSelected, (uint)res));
                        }
                    }
                }
                else
                {
                    // Not to allow any action when user selects another row...
                }
            }

            // Enable LasersDiscovery monitor for the buttons
            StartStopEvrariaLasersDiscoveryMonitor(true);
        }

        /// <summary>
        /// Starting resets _stop and registers a new repeating wait. Stopping only sets _stop, and
        /// the registration removes itself when its callback sees timedOut false. Each call makes a
        /// new TaskInfo, which is only used when starting.
        /// </summary>
        private void StartStopEvrariaLasersDiscoveryMonitor(bool start)
        {
            TaskInfo taskInfo = new TaskInfo();
            if (start)
            {
                // Filling _stop with initial false 
                // in case Hangup control will be called in more than 1 thread simultaneously...
                _stop.Reset();

                // Try to register a callback; we don't care if there's no wait handle to get back.
                taskInfo.handle = ThreadPool.RegisterWaitForSingleObject(
                        _stop,
                        EvrariaLasersDiscoveryMonitorCallback,
                        taskInfo,
                        checkIpglasersConfigurationInterval, // wait timeout
                        false);
            }
            else
            {
                _stop.Set();
            }
        }

        // This method is called by the thread pool when _stop is signaled or it times out.
        protected virtual void EvrariaLasersDiscoveryMonitorCallback(object state, bool timedOut)
        {
            // Runs on a thread pool thread, so the callback touches no UI or table state itself.
            try
            {
                TaskInfo taskInfo = (TaskInfo)state;

                // If _stop was signaled, then clean up.
                if (!timedOut)
                {
                    // Unregister ends the repeating registration so that no further timeouts fire.
                    if (taskInfo.handle != null)
                        taskInfo.handle.Unregister(null);
                }

                if (timedOut)
                {
                    // The refresh is queued with BeginInvoke, so the table, the map and the events
                    // are only touched on the UI thread. If the control is disposed, the outer
                    // catches absorb the failure.
                    dgvScanners.BeginInvoke(new MethodInvoker(() =>
                    {
                        // In case there is nothing to add/remove/update...
                        bool updateTableFlag = false;

                        try
                        {
                            SPK_RC res;
                            ScanPackHelper.ScanPackLib.SyncDomainNamesBag sdNames = new ScanPackHelper.ScanPackLib.SyncDomainNamesBag();
                            uint inMax = 256, inSz = 0;
                            // Asks for at most 256 names, and inSz receives how many were
                            // returned. On failure the return still passes through finally, which
                            // allows clicks again.
                            res = (SPK_RC)ScanPackHelper.ScanPackLib.spk_get_sync_domain_names(ref sdNames, inMax, ref inSz);
                            if (res != SPK_RC.SPK_OPERATION_OK)
                            {
                                // don't do any thing and return/exit...
                                return;
                            }

                            string findedScanner = string.Empty;
                            #region Add/Update
                            for (int i = 0; i < inSz; i++)
                            {
                                string scannerName = sdNames.sdn[i].name;
                                // Find works because Name is the table's primary key, and it
                                // returns null for a scanner not yet listed.
                                DataRow row = Scanners_Table.Rows.Find(scannerName);
                                uint ks = 0;
                                ScanPackHelper.ScanPackLib.CheckScanner(scannerName, ref ks);
                                // Formats the status word as eight hex digits; for example, 0x201
                                // becomes "0x00000201".
                                string statusCodeRetrieved = "0x" + ks.ToString("X8");

                                if (row == null)
                                {
                                    // Add the new row to the Scanners_Table
                                    DataRow newRow = Scanners_Table.NewRow();
                                    newRow["Name"] = sdNames.sdn[i].name;
                                    newRow["StatusCode"] = statusCodeRetrieved;
                                    // A new row takes available or busy from the library. Any
                                    // other value raises an error with code 10000, but the row is
                                    // still added without a Status or an image.
                                    if (sdNames.sdn[i].ConnectionStatus == (uint)CONNECTION_STATUS.AVAILABLE)
                                    {
                                        // Add it to scannersLANStatus...
                                        if (!scannersLANStatus.Keys.Contains(sdNames.sdn[i].name))
                                            scannersLANStatus.Add(sdNames.sdn[i].name, EvrariaLaserLANConnectionStatus.AVAILABLE);
                                        else
                                            scannersLANStatus[sdNames.sdn[i].name] = EvrariaLaserLANConnectionStatus.AVAILABLE;

                                        newRow["Status"] = EvrariaLaserLANConnectionStatus.AVAILABLE.ToString().ToLower();
                                        newRow["StatusImage"] = imgAvail;
                                    }   //if (sdNames.sdn[i].ConnectionStatus == (uint)CONNECTION_STATUS.AVAILABLE)
                                    else if (sdNames.sdn[i].ConnectionStatus == (uint)CONNECTION_STATUS.BUSY)
                                    {
                                        // Add it to scannersLANStatus...
                                        if (!scannersLANStatus.Keys.Contains(sdNames.sdn[i].name))
                                            scannersLANStatus.Add(sdNames.sdn[i].name, EvrariaLaserLANConnectionStatus.BUSY);
                                        else
                                            scannersLANStatus[sdNames.sdn[i].name] = EvrariaLaserLANConnectionStatus.BUSY;

                                        newRow["Status"] = EvrariaLaserLANConnectionStatus.BUSY.ToString().ToLower();
                                        newRow["StatusImage"] = imgBusy;
                                    }   //else if (sdNames.sdn[i].ConnectionStatus == (uint)CONNECTION_STATUS.BUSY)
                                    else
                                    {
                                        string msg = sdNames.sdn[i].name + " status=0x" + ks.ToString("X") + " as IMPOSSIBLE 1 ";
                                        OnScanPackError(new EvrariaScannerScanPackErrorEventArgs(msg, 10000));
                                    }
                                    Scanners_Table.Rows.Add(newRow);
                                    // AcceptChanges commits the whole table, including row updates
                                    // made earlier in this pass, so clearing the flag next loses
                                    // nothing.
                                    Scanners_Table.AcceptChanges();
                                    updateTableFlag = false;
                                }   //if (row == null)
                                else
                                {
                                    // The code is always written, but it only counts as a change
                                    // worth committing when the code column is shown.
                                    row["StatusCode"] = statusCodeRetrieved;
                                    if (show_status_code)
                                        updateTableFlag = true;

                                    // The lowered enum names, "available" or "busy", are compared
                                    // with EvrariaLaserLANConnectionStatus names, so both enums
                                    // must keep the same spelling.
                                    string statusToBeChanged = sdNames.sdn[i].ConnectionStatus == (uint)CONNECTION_STATUS.AVAILABLE ?
                                        CONNECTION_STATUS.AVAILABLE.ToString().ToLower() : CONNECTION_STATUS.BUSY.ToString().ToLower();
                                    // Icons and map entries change only when the status text
                                    // changes. For example, a row marked unavailable that is now
                                    // reported available gets imgAvail and an AVAILABLE entry.
                                    if (row["Status"].ToString().ToLower() != statusToBeChanged)
                                    {
                                        row["Status"] = statusToBeChanged;
                                        if (statusToBeChanged == EvrariaLaserLANConnectionStatus.AVAILABLE.ToString().ToLower())
                                        {
                                            // The indexer adds the name if it is missing and
                                            // overwrites it otherwise.
                                            scannersLANStatus[sdNames.sdn[i].name] = EvrariaLaserLANConnectionStatus.AVAILABLE;
                                            row["StatusImage"] = imgAvail;
                                        }
                                        else if (statusToBeChanged == EvrariaLaserLANConnectionStatus.BUSY.ToString().ToLower())
                                        {
                                            // A scanner locked here is expected to turn busy, so
                                            // it shows the locked-by-this-app icon. For example,
                                            // ks 0x201 has bit 0x200 set and 0x8 clear, so the row
                                            // instead shows busy and the entry drops to BUSY. With
                                            // ks 0x209 the READY icon stays.
                                            if (scannersLANStatus[sdNames.sdn[i].name] == EvrariaLaserLANConnectionStatus.READY)
                                            {
                                                row["StatusImage"] = imgReadyToGo;
                                                bool ScanPackLibIsBusyQuiteFly = false;
                                                if ((ks & 0x20200u) != 0 &&
                                                    (ks & 0x8u) == 0)
                                                    ScanPackLibIsBusyQuiteFly = true;
                                                if (ScanPackLibIsBusyQuiteFly)
                                                {
                                                    row["StatusImage"] = imgBusy;
                                                    scannersLANStatus[sdNames.sdn[i].name] = EvrariaLaserLANConnectionStatus.BUSY;
                                                }
                                            }
                                            else
                                            {
                                                row["StatusImage"] = imgBusy;
                                                scannersLANStatus[sdNames.sdn[i].name] = EvrariaLaserLANConnectionStatus.BUSY;
                                            }
                                        }
                                        else
                                        {
                                            string msg = sdNames.sdn[i].name + " status=0x" + ks.ToString("X") + " as IMPOSSIBLE 2 ";
                                            OnScanPackError(new EvrariaScannerScanPackErrorEventArgs(msg, 10000));
                                        }
                                        updateTableFlag = true;
                                    }   //if (row["Status"].ToString().ToLower() != statusToBeChanged)
                                }   // else after if (row == null) --> row from '_Table'
                            }   //for (int i = 0; i < inSz; i++)

                            // Commits every row change made in the loop before the removal pass.
                            if (updateTableFlag)
                            {
                                Scanners_Table.AcceptChanges();
                                updateTableFlag = false;
                            }
                            #endregion

                            #region Remove - UNAVAILABLE
                            // When names were returned, every row gets a fresh status code. A row
                            // whose name is absent from the returned bag changes to unavailable.
                            if (inSz != 0)
                            {
                                foreach (DataRow dr in Scanners_Table.Rows)
                                {
                                    uint ks = 0;
                                    ScanPackHelper.ScanPackLib.CheckScanner(dr["Name"].ToString(), ref ks);
                                    string statusCodeRetrieved = "0x" + ks.ToString("X8");
                                    dr["StatusCode"] = statusCodeRetrieved;
                                    updateTableFlag = true;
                                    // Searches the whole sdn array, and a row with no matching
                                    // name counts as missing.
                                    findedScanner = sdNames.sdn.FirstOrDefault(p => p.name == dr["Name"].ToString()).name;
                                    if (string.IsNullOrEmpty(findedScanner))
                                        //if scanner is missing -> set to unavailable
                                        if (dr["Status"].ToString().ToLower() != EvrariaLaserLANConnectionStatus.UNAVAILABLE.ToString().ToLower())
                                        {
                                            dr["Status"] = EvrariaLaserLANConnectionStatus.UNAVAILABLE.ToString().ToLower();
                                            dr["StatusImage"] = imgUnAvail;
                                            updateTableFlag = true;
                                        }
                                }
                            }
                            else
                            {
                                // With no names returned, every listed scanner is marked
                                // unavailable. The map keeps its previous entries for them.
                                foreach (DataRow dr in Scanners_Table.Rows)
                                {
                                    dr["Status"] = EvrariaLaserLANConnectionStatus.UNAVAILABLE.ToString().ToLower();
                                    dr["StatusImage"] = imgUnAvail;
                                    updateTableFlag = true;
                                }
                            }


                            #endregion
                        }
                        catch (ObjectDisposedException)
                        {
                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            // Runs after an early return or a swallowed exception too, so the
                            // table is committed and clicks are allowed again after each refresh.
                            if (updateTableFlag)
                                Scanners_Table.AcceptChanges();

                            allowUserToClickButtons = true;
                        }

                    }));
                }
            }
            catch (ObjectDisposedException)
            {
            }
            catch { }
        }

        #region Scans support
        /// <summary>
        /// Returns DEVICE_UNLOCK_ERROR without calling the library when the lock bit 0x1 is clear.
        /// Unlock and close are both attempted; an unlock error wins, otherwise the close result is
        /// returned. The only caller passes ScannerNameSelected, so both names match.
        /// </summary>
        private SPK_RC DisconnectAndCloseSyncDomain(string _name)
        {
            // First check that current selected name is connected to Scanner -->> by checking if the lock bit is ON...
            uint ks = 0;
            ScanPackHelper.ScanPackLib.CheckScanner(ScannerNameSelected, ref ks);

            if ((ks & 0x1u) == 0)
                return SPK_RC.SPK_DEVICE_UNLOCK_ERROR;

            uint handle = 0;

            // If the lookup fails, its code is returned and nothing is unlocked or closed.
            SPK_RC res = (SPK_RC)ScanPackHelper.ScanPackLib.spk_get_sync_domain(_name, ref handle);
            if (res == SPK_RC.SPK_OPERATION_OK)
            {
                SPK_RC resUnLock = (SPK_RC)ScanPackHelper.ScanPackLib.spk_unlock_sync_domain(handle);
                SPK_RC resCloseDomain = (SPK_RC)ScanPackHelper.ScanPackLib.spk_close_sync_domain(handle);
                // For example, a successful unlock followed by a failed close returns the close
                // code.
                res = resUnLock == SPK_RC.SPK_OPERATION_OK ? resCloseDomain : resUnLock;
            }

            return res;
        }

        /// <summary>
        /// Locking is the connection. The handle is always written through finally, even on
        /// failure; library exceptions map to UNKNOWN_EXCEPTION_CAUGHT.
        /// </summary>
        private SPK_RC GetSyncDomainAndConnect(string host_name, out uint _handle)
        {
            uint handle = 0;
            
            try
            {
                // A failed lookup returns its code at once, and the lock is not attempted.
                SPK_RC res = (SPK_RC)ScanPackHelper.ScanPackLib.spk_get_sync_domain(host_name, ref handle);
                if (res != SPK_RC.SPK_OPERATION_OK)
                {
                    return res;
                }

                // In order to connect(lock) to the laser -->> to do connectivity
                // according to the new logic, you just need to lock the laser.
                res = (SPK_RC)ScanPackHelper.ScanPackLib.spk_lock_sync_domain(handle);
                if (res != SPK_RC.SPK_OPERATION_OK)
                {
                    return res;
                }

                return SPK_RC.SPK_OPERATION_OK;
            }
            catch (Exception)
            {
                return SPK_RC.SPK_UNKNOWN_EXCEPTION_CAUGHT;
            }
            finally
            {
                _handle = handle;
            }
        }

        #endregion

        /// <summary>
        /// Loads the embedded resource named prefix plus key and re-encodes it to bytes. Icons go
        /// through Icon.Save, and other formats through Image.Save with the given format. Any
        /// exception, such as one from a missing resource, gives null.
        /// </summary>
        protected virtual byte[] ImageToByteArray(string key, ImageFormat _format)
        {
            try
            {
                // Original solution -->> with Icons
                if (_format.Equals(ImageFormat.Icon))
                {
                    //Embedded image...
                    Icon img = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(
                        GetEmbeddedResourcePath() + key));
                    using (MemoryStream ms = new MemoryStream())
                    {
                        img.Save(ms);
                        return ms.ToArray();
                    }
                }   //if (_format.Equals(ImageFormat.Icon))
                else    //png, ...
                {
                    Image img = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream(
                            GetEmbeddedResourcePath() + key));
                    using (MemoryStream ms = new MemoryStream())
                    {
                        img.Save(ms, _format);
                        return ms.ToArray();
                    }
                }   // else after if (_format.Equals(ImageFormat.Icon))
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Name is the primary key, so Rows.Find works and adding a duplicate name throws. The
        /// refresh only adds a row after Find returned null. The default view, which the grid shows
        /// and the name filter narrows, is sorted by name. Any failure returns null.
        /// </summary>
        protected virtual DataTable CreateScannersTable()
        {
            try
            {
                DataTable dt = new DataTable();
                dt.Columns.Add("Name", typeof(string));
                dt.Columns.Add("Status", typeof(string));
                dt.Columns.Add("StatusImage", typeof(byte[]));
                dt.Columns.Add("StatusCode", typeof(string));
                dt.DefaultView.Sort = "Name ASC";
                dt.PrimaryKey = new DataColumn[] { dt.Columns["Name"] };
                return dt;
            }
            catch
            {
                return null;
            }
        }
        #endregion Generic

        #region Events
        /// <summary>
        /// Declared as plain EventHandler, so subscribers must cast the EventArgs to
        /// EvrariaScannerLockedEventArgs.
        /// </summary>
        public event EventHandler EvrariaScannerLocked;
        protected virtual void OnEvrariaScannerLocked(EvrariaScannerLockedEventArgs e)
        {
            if (EvrariaScannerLocked != null)
            {
                // Raised synchronously on the UI thread from the click handler.
                EvrariaScannerLocked(this, e);
            }
        }

        public event EventHandler EvrariaScannerUnLocked;
        protected virtual void OnEvrariaScannerUnLocked(EvrariaScannerUnLockedEventArgs e)
        {
            if (EvrariaScannerUnLocked != null)
            {
                // Subscribers must cast the EventArgs to EvrariaScannerUnLockedEventArgs.
                EvrariaScannerUnLocked(this, e);
            }
        }

        public event EventHandler ScanPackError;
        protected virtual void OnScanPackError(EvrariaScannerScanPackErrorEventArgs e)
        {
            if (ScanPackError != null)
            {
                // Raised on the UI thread, both from the click handler and from queued refreshes.
                // Subscribers must cast the EventArgs to EvrariaScannerScanPackErrorEventArgs.
                ScanPackError(this, e);
            }
        }
        private string ScanPackFailedMessage(SPK_RC rc)
        {
            // Formats rc with its enum ToString, giving the member name when defined or the number
            // otherwise.
            return string.Format("ScanPack failed with error code: {0}", rc);
        }
        #endregion


        #region SyncDomains in 2X have additional 3rd state -- "busy"...
        /// <summary>
        /// Starts true. A click on a data row clears it, and the finally block of every queued
        /// refresh sets it again; volatile makes the change visible across threads.
        /// </summary>
        private volatile bool allowUserToClickButtons = true;
        #endregion
    }
}
