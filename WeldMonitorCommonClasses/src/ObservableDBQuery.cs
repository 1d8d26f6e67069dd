/*
 * Holds the settings of a database query and raises PropertyChanged from every setter so a UI can
 * bind to it. The settings are a date range, a set of on/off filter flags with their values, and
 * the sample names to match. FillInMembersForUI or FillInMembersForUI1 fill a list of channel
 * names, each with a selected flag, and PrepareQuery then turns the selected entries into
 * SampleNames. The copy constructor and Clone both go through MemberwiseCopy, which transfers the
 * IDBQuery fields via setters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace WeldMonitorCommonClasses
{
    public class ObservableDBQuery : INotifyPropertyChanged, IDBQuery
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// IsSynthetic is only stored, copied and notified here; no method in this class reads it.
        /// </summary>
        private bool _isFilterByDate = false;
        private bool _isSynthetic = false;

        /// <summary>
        /// Both ends of the period are set at construction time, so the range is a single instant
        /// until a caller sets them.
        /// </summary>
        private DateTime _startPeriod = DateTime.Now;
        private DateTime _endPeriod = DateTime.Now;
        /// <summary>
        /// Filtering by type, by channel names and by sample set starts on; the other filters start
        /// off.
        /// </summary>
        private bool _isFilterByType = true;
        private bool _isFilterByChannelName = true;
        private bool _isFilterSerialNumber = false;
        private bool _isFilterByItemNumber = false;
        private bool _isFilterByWeldmentNumber = false;
        private bool _isFilterByGUID = false;
        private List<string> _channelNames = new List<string>();
        /// <summary>
        /// UI entries, one per possible channel name, each with its selected flag; PrepareQuery
        /// reads the flags into _channelNames.
        /// </summary>
        private ObservableCollection<TextWithSelectedFlag> _channelNamesWithSelectedFlag = new ObservableCollection<TextWithSelectedFlag>();
        private List<string> _possibleChannelNames = new List<string>();
        private string _serialNumber = "";
        private string _itemNumber = "";
        private string _weldmentNumber = "";
        private bool _isFilterBySampleSet = true;
        private string _guid = "";

        public ObservableDBQuery()
        {
        }

        public ObservableDBQuery(IDBQuery query)
        {
            // Copies the IDBQuery fields through this object's setters. Nothing can have
            // subscribed yet, so no notification reaches anyone.
            MemberwiseCopy(query,this);
        }

        public bool IsFilterBySampleSet
        {
            get { return _isFilterBySampleSet; }
            set
            {
                _isFilterBySampleSet = value;
                NotifyPropertyChanged("IsFilterBySampleSet");
            }
        }

        public bool IsFilterByDate
        {
            get { return _isFilterByDate; }
            set
            {
                _isFilterByDate = value;
                NotifyPropertyChanged("IsFilterByDate");
            }
        }

        public DateTime StartPeriod
        {
            get { return _startPeriod; }
            set
            {
                _startPeriod = value;
                NotifyPropertyChanged("StartPeriod");
            }
        }

        public DateTime EndPeriod
        {
            get { return _endPeriod; }
            set
            {
                _endPeriod = value;
                NotifyPropertyChanged("EndPeriod");
            }
        }

        public bool IsFilterByType
        {
            get { return _isFilterByType; }
            set
            {
                _isFilterByType = value;
                NotifyPropertyChanged("IsFilterByType");
            }
        }

        public bool IsSynthetic
        {
            get { return _isSynthetic; }
            set
            {
                _isSynthetic = value;
                NotifyPropertyChanged("IsSynthetic");
            }
        }

        public bool IsFilterBySampleNames
        {
            get { return _isFilterByChannelName; }
            set
            {
                _isFilterByChannelName = value;
                // The notification carries the name IsFilterByChannelName, the backing field's
                // name, not IsFilterBySampleNames.
                NotifyPropertyChanged("IsFilterByChannelName");
            }
        }

        public List<string> SampleNames
        {
            get { return _channelNames; }
            set
            {
                _channelNames = value;
                // The notification carries the name "Names".
                NotifyPropertyChanged("Names");
            }
        }

        public List<string> PossibleChannelNames
        {
            get { return _possibleChannelNames; }
            set
            {
                _possibleChannelNames = value;
                NotifyPropertyChanged("PossibleChannelNames");
            }
        }

        public ObservableCollection<TextWithSelectedFlag> ChannelNamesWithSelectedFlag
        {
            get { return _channelNamesWithSelectedFlag; }
            set
            {
                _channelNamesWithSelectedFlag = value;
                NotifyPropertyChanged("ChannelNamesWithSelectedFlag");
            }
        }

        public bool IsFilterBySerialNumber
        {
            get { return _isFilterSerialNumber; }
            set
            {
                _isFilterSerialNumber = value;
                NotifyPropertyChanged("IsFilterBySerialNumber");
            }
        }

        public string SerialNumber
        {
            get
            {
                return _serialNumber;
            }
            set
            {
                _serialNumber = value;
                NotifyPropertyChanged("SerialNumber");
            }
        }

        public bool IsFilterByWeldmentNumber
        {
            get { return _isFilterByWeldmentNumber; }
            set
            {
                _isFilterByWeldmentNumber = value;
                NotifyPropertyChanged("IsFilterByWeldmentNumber");
            }
        }

        public string WeldmentNumber
        {
            get
            {
                return _weldmentNumber;
            }
            set
            {
                _weldmentNumber = value;
                NotifyPropertyChanged("WeldmentNumber");
            }
        }

        public bool IsFilterByItemNumber
        {
            get { return _isFilterByItemNumber; }
            set
            {
                _isFilterByItemNumber = value;
                NotifyPropertyChanged("IsFilterByItemNumber");
            }
        }

        public string ItemNumber
        {
            get
            {
                return _itemNumber;
            }
            set
            {
                _itemNumber = value;
                NotifyPropertyChanged("ItemNumber");
            }
        }

        public bool IsFilterByGUID
        {
            get { return _isFilterByGUID; }
            set
            {
                _isFilterByGUID = value;
                NotifyPropertyChanged("IsFilterByGUID");
            }
        }

        public string GUID
        {
            get
            {
                return _guid;
            }
            set
            {
                _guid = value;
                NotifyPropertyChanged("GUID");
            }
        }

        /// <summary>
        /// SampleNames reflects the selected flags only after this runs.
        /// </summary>
        public void PrepareQuery()
        {
            // The list is cleared in place, so anyone holding the SampleNames reference sees it
            // change. When the sample-name filter is off, it stays empty. Example: entries A
            // (selected) and B (not selected) leave SampleNames as [A].
            _channelNames.Clear();
            if (IsFilterBySampleNames)
            {
                foreach (TextWithSelectedFlag si in _channelNamesWithSelectedFlag)
                    if (si.IsSelected)
                        _channelNames.Add(si.Text);
            }
        }

        public void FillInMembersForUI(DBModel model)
        {
            // Assigns the field directly, so no PossibleChannelNames notification is raised; only
            // the final ChannelNamesWithSelectedFlag notification goes out.
            _possibleChannelNames = model.GetUniqueSampleNames();
            // A non-empty list means it was filled before, so the selection is restored from
            // SampleNames. With SampleNames [A] and names A and B, only A comes back selected. On
            // the first fill every name starts selected. Clear and Add also raise the collection's
            // own change events.
            if (_channelNamesWithSelectedFlag.Count > 0)
            {
                _channelNamesWithSelectedFlag.Clear();
                foreach (string s in _possibleChannelNames)
                {
                    bool sel = _channelNames.Contains(s);
                    TextWithSelectedFlag si = new TextWithSelectedFlag(s, sel);
                    _channelNamesWithSelectedFlag.Add(si);
                }
            }
            else
            {
                foreach (string s in _possibleChannelNames)
                {
                    TextWithSelectedFlag si = new TextWithSelectedFlag(s, true);
                    _channelNamesWithSelectedFlag.Add(si);
                }
            }
            NotifyPropertyChanged("ChannelNamesWithSelectedFlag");
        }

        /// <summary>
        /// Works like FillInMembersForUI but gathers the names from the given sample sets instead
        /// of the model, keeping each distinct Name once in first-seen order. A null argument
        /// throws when enumerated.
        /// </summary>
        public void FillInMembersForUI1(BindingList<SimultaneousSamplesSet> sampleSets)
        {
            _possibleChannelNames = new List<string>();
            foreach (var sss in sampleSets)
            {
                foreach (var samples in sss.ListOfSamples)
                {
                    // Exists scans the whole list for each sample, so the cost grows with the
                    // number of names times the number of samples.
                    if (!_possibleChannelNames.Exists(s => s == samples.Name))
                        _possibleChannelNames.Add(samples.Name);
                }
            }

            if (_channelNamesWithSelectedFlag.Count > 0)
            {
                _channelNamesWithSelectedFlag.Clear();
                foreach (string s in _possibleChannelNames)
                {
                    bool sel = _channelNames.Contains(s);
                    TextWithSelectedFlag si = new TextWithSelectedFlag(s, sel);
                    _channelNamesWithSelectedFlag.Add(si);
                }
            }
            else
            {
                foreach (string s in _possibleChannelNames)
                {
                    TextWithSelectedFlag si = new TextWithSelectedFlag(s, true);
                    _channelNamesWithSelectedFlag.Add(si);
                }
            }
            NotifyPropertyChanged("ChannelNamesWithSelectedFlag");

        }

        void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }

        static private void MemberwiseCopy(IDBQuery srcQuery, IDBQuery destQuery)
        {
            // Writes through the destination's setters, so an ObservableDBQuery destination raises
            // a PropertyChanged for each field. GUID, IsFilterByGUID, PossibleChannelNames and
            // ChannelNamesWithSelectedFlag are not set and keep the destination's values.
            destQuery.IsFilterBySampleSet = srcQuery.IsFilterBySampleSet;
            destQuery.EndPeriod = srcQuery.EndPeriod;
            destQuery.StartPeriod = srcQuery.StartPeriod;
            destQuery.IsFilterByDate = srcQuery.IsFilterByDate;
            destQuery.IsFilterByItemNumber = srcQuery.IsFilterByItemNumber;
            destQuery.IsFilterBySampleNames = srcQuery.IsFilterBySampleNames;
            destQuery.IsFilterBySerialNumber = srcQuery.IsFilterBySerialNumber;
            destQuery.IsFilterByType = srcQuery.IsFilterByType;
            destQuery.IsFilterByWeldmentNumber = srcQuery.IsFilterByWeldmentNumber;
            destQuery.IsSynthetic = srcQuery.IsSynthetic;
            destQuery.ItemNumber = srcQuery.ItemNumber;
            // The list is copied, so the copy and the original each hold their own SampleNames
            // list and PrepareQuery on one does not change the other.
            destQuery.SampleNames = srcQuery.SampleNames == null ? null : new List<string>(srcQuery.SampleNames);
            destQuery.SerialNumber = srcQuery.SerialNumber;
            destQuery.WeldmentNumber = srcQuery.WeldmentNumber;
        }

        public object Clone()
        {
            // The copy starts from default values, so fields MemberwiseCopy does not set, such as
            // GUID and the channel-name selection list, hold the defaults rather than this
            // object's values.
            ObservableDBQuery ndbq = new ObservableDBQuery();
            MemberwiseCopy(this,ndbq);
            return ndbq;
        }

    }
}
