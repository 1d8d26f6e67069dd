/*
 * Builds a tree of label/value ItemInfo nodes describing data sets, samples and their channels,
 * and exposes the top-level nodes through ItemsView for a WPF panel to bind to. AddDataSet and
 * AddSamples add one top-level node per id and skip ids already shown. A data set node loads its
 * samples through the DataAccessor that AddDataSet creates. SaveDataSets and RestoreDataSets stash
 * the current top-level nodes and later put them back. The two checkbox commands pass a sample id
 * to WeldMonitorState's display processor, so WeldMonitorState must be assigned before either
 * command runs.
 */
using WeldMonitorCommonClasses.ViewModel;
using System;
using System.Windows.Input;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using WeldMonitorCommonClasses.Model;
using WeldMonitorCommonClasses.Model.DataAccess;

namespace WeldMonitorDataAcquisition.ViewModel
{
    public class InfoViewerViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Assigned in AddDataSet and LoadItemInfoTreeView; LoadDataSetItemInfoTreeView reads it,
        /// so one of those must have run first.
        /// </summary>
        private WeldMonitorCommonClasses.Model.DataAccess.DataAccessor da;

        /// <summary>
        /// Set from outside this class; DoSampleChecked and DoSampleUnchecked dereference it, so it
        /// must be non-null by the time a checkbox command fires.
        /// </summary>
        public WeldMonitorState WeldMonitorState { get; set; }
        public ObservableCollection<ItemInfo> ItemsView { get; set; } = new ObservableCollection<ItemInfo>();
        /// <summary>
        /// Holds the snapshot taken by SaveDataSets; it shares the same ItemInfo instances with
        /// ItemsView rather than holding copies of them.
        /// </summary>
        ObservableCollection<ItemInfo> SavedItemsView { get; set; } = new ObservableCollection<ItemInfo>();

        private Visibility infoViewerVisibility = Visibility.Collapsed;

        public InfoViewerViewModel()
        {
            // The commands are created here so that bindings already find non-null commands when
            // the view is first built.
            CreateSampleChecked();
            CreateSampleUnchecked();
        }

        #region UI Fields

        public Visibility InfoViewerVisibility
        {
            get { return infoViewerVisibility; }
            set { infoViewerVisibility = value; OnPropertyChanged("InfoViewerVisibility"); }
        }

        #endregion

        #region UI Methods
        /// <summary>
        /// Same body as ClearData; SaveDataSets and RestoreDataSets call this one.
        /// </summary>
        public void ClearDataSets()
        {
            ItemsView.Clear();
            OnPropertyChanged("ItemsView");
        }

        public void ClearData()
        {
            ItemsView.Clear();
            OnPropertyChanged("ItemsView");
        }

        /// <summary>
        /// Null is ignored, and a data set whose Id already names a top-level node is not added
        /// again. The accessor is replaced on every non-null call, even when the add is skipped.
        /// </summary>
        public void AddDataSet(DataSet ds, bool calledFromAnalysis = false)
        {
            if (ds != null)
            {
                da = new DataAccessor();
                if (ItemsView.Where(i => i.Name == ds.Id).Count() == 0)
                {
                    ItemsView.Add(LoadDataSetItemInfoTreeView(ds, calledFromAnalysis));
                    OnPropertyChanged("ItemsView");
                }
            }
        }

        /// <summary>
        /// Each sample becomes its own top-level node rather than going under a "Samples" group.
        /// The duplicate check runs against every top-level name, so a sample whose id equals a
        /// shown data set id is skipped too.
        /// </summary>
        public void AddSamples(List<Samplev1> samples, bool calledFromAnalysis = false)
        {
            if (samples != null)
            {
                foreach (Samplev1 sample in samples)
                {
                    if (ItemsView.Where(i => i.Name == sample.Id).Count() == 0)
                    {
                        ItemsView.Add(LoadSampleItemInfoTreeView(sample, calledFromAnalysis));
                        OnPropertyChanged("ItemsView");
                    }
                }
            }

        }

        public void RemoveDataSet(DataSet ds)
        {
            if ((ds != null) && (ItemsView.Count > 0))
            {
                ItemInfo itemInfo = ItemsView.Where(i => i.Name == ds.Id).FirstOrDefault();
                if (itemInfo != null)
                {
                    ItemsView.Remove(itemInfo);
                    OnPropertyChanged("ItemsView");
                }
            }
        }

        /// <summary>
        /// References are copied into a fresh list before the view is cleared. Calling this twice
        /// in a row stores an empty list the second time, because the first call already emptied
        /// ItemsView.
        /// </summary>
        public void SaveDataSets()
        {
            SavedItemsView = new ObservableCollection<ItemInfo>();
            foreach (ItemInfo item in ItemsView)
            {
                SavedItemsView.Add(item);
            }
            ClearDataSets();
        }

        /// <summary>
        /// The old collection is cleared first, then replaced by a new instance. The closing
        /// notification is what makes bindings switch to the new collection. SavedItemsView is left
        /// as it is, so a restore can be repeated.
        /// </summary>
        public void RestoreDataSets()
        {
            ClearDataSets();
            ItemsView = new ObservableCollection<ItemInfo>();
            foreach (ItemInfo item in SavedItemsView)
            {
                ItemsView.Add(item);
            }
            OnPropertyChanged("ItemsView");
        }
        #endregion

        /// <summary>
        /// Appends a node for every data set the accessor returns, without the duplicate check that
        /// AddDataSet makes.
        /// </summary>
        private void LoadItemInfoTreeView()
        {
            da = new DataAccessor();
            foreach (DataSet ds in da.GetDataSets())
            {
                ItemsView.Add(LoadDataSetItemInfoTreeView(ds));
            }
        }

        /// <summary>
        /// Produces a node named ds.Id with two children: a "Created" leaf and a "Samples" group
        /// that holds one subtree per sample.
        /// </summary>
        private ItemInfo LoadDataSetItemInfoTreeView(DataSet ds, bool calledFromAnalysis = false)
        {
            ItemInfo itemInfoDataSet = new ItemInfo { Name = ds.Id, Value = "", Items = new List<ItemInfo>() };
            itemInfoDataSet.Name = ds.Id;
            itemInfoDataSet.Items.Add(new ItemInfo
            {
                Name = "Created: ",
                Value = ds.CreatedWhen.ToShortDateString()
            });

            // Each sample goes through AddMissingData before its fields are read into nodes.
            List<Samplev1> samples = da.LoadDataSetSamplesHeaderInfoOnly(ds);
            foreach (Samplev1 sample in samples)
            {
                sample.AddMissingData();
            }
            itemInfoDataSet.Items.Add(LoadSampleItemInfoTreeView(samples, calledFromAnalysis));

            return itemInfoDataSet;
        }

        private ItemInfo LoadSampleItemInfoTreeView(List<Samplev1> samples, bool calledFromAnalysis = false)
        {
            ItemInfo itemInfoSamples = new ItemInfo { Name = "Samples", Value = "", Items = new List<ItemInfo>() };
            foreach (Samplev1 item in samples)
            {
                itemInfoSamples.Items.Add(LoadSampleItemInfoTreeView(item, calledFromAnalysis));
            }

            return itemInfoSamples;
        }

        /// <summary>
        /// Child rows always come in the same order: Created, Description, Item, Serial Number,
        /// Weldment, the three timing rows, Reference Limits Status, Reference Limits ID, Device,
        /// then the Channels group. Missing references give a row with a label but no value.
        /// </summary>
        private ItemInfo LoadSampleItemInfoTreeView(Samplev1 smp, bool calledFromAnalysis = false)
        {
            ItemInfo itemInfoSample = new ItemInfo
            {
                Name = smp.Id,
                Value = "",
                Items = new List<ItemInfo>(),
                CheckBoxVisibility = Visibility.Visible
            };
            // Samples shown for analysis hide their checkbox, so they cannot be toggled onto the
            // display list from here.
            if (calledFromAnalysis)
            {
                itemInfoSample.CheckBoxVisibility = Visibility.Collapsed;
            }
            itemInfoSample.Items.Add(new ItemInfo
            {
                Name = "Created: ",
                Value = smp.CreatedWhen.ToShortDateString()
            });
            itemInfoSample.Items.Add(new ItemInfo
            {
                Name = "Description: ",
                Value = smp.Description
            });
            if (smp.Item != null)
            {
                itemInfoSample.Items.Add(new ItemInfo
                {
                    Name = "Item: ",
                    Value = smp.Item.Id
                });
            }
            else
            {
                itemInfoSample.Items.Add(new ItemInfo
                {
                    Name = "Item: ",
                });
            }
            itemInfoSample.Items.Add(new ItemInfo
            {
                Name = "Serial Number: ",
                Value = smp.SerialNumber
            });
            if (smp.Weldment != null)
            {
                itemInfoSample.Items.Add(new ItemInfo
                {
                    Name = "Weldment: ",
                    Value = smp.Weldment.Id
                });
            }
            else
            {
                itemInfoSample.Items.Add(new ItemInfo
                {
                    Name = "Weldment: ",
                });
            }
            // The timing rows come from the first channel only. If indexing that channel throws,
            // the catch adds the same three labels with empty values. For example, 1.2345 s at
            // 10000 Hz gives "1.23", "10,000" and "12,345". The "#,#" format prints zero as an
            // empty string.
            try
            {
                itemInfoSample.Items.Add(new ItemInfo
                {
                    Name = "Weld Duration (sec): ",
                    Value = Math.Round(smp.ChannelData[0].DurationInSeconds, 2).ToString()
                });
                itemInfoSample.Items.Add(new ItemInfo
                {
                    Name = "Data Rate (Hz): ",
                    Value = smp.ChannelData[0].SampleRateInHz.ToString("#,#")
                });
                itemInfoSample.Items.Add(new ItemInfo
                {
                    Name = "Number of Data Points: ",
                    Value = Convert.ToInt32(smp.ChannelData[0].DurationInSeconds * smp.ChannelData[0].SampleRateInHz).ToString("#,#")
                });
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                itemInfoSample.Items.Add(new ItemInfo
                {
                    Name = "Weld Duration (sec): ",
                    Value = ""
                });
                itemInfoSample.Items.Add(new ItemInfo
                {
                    Name = "Data Rate (Hz): ",
                    Value = ""
                });
                itemInfoSample.Items.Add(new ItemInfo
                {
                    Name = "Number of Data Points: ",
                    Value = ""
                });

            }
            itemInfoSample.Items.Add(new ItemInfo
            {
                Name = "Reference Limits Status: ",
                Value = smp.ReferenceLimitsCheckResult.ToString("G")
            });
            if (smp.ReferenceLimits != null)
            {
                itemInfoSample.Items.Add(new ItemInfo
                {
                    Name = "Reference Limits ID: ",
                    Value = smp.ReferenceLimits.Id
                });
            }
            else
            {
                itemInfoSample.Items.Add(new ItemInfo
                {
                    Name = "Reference Limits ID: "
                });
            }
            // When Device is null the Value is null, not an unset property as in the Item and
            // Weldment rows.
            itemInfoSample.Items.Add(new ItemInfo
            {
                Name = "Device: ",
                Value = smp.Device?.Id
            });

            // Iterates ChannelData, so it must be non-null here, unlike the timing block above,
            // which recovers from a failure.
            itemInfoSample.Items.Add(LoadChannelItemInfoTreeView(smp.ChannelData));

            return itemInfoSample;
        }

        private ItemInfo LoadChannelItemInfoTreeView(List<ChannelDatav1> channelData)
        {
            ItemInfo itemInfoChannels = new ItemInfo { Name = "Channels", Value = "", Items = new List<ItemInfo>() };
            foreach (ChannelDatav1 ch in channelData)
            {
                itemInfoChannels.Items.Add(LoadChannelItemInfoTreeView(ch));
            }
            return itemInfoChannels;
        }

        /// <summary>
        /// Reads ch.Channel for the name, description and bit size, so every channel needs a
        /// non-null Channel.
        /// </summary>
        private ItemInfo LoadChannelItemInfoTreeView(ChannelDatav1 ch)
        {
            ItemInfo itemInfoChannel = new ItemInfo
            {
                Name = ch.Channel.Id,
                Value = "",
                Items = new List<ItemInfo>()
            };
            itemInfoChannel.Items.Add(new ItemInfo
            {
                Name = "Created: ",
                Value = ch.CreatedWhen.ToShortDateString()
            });
            itemInfoChannel.Items.Add(new ItemInfo
            {
                Name = "Description: ",
                Value = ch.Channel.Description
            });
            itemInfoChannel.Items.Add(new ItemInfo
            {
                Name = "Units: ",
                Value = ch.Units
            });
            itemInfoChannel.Items.Add(new ItemInfo
            {
                Name = "Data Size (bit): ",
                Value = ch.Channel.DataSizeInBits.ToString()
            });

            return itemInfoChannel;
        }

        #region ICommands

        /// <summary>
        /// Sample Checked
        /// </summary>

        public ICommand SampleChecked { get; internal set; }

        /// <summary>
        /// The command is always enabled.
        /// </summary>
        private bool CanExecuteSampleChecked(object obj)
        {
            return true;
        }
        private void CreateSampleChecked()
        {
            SampleChecked = new RelayCommand(SampleCheckedExecute, CanExecuteSampleChecked);
        }
        /// <summary>
        /// The command parameter is expected to be the sample id. Any non-string parameter becomes
        /// null and is still passed on.
        /// </summary>
        private void SampleCheckedExecute(object obj)
        {
            string sampleId = obj as string;
            DoSampleChecked(sampleId);
        }
        /// <summary>
        /// Asks the display processor to add this sample to the samples it shows.
        /// </summary>
        private void DoSampleChecked(string sampleId)
        {
            WeldMonitorState.DataCollectionDisplayProcessor.AddSampleToDisplayList(sampleId);
        }

        /// <summary>
        /// Sample Unchecked
        /// </summary>

        public ICommand SampleUnchecked { get; internal set; }

        private bool CanExecuteSampleUnchecked(object obj)
        {
            return true;
        }
        private void CreateSampleUnchecked()
        {
            SampleUnchecked = new RelayCommand(SampleUncheckedExecute, CanExecuteSampleUnchecked);
        }
        private void SampleUncheckedExecute(object obj)
        {
            string sampleId = obj as string;
            DoSampleUnchecked(sampleId);
        }
        /// <summary>
        /// Asks the display processor to remove this sample from the samples it shows.
        /// </summary>
        private void DoSampleUnchecked(string sampleId)
        {
            WeldMonitorState.DataCollectionDisplayProcessor.RemoveSampleFromDisplay(sampleId);
        }

        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is copied to a local first, so a subscriber removed between the null check
        /// and the call cannot cause a null invocation.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}
