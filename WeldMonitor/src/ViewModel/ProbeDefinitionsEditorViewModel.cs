/*
 * Backs an editor for probe definitions. It loads the saved definitions from the database through
 * DataAccessor and shows the fields of the one whose id is entered. It lets the user add and
 * remove probe rows. It then either saves the fields back to the database or turns them into a
 * ProbeDef file sent to the hardware interface. Setting ProbeDefinitionsId copies a stored
 * definition into the editable properties, and saving and sending both read those same properties
 * back into a new ProbeDefinition.
 */
namespace WeldMonitor.ViewModel
{
using WeldMonitorCommonClasses.Model;
using WeldMonitorCommonClasses.Model.DataAccess;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Linq;
using WeldMonitorCommonClasses.ViewModel;

	/// <summary>
	/// Each property setter raises PropertyChanged, so bound controls refresh whenever a value is
	/// assigned, including assignments made in code by PopulateFields and the send step.
	/// </summary>
	internal class ProbeDefinitionsEditorViewModel
        : INotifyPropertyChanged
	{
        #region data_members

        private List<ProbeDefinition> allProbeDefinitions = new List<ProbeDefinition>();  // List of all probe definitions in the DB

        private List<string> probeDefinitionsIdList = new List<string>();                 // List of all probe definitions id's in the DB

        private string selectedProbeDefinitionsId = "";     // Id of selected probe definitions whose values are printed in the editor's fields

        private string probeDefinitionsId = "";             // Probe definitions whose values are printed in the editor's fields

        private string probeDefinitionsDescription = "";    // Description of probe definitions whose values are printed in the editor's fields

        private ObservableCollection<ProbeIDClass> probeName = new ObservableCollection<ProbeIDClass>();    // List of all probe names printed in the editor's fields
       
        private ObservableCollection<string> allProbeNames = new ObservableCollection<string>();   // List of all probe names created in Channel setup

        /// <summary>
        /// Choices offered for the trigger type. It is filled in the constructor, without a change
        /// notification.
        /// </summary>
        private List<string> triggerTypeList = new List<string>();

        /// <summary>
        /// Current trigger type. It starts as "GPIO_0_IRQ" once the constructor has run.
        /// </summary>
        private string triggerType = "";

        /// <summary>
        /// Derived value, set only when sending. It is not loaded from or saved to the database.
        /// </summary>
        private ulong sampleCount = 0;

        private float weldDuration = 0;

        /// <summary>
        /// Derived from DataRate when sending. It is never stored in the database.
        /// </summary>
        private ulong samplingPeriodNs = 0;

        private float dataRate = 0;

        /// <summary>
        /// Nanosecond form of CoalescePeriodSec. It is computed only when sending to the interface.
        /// </summary>
        private ulong coalescePeriodNs = 0;

        /// <summary>
        /// Seconds value that is stored in the database as CoalescePeriod.
        /// </summary>
        private float coalescePeriodSec = 0;

        private uint rearmDelaySec = 0;
        #endregion data_members
        /// <summary>
        /// Supplies the device online state and the hardware interface used by GetAllProbeNames and
        /// SendProbeDefToInterface.
        /// </summary>
        public MainViewModel Mvm { get; set; }

        // Constructor
        public ProbeDefinitionsEditorViewModel(MainViewModel mvm)
        {
            // Must be assigned before GetAllProbeNames runs, because that method reads
            // Mvm.WeldMonitorState.
            this.Mvm = mvm;
            // Commands are created before any data loads, so they exist when the view binds to
            // them.
            CreateAddProbeCommand();
            CreateDeleteProbeCommand();
            CreateSaveToDatabaseCommand();
            CreateSendProbeDefToInterfaceCommand();
            // Get all probe definitions and populate the drop down box
            GetAllProbeDefinitions();
            // Get all created probe names and populate the probe name choice drop down box
            GetAllProbeNames();

            // The list is filled here, after the probe data loads. It is changed in place, so no
            // PropertyChanged is raised for TriggerTypeList.
            triggerTypeList.Add("Manual");
            triggerTypeList.Add("Continuous");
            triggerTypeList.Add("TimingIRQ");
            triggerTypeList.Add("GPIO_0_IRQ");
            triggerTypeList.Add("GPIO_1_IRQ");
            // Default trigger for a new definition. A definition chosen later through
            // ProbeDefinitionsId overwrites it.
            TriggerType = "GPIO_0_IRQ";
        }

		#region properties
        /// <summary> Retrieve all probe definitions from the database.
        /// </summary>
        public void GetAllProbeDefinitions()
        {
            // Remembers the id currently in the editor, so the selection can be restored after the
            // list is rebuilt. During construction this is still "", so nothing ends up selected.
            string selectedId = this.ProbeDefinitionsId;
            DataAccessor da = new DataAccessor();
            allProbeDefinitions = da.GetAllProbeDefinitions();
            List<string> tmpList = new List<string>();
            foreach( var pd in allProbeDefinitions )
            {
                tmpList.Add( pd.Id );
            }
            // Ids are sorted alphabetically for the drop-down, whatever order the database
            // returned them in.
            tmpList.Sort();
            // Assigning a new list, rather than changing the old one, is what raises the
            // notification that refreshes the drop-down.
            ProbeDefinitionsIdList = tmpList;
            // This sets only the selection. It does not go through the ProbeDefinitionsId setter,
            // so the editor fields are not reloaded from the database here.
            SelectedProbeDefinitionsId = selectedId;
        }

        /// <summary> Queries the probe names created in the channel setup, from the interface when it is online,
        /// otherwise from the database.
        /// </summary>
        public void GetAllProbeNames()
        {         
            // When online, names come from FindProbeChannels on the hardware interface. Otherwise
            // they come from the probe channels stored in the database.
            if(Mvm.WeldMonitorState.CurrentDevice.IsOnline)
            {
                foreach (var pn in Mvm.WeldMonitorHardwareInterface.FindProbeChannels())
                {
                    // Each name is appended to the existing collection, which is not cleared
                    // first.
                    AllProbeNames.Add(pn);
                }
            }
            else
            {
                DataAccessor da = new DataAccessor();
                foreach( var pn in da.GetAllProbeChannels() )
                {                    
                    AllProbeNames.Add(pn);
                }
            }
        }

        /// <summary> Holds the probe defintion id list
        /// </summary>
        public List<string> ProbeDefinitionsIdList
        {
            get { return probeDefinitionsIdList; }
            set
            {
                probeDefinitionsIdList = value;
                OnPropertyChanged("ProbeDefinitionsIdList");
            }
        }

        /// <summary> Holds the selected probe definition id
        /// </summary>
        public string SelectedProbeDefinitionsId
        {
            get { return selectedProbeDefinitionsId; }
            set
            {
                selectedProbeDefinitionsId = value;
                OnPropertyChanged("SelectedProbeDefinitionsId");
            }
        }

        /// <summary> Holds the probe definitions id
        /// </summary>
        public string ProbeDefinitionsId
        {
            get { return probeDefinitionsId; }
            set
            {
                probeDefinitionsId = value;
                // Find returns the first definition with a matching id, or null when the typed id
                // is new.
                ProbeDefinition pd = allProbeDefinitions.Find(x=>x.Id == probeDefinitionsId);
                // With no match, the fields keep their current values. A new id typed in this way
                // can then be saved as a new definition.
                if (pd != null)
                {
                    PopulateFields(pd);
                }
                // The notification is raised after PopulateFields, so it comes after the
                // notifications for the fields it filled.
                OnPropertyChanged("ProbeDefinitionsId");
            }
        }

        /// <summary> Holds the probe definitions description
        /// </summary>
        public string ProbeDefinitionsDescription
        {
            get { return probeDefinitionsDescription; }
            set
            {
                probeDefinitionsDescription = value;
                OnPropertyChanged("ProbeDefinitionsDescription");
            }
        }

        /// <summary> This is the total amount of samples over the weldDuration
        /// </summary>
        public ulong SampleCount
        {
            get { return sampleCount; }
            set
            {
                sampleCount = value;
                OnPropertyChanged("SampleCount");
            }
        }

        public float WeldDuration
        {
            get { return weldDuration; }
            set
            {
                weldDuration = value;
                OnPropertyChanged("WeldDuration");
            }
        }

        public ulong SamplingPeriodNs
        {
            get { return samplingPeriodNs; }
            set
            {
                samplingPeriodNs = value;
                OnPropertyChanged("SamplingPeriodNs");
            }
        }

        public float DataRate
        {
            get { return dataRate; }
            set
            {
                dataRate = value;
                OnPropertyChanged("DataRate");
            }
        }

        public ulong CoalescePeriodNs
        {
            get { return coalescePeriodNs; }
            set
            {
                coalescePeriodNs = value;
                OnPropertyChanged("CoalescePeriodNs");
            }
        }

        public float CoalescePeriodSec
        {
            get { return coalescePeriodSec; }
            set
            {
                coalescePeriodSec = value;
                OnPropertyChanged("CoalescePeriodSec");
            }
        }

        /// <summary>
        /// Holds the Probe Name used in the channel setup logic
        /// </summary>
        public ObservableCollection<ProbeIDClass> ProbeName
        {
            get { return probeName; }
            set
            {
                probeName = value;
                OnPropertyChanged("ProbeName");
            }
        }

        /// <summary>
        /// Holds the Created Probe Name's from the channel setup logic
        /// </summary>
        public ObservableCollection<string> AllProbeNames
        {
            get { return allProbeNames; }
            set
            {
                allProbeNames = value;
                OnPropertyChanged("AllProbeNames");
            }
        }

        public List<string> TriggerTypeList
        {
            get { return triggerTypeList; }
            set
            {
                triggerTypeList = value;
                OnPropertyChanged("TriggerTypeList");
            }
        }

        public string TriggerType
        {
            get { return triggerType; }
            set
            {
                triggerType = value;
                OnPropertyChanged("TriggerType");
            }
        }

        public uint RearmDelaySec
        {
            get { return rearmDelaySec; }
            set
            {
                rearmDelaySec = value;
                OnPropertyChanged("RearmDelaySec");
            }
        }

        #endregion properties

        #region Methods

        /// <summary> Populate the probe definitions editor fields with values saved in the database
        /// </summary>
        private void PopulateFields(ProbeDefinition pd)
        {
            if (pd != null)
            {
                // SampleCount, SamplingPeriodNs and CoalescePeriodNs are not copied. They are
                // recalculated only when sending to the interface.
                ProbeDefinitionsDescription = pd.Description;
                WeldDuration = pd.WeldDuration;
                DataRate = pd.DataRate;
                CoalescePeriodSec = pd.CoalescePeriod;
                // A new collection replaces the old one, which raises one ProbeName notification.
                // Each Add afterwards notifies through the ObservableCollection.
                ProbeName = new ObservableCollection<ProbeIDClass>();
                foreach (var p in pd.ProbeName)
                {
                    ProbeName.Add(new ProbeIDClass() { ProbeID = p });
                }
                TriggerType = pd.TriggerType;
                RearmDelaySec = pd.RearmDelaySec;
            }
        }

		#endregion Methods

        #region Commands

        #region AddProbeCommand
        public ICommand AddProbeCommand { get; internal set; }

        private bool CanExecuteAddProbeCommand(object obj)
        {
            // All four can-execute handlers return true, so these commands are always enabled.
            return true;
        }

        private void CreateAddProbeCommand()
        {
            AddProbeCommand = new RelayCommand(AddProbeCommandExecute, CanExecuteAddProbeCommand);
        }

        private void AddProbeCommandExecute(object obj)
        {
            AddProbe();
        }

        #endregion AddProbeCommand

        private void AddProbe()
        {
            // Adds a row whose ProbeID is "" and whose DeleteChecked is false. The user then picks
            // a name for it.
            ProbeName.Add(new ProbeIDClass());
        }

        #region DeleteProbeCommand
        public ICommand DeleteProbeCommand { get; internal set; }

        private bool CanExecuteDeleteProbeCommand(object obj)
        {
            return true;
        }

        private void CreateDeleteProbeCommand()
        {
            DeleteProbeCommand = new RelayCommand(DeleteProbeCommandExecute, CanExecuteDeleteProbeCommand);
        }

        private void DeleteProbeCommandExecute(object obj)
        {
            DeleteProbe();
        }

        #endregion DeleteProbeCommand

        private void DeleteProbe()
        {
            // The checked rows are copied into a separate list first. Removing them from ProbeName
            // while the Where query still enumerates it would throw InvalidOperationException.
            List<ProbeIDClass> ids = new List<ProbeIDClass>();

            foreach(var item in ProbeName.Where(x => x.DeleteChecked))
            {
                ids.Add(item);
            }
            foreach(var item in ids)
            {
                ProbeName.Remove(item);
            }
        }

        #region SaveToDatabaseCommand
        public ICommand SaveToDatabaseCommand { get; internal set; }

        private bool CanExecuteSaveToDatabaseCommand(object obj)
        {
            return true;
        }

        private void CreateSaveToDatabaseCommand()
        {
            SaveToDatabaseCommand = new RelayCommand(SaveToDatabaseCommandExecute, CanExecuteSaveToDatabaseCommand);
        }

        private void SaveToDatabaseCommandExecute(object obj)
        {
            SaveToDatabase();
        }

        #endregion SaveToDatabaseCommand

        private void SaveToDatabase()
        {
            // The record is built from the current editor properties. Coalesce time is stored in
            // seconds, and the derived nanosecond and sample values are not saved.
            ProbeDefinition pd = new ProbeDefinition();
            pd.Id = ProbeDefinitionsId;
            pd.Description = ProbeDefinitionsDescription;
            pd.WeldDuration = WeldDuration;
            pd.DataRate = DataRate;
            pd.CoalescePeriod = CoalescePeriodSec; 
            pd.TriggerType = TriggerType;
            pd.RearmDelaySec = RearmDelaySec;

            pd.ProbeName = new List<string>();
            foreach ( var item in ProbeName )
            {
                pd.ProbeName.Add(item.ProbeID);
            }
            DataAccessor da = new DataAccessor();
            // If a definition with this id already exists, the user must confirm before it is
            // overwritten. Answering No leaves the database unchanged and shows no further
            // message.
            if( da.FindProbeDefinition( pd ) )
            {
                string messageBoxText1 = "Probe definition ID " + pd.Id + " already exists.\n\nDo you want to overwrite the existing definition?";
                string caption1 = "Probe Definition Exists";
                MessageBoxButton button = MessageBoxButton.YesNo;
                MessageBoxResult result;

                result = MessageBox.Show( messageBoxText1, caption1, button );

                if( result == MessageBoxResult.Yes )
                {
                    bool success = da.ModifyProbeDefinition( pd );
                    if( success )
                    {
                        // The reload keeps the current id selected, because GetAllProbeDefinitions
                        // restores ProbeDefinitionsId as the selection.
                        this.GetAllProbeDefinitions();
                        MessageBox.Show( "Probe definitions saved to database" );
                    }
                    else
                    {
                        MessageBox.Show( "Error - Probe definitions not saved to database" );
                    }
                }
            }
            else
            {
                // A new id is inserted without any prompt.
                bool success = da.SaveProbeDefinition( pd );
                if( success )
                {
                    this.GetAllProbeDefinitions();
                    MessageBox.Show( "Probe definitions saved to database" );
                }
                else
                {
                    MessageBox.Show( "Error - Probe definitions not saved to database" );
                }
            }
        }

        #region SendProbeDefToInterfaceCommand
        public ICommand SendProbeDefToInterfaceCommand { get; internal set; }

        private bool CanExecuteSendProbeDefToInterfaceCommand(object obj)
        {
            return true;
        }

        private void CreateSendProbeDefToInterfaceCommand()
        {
            SendProbeDefToInterfaceCommand = new RelayCommand(SendProbeDefToInterfaceCommandExecute, CanExecuteSendProbeDefToInterfaceCommand);
        }

        private void SendProbeDefToInterfaceCommandExecute(object obj)
        {
            SendProbeDefToInterface();
        }

        #endregion SendProbeDefToInterfaceCommand

        private void SendProbeDefToInterface()
        {
            // Sending needs a reachable device. When it is offline, only the message at the end is
            // shown and nothing is written.
            if(Mvm.WeldMonitorState.CurrentDevice.IsOnline)
            {
                if (DataRate == 0)
                {
                    MessageBox.Show("Unable to send ProbeDef file to WeldMonitor interface.\n\n"
                        + "The data rate must not be zero.");
                    return;
                }

                // Id and Description are not set on this record. Only the fields needed for
                // acquisition are filled in before the file is written.
                ProbeDefinition pd = new ProbeDefinition();

                // The rate is scaled by 1000, so WeldDuration 2 with DataRate 10 gives 2 × 10 ×
                // 1000 = 20000 samples. Convert.ToUInt64 rounds the float product to the nearest
                // whole number and throws OverflowException for a negative result.
                SampleCount = Convert.ToUInt64(WeldDuration * DataRate * 1000);
                pd.SampleCount = SampleCount;

                // Sampling period in nanoseconds is 1e9 divided by the scaled rate, so rate 10
                // gives 1e9 / 10000 = 100000 ns. A DataRate of zero is refused above, since the
                // quotient would be infinite.
                SamplingPeriodNs = Convert.ToUInt64(float.Parse("1.0E09", CultureInfo.InvariantCulture)/(DataRate * 1000));
                pd.SamplingPeriodNs = SamplingPeriodNs;

                // Seconds are scaled to nanoseconds, so 0.5 becomes 500000000. The product is a
                // single-precision float, so only about seven significant digits survive.
                CoalescePeriodNs = Convert.ToUInt64(float.Parse("1.0E09", CultureInfo.InvariantCulture) * CoalescePeriodSec);
                pd.CoalescePeriodNs = CoalescePeriodNs;

                pd.ProbeName = new List<string>();
                foreach (var item in ProbeName)
                {
                    pd.ProbeName.Add(item.ProbeID);
                }

               pd.TriggerType = TriggerType;

                pd.RearmDelaySec = RearmDelaySec;

                // The file must be written before SendProbeDef is called, since that call is what
                // copies the ProbeDef file to the interface.
                pd.WriteFile();

                // Success or failure is reported only by message box. The computed values stay in
                // the editor either way.
                bool success = Mvm.WeldMonitorHardwareInterface.SendProbeDef();
                if (success)
                {
                    MessageBox.Show("ProbeDef file copied to WeldMonitor interface");
                }
                else
                {
                    MessageBox.Show("Failed to copy ProbeDef file to WeldMonitor interface");
                }
            }
            else
            {
                MessageBox.Show("Unable to send ProbeDef file to WeldMonitor interface.\n\n"
                    + "The interface is not currently reachable.");
            }
        }
        #endregion Commands

        #region INotifyPropertyChanged implementation
        public event PropertyChangedEventHandler PropertyChanged;
        // Create the OnPropertyChanged method to raise the event 
        protected void OnPropertyChanged(string name)
        {
            // The handler is copied to a local first, so a subscriber detaching between the null
            // check and the call cannot cause a NullReferenceException.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion INotifyPropertyChanged implementation

        /// <summary>
        /// One row of the probe list. ProbeID holds the chosen channel name, and DeleteChecked
        /// marks the row for removal by DeleteProbe.
        /// </summary>
        public class ProbeIDClass : INotifyPropertyChanged
        {
            private string probeID = "";
            private bool deleteChecked;

            /// <summary>
            /// Its value is copied into ProbeDefinition.ProbeName both when saving and when
            /// sending.
            /// </summary>
            public string ProbeID
            {
                get { return probeID; }
                set
                {
                    probeID = value;
                    OnPropertyChanged("ProbeID");
                }
            }
            /// <summary>
            /// Set from the view's checkbox. DeleteProbe removes every row where this is true.
            /// </summary>
            public bool DeleteChecked
            {
                get { return deleteChecked; }
                set
                {
                    deleteChecked = value;
                    OnPropertyChanged("DeleteChecked");
                }
            }

            #region INotifyPropertyChanged implementation
            public event PropertyChangedEventHandler PropertyChanged;
            // Create the OnPropertyChanged method to raise the event 
            protected void OnPropertyChanged(string name)
            {
                // This uses the same local-copy pattern as the outer class, so each row notifies
                // its own bound controls independently.
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(name));
                }
            }
            #endregion INotifyPropertyChanged implementation
        }
    }
}
