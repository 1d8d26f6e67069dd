/*
 * Lets the user pick samples in a dialog, loads each sample's channel header data, and builds two
 * bindable lists: one SampleSelector per sample and one ChannelSelector per distinct channel. Each
 * selector's OnSelectedChanged points at SampleSelectedChanged or ChannelSelectedChanged, which
 * pass the change on to the DoSampleSelectedChanged and DoChannelSelectedChanged delegates
 * supplied by the owner. Close detaches those callbacks and drops both lists, and the Restore
 * methods later merge saved selector collections back in by DbGuid. When InfoViewerVM is set, it
 * is refilled with the loaded samples.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;
using WeldMonitorCommonClasses;
using WeldMonitorCommonClasses.Views;
using WeldMonitorCommonClasses.ViewModel;
using WeldMonitorDataAcquisition.ViewModel;
using WeldMonitorCommonClasses.Model;
using WeldMonitorCommonClasses.Model.DataAccess;

namespace WeldMonitorAnalysis.ViewModel
{
    class FullDataSelectorViewModel : INotifyPropertyChanged, IDisposable
    {
        private ObservableCollection<SampleSelector> sampleSelectors;
        private ObservableCollection<ChannelSelector> channelSelectors;
        /// <summary>
        /// Set only by Dispose(true), so a second Dispose call does nothing.
        /// </summary>
        private bool disposed;

        public delegate void ChannelChanged(bool selected, Channelv2 channel);
        public delegate void SampleChanged(bool selected, Samplev1 sample);
        /// <summary>
        /// Both forwarders call their delegate without a null check, so the owner must assign these
        /// before any selector's Selected state changes.
        /// </summary>
        public SampleChanged DoSampleSelectedChanged { get; set; }    // Method to be called when sample is (soft) selected.
        public ChannelChanged DoChannelSelectedChanged { get; set; }  // Method to be called when channel is (soft) selected.

        /// <summary>
        /// Optional: when null, AddSampleProperties and RemoveDataSetProperties do nothing.
        /// </summary>
        public InfoViewerViewModel InfoViewerVM { get; set; }

        public ObservableCollection<SampleSelector> SampleSelectors
        {
            get { return sampleSelectors; }
            set
            {
                sampleSelectors = value;
                // Raising the notification lets bound views pick up a replaced collection,
                // including the null that Close assigns.
                OnPropertyChanged("SampleSelectors");
            }
        }
        public ObservableCollection<ChannelSelector> ChannelSelectors
        {
            get { return channelSelectors; }
            set
            {
                channelSelectors = value;
                OnPropertyChanged("ChannelSelectors");
            }
        }


        #region Constructor
        public FullDataSelectorViewModel()
        {

            // The command exists before the lists are created, but it only reads them once
            // executed.
            CreateLoadSamplesCommand();

            SampleSelectors = new ObservableCollection<SampleSelector>();
            ChannelSelectors = new ObservableCollection<ChannelSelector>();
        }


        #endregion

        #region Implement IDispose

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// If disposing equals true, dispose of all managed and unmanaged resources. It is called by programmer
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this.disposed)
            {
                // If disposing equals true, dispose all managed and unmanaged resources.
                if (disposing)
                {

                    // The empty-sequence fallback lets Dispose run after Close has already nulled
                    // both lists.
                    foreach (var cs in channelSelectors ?? Enumerable.Empty<ChannelSelector>())
                    {
                        cs?.Dispose();
                    }
                    channelSelectors = null;

                    foreach (var ss in sampleSelectors ?? Enumerable.Empty<SampleSelector>())
                    {
                        ss?.Dispose();
                    }
                    sampleSelectors = null;

                    // Clearing the delegates and PropertyChanged drops this object's references to
                    // the owner's handlers.
                    DoSampleSelectedChanged = null;
                    DoChannelSelectedChanged = null;
                    PropertyChanged = null;
                    // Note disposing has been done.
                    disposed = true;
                }
            }
        }
        #endregion


        #region Load Samples Command

        /// <summary>
        /// Gets the LoadSamplesCommand command.
        /// </summary>
        public ICommand LoadSamplesCommand { get; internal set; }

        /// <summary>
        /// Method to check whether the LoadSamplesCommand command can be executed.
        /// </summary>
        /// <param name="obj">The parameter to be passed.</param>
        /// <returns>Returns true if the command can be executed else returns false.</returns>
        private bool CanExecuteLoadSamplesCommand(object obj)
        {
            return true;
        }

        private void CreateLoadSamplesCommand()
        {
            // CanExecuteLoadSamplesCommand always returns true, so the command is always enabled.
            LoadSamplesCommand = new RelayCommand(LoadSamplesCommandExecute, CanExecuteLoadSamplesCommand);
        }

        /// <summary>
        /// Method to invoke when the LoadSamplesCommand command is executed.
        /// </summary>
        /// <param name="obj">The parameter to be passed.</param>
        private void LoadSamplesCommandExecute(object obj)
        {

            var dsdg = new DataSelectorSFDataGrid();
            // ShowDialog blocks until the dialog closes, so SelectedSamples is read only after the
            // user has finished choosing.
            dsdg.ShowDialog();
            var selectedSamples = (dsdg.DataContext as DataSelectorSFDataGridViewModel).SelectedSamples;

            // For each selected sample load(deserialize) channel data
            var db = new DataAccessor();
            foreach (var smp in selectedSamples)
            {
                // Only channel header information is fetched here, and AddMissingData is then run
                // on each sample before the selectors are built from it.
                smp.ChannelData = db.GetSampleChannelDataHeaderInfoOnly(smp.DbGuid);
                smp.AddMissingData();
            }

            // Clear the old lists
            SampleSelectors.Clear();
            // Both lists are emptied before rebuilding, so after each load they hold only the
            // latest selection.
            ChannelSelectors.Clear();

            AddSamples(selectedSamples);

            AddSampleProperties(selectedSamples);
        }


        public string SelectFile()
        {
            OpenFileDialogService fileOpenService = new OpenFileDialogService();
            string returnString = null;

            // A temporary window is shown to act as the file dialog's owner and is closed once the
            // dialog returns.
            var owner = new System.Windows.Window();
            owner.Show();

            string[] openFileFilters = new string[0];
            // Passes an empty filter array and returns whatever string the service gives back.
            returnString = fileOpenService.OpenFileDialog("txt", "%DefaultFolder%", openFileFilters, owner);

            owner.Close();
            return returnString;
        }

        /// <summary>
        /// Runs an ObservableDBQuery with default settings against the given DBModel and returns
        /// the sample sets found.
        /// </summary>
        public List<SimultaneousSamplesSet> LoadSampleSetFromFile(DBModel db)
        {
            ObservableDBQuery q = new ObservableDBQuery { };

            DBQueryResults results = db.Execute(q) as DBQueryResults;

            if (results.ListOfSampleSetsFound.Count > 0)
            {
                var x = results.ListOfSampleSetsFound[0];
            }
            return results.ListOfSampleSetsFound;
        }
        #endregion

        #region Samples
        /// <summary>
        /// Adds an unselected selector for every sample and one unselected selector per channel
        /// DbGuid not yet listed. For example, sample A with channels c1, c2 and sample B with c2,
        /// c3 yield three channel selectors in first-seen order: c1, c2, c3.
        /// </summary>
        private void AddSamples(List<Samplev1> smps)
        {
            foreach (var samp in smps)
            {
                SampleSelectors.Add(new SampleSelector
                {
                    Selected = false,
                    SelectorSample = samp,
                    OnSelectedChanged = new SampleSelector.Changed(this.SampleSelectedChanged)
                });


                foreach (var ch in samp.ChannelData)
                {
                    if (ChannelSelectors.Where(x => x.SelectorChannel.DbGuid == ((Channelv2)ch.Channel).DbGuid).FirstOrDefault() == null)
                    {
                        ChannelSelectors.Add(new ChannelSelector
                        {
                            Selected = false,
                            SelectorChannel = (Channelv2)ch.Channel,
                            OnSelectedChanged = new ChannelSelector.Changed(this.ChannelSelectedChanged)
                        });
                    }
                }

                // The null-conditional Count makes this false when DigitalChannelData is null.
                // Only the channels of the first digital data set are added.
                if(samp.DigitalChannelData?.Count >0)
                {
                    foreach (var ch in samp.DigitalChannelData[0].Channels)
                    {
                        if (ChannelSelectors.Where(x => x.SelectorChannel.DbGuid == ((Channelv2)ch).DbGuid).FirstOrDefault() == null)
                        {
                            ChannelSelectors.Add(new ChannelSelector
                            {
                                Selected = false,
                                SelectorChannel = (Channelv2)ch,
                                OnSelectedChanged = new ChannelSelector.Changed(this.ChannelSelectedChanged)
                            });
                        }
                    }
                }
            }
        }

        private void RemoveSamples(List<Samplev1> smps)
        {
            foreach (var smp in smps)
            {
                var ss = SampleSelectors.Where(x => x.SelectorSample.DbGuid == smp.DbGuid).FirstOrDefault();
                // Each sample's selector is deselected before it is removed from the list.
                if (ss.Selected)
                {
                    ss.Selected = false;
                }
                SampleSelectors.Remove(ss);
            }

            // Remove any channels that are no longer part of a sample in the Selector List.
            var removeList = new List<ChannelSelector>();
            // Matches are collected in removeList first, because removing from an
            // ObservableCollection while enumerating it throws InvalidOperationException.
            foreach (var cs in ChannelSelectors)
            {
                // A channel survives if any remaining sample's analog ChannelData holds a channel
                // with the same Id. This check uses Id rather than DbGuid, and digital channel
                // data is not searched.
                var smp = SampleSelectors.Where(x => x.SelectorSample.ChannelData.Exists(y => ((Channelv2)y.Channel).Id == cs.SelectorChannel.Id)).FirstOrDefault();
                if (smp == null)
                {
                    if (cs.Selected)
                    {
                        cs.Selected = false;
                    }
                    removeList.Add(cs);
                }
            }
            foreach (var cs in removeList)
            {
                ChannelSelectors.Remove(cs);
            }
        }

        private void AddSampleProperties(List<Samplev1> selectedSamples)
        {
            // Add any new samples to the info panel
            if (InfoViewerVM != null)
            {
                // The viewer is cleared first, so it shows only the samples from this load.
                InfoViewerVM.ClearData();
                InfoViewerVM.AddSamples(selectedSamples, true);
            }
        }

        private void RemoveDataSetProperties(DataSet ds)
        {
            if (InfoViewerVM != null)
            {
                InfoViewerVM.RemoveDataSet(ds);
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Invoked by every ChannelSelector created or restored here, and passes its arguments
        /// straight to DoChannelSelectedChanged.
        /// </summary>
        public void ChannelSelectedChanged(bool selected, Channelv2 channel)
        {
            DoChannelSelectedChanged(selected, channel);
        }

        public void SampleSelectedChanged(bool selected, Samplev1 sample)
        {
            DoSampleSelectedChanged(selected, sample);
        }
        #endregion

        #region Keep/Restore Selector Lists
        /// <summary>
        /// Removing each selector's callback stops selectors held elsewhere from calling back into
        /// this instance. The lists are then null, so they must be reassigned before anything reads
        /// them again.
        /// </summary>
        public void Close()
        {
            foreach (var x in SampleSelectors)
            {
                x.OnSelectedChanged = null;
            }
            foreach(var y in ChannelSelectors)
            {
                y.OnSelectedChanged = null;
            }
            SampleSelectors = null;
            ChannelSelectors = null;
        }
        /// <summary>
        /// Rebinds each saved selector's callback to this instance, then replaces the current entry
        /// with the same sample DbGuid in place, or appends the selector. For example, current [A,
        /// B] restored with [B', C] becomes [A, B', C].
        /// </summary>
        public void RestoreSampleSelectors(ObservableCollection<SampleSelector> sampleSelectors)
        {
            foreach (var ss in sampleSelectors)
            {
                ss.OnSelectedChanged = new SampleSelector.Changed(this.SampleSelectedChanged);
                
                var tssel = SampleSelectors.Where(x => x.SelectorSample.DbGuid == ss.SelectorSample.DbGuid).FirstOrDefault();
                int index = -1;
                if (tssel != null)
                {
                    index = SampleSelectors.IndexOf(tssel);
                }
                if (index != -1)
                {
                    SampleSelectors[index] = ss;
                }
                else
                {
                    SampleSelectors.Add(ss);
                }
            }
        }

        /// <summary>
        /// Does the same as RestoreSampleSelectors, matching channels by DbGuid. Saved selectors
        /// replace current ones, so their Selected state is carried over.
        /// </summary>
        public void RestoreChannelSelectors(ObservableCollection<ChannelSelector> channelSelectors)
        {
            foreach (var cs in channelSelectors)
            {
                cs.OnSelectedChanged = new ChannelSelector.Changed(this.ChannelSelectedChanged);
                var tchsel = ChannelSelectors.Where(x => x.SelectorChannel.DbGuid == cs.SelectorChannel.DbGuid).FirstOrDefault();
                int index = -1;
                if (tchsel != null)
                {
                    index = ChannelSelectors.IndexOf(tchsel);
                }
                if (index != -1)
                {
                    ChannelSelectors[index] = cs;
                }
                else
                {
                    ChannelSelectors.Add(cs);
                }
            }

        }
        #endregion
        #region Event
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // Copying the event into a local first means a handler removed after the null check
            // cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion

    }
}
