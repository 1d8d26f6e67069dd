/*
 * View model for a channel-selection symbol. It lists the channel names of the data vectors
 * reported by the SelectChannel editor object and tracks the chosen one. Setting SelectedChannelId
 * also writes the name into that editor's ChannelName. The choice is persisted under the key
 * "ChannelId".
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using WeldMonitorCommonClasses.ViewModel;
using WeldMonitorCommonClasses.Model;
using Operations.Model;

namespace VisualOperationsEditor.ViewModel
{
    class SelectChannelViewModel : ISymbolViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// The whole collection is replaced rather than cleared, so PropertyChanged("ChannelIds")
        /// is raised afterwards to rebind the list.
        /// </summary>
        public ObservableCollection<string> ChannelIds { get; set; }

        private string selectedChannelId = "";
        public string SelectedChannelId
        {
            get
            {
                return selectedChannelId;
            }
            set
            {
                // The guard means assigning the current value neither touches the editor nor
                // raises PropertyChanged.
                if (selectedChannelId != value)
                {
                    selectedChannelId = value;
                    selectChannelVisualEditor.ChannelName = selectedChannelId;
                    OnPropertyChanged("SelectedChannelId");
                }
            }
        }

        public SelectChannel selectChannelVisualEditor { get; set; } = new SelectChannel();

        public SelectChannelViewModel()
        {
            ChannelIds = new ObservableCollection<string>();
            // Unlike LoadChannelIds, this initial fill does not remove duplicate names.
            List<DataVector> inputDataVectors = selectChannelVisualEditor.GetInputDataVectors();
            foreach (DataVector inputDataVector in inputDataVectors)
            {
                ChannelIds.Add(inputDataVector.ChannelName);
            }
            // PropertyChanged cannot have subscribers inside the constructor, so this raise has no
            // effect.
            OnPropertyChanged("ChannelIds");
        }

        /// <summary>
        /// Rebuilds the list without duplicate names and keeps the previous selection only if that
        /// name is still present. For example, if "A" was selected and the new names are "B" and
        /// "C", the selection becomes "".
        /// </summary>
        public void LoadChannelIds()
        {
            string oldSelectedChannelId = selectedChannelId;
            ChannelIds = new ObservableCollection<string>();

            List<DataVector> inputDataVectors = selectChannelVisualEditor.GetInputDataVectors();
            foreach (DataVector inputDataVector in inputDataVectors)
            {
                if (!ChannelIds.Contains(inputDataVector.ChannelName))
                {
                    ChannelIds.Add(inputDataVector.ChannelName);
                }
            }
            if (ChannelIds.Count == 0)
            {
                SelectedChannelId = "";
            }
            else
            {
                // selectedChannelId still equals the old value here, so this assignment is a
                // no-op; the check below decides whether the selection is kept.
                SelectedChannelId = oldSelectedChannelId;
                // FirstOrDefault returns null when the old name is not in the list, and the
                // selection is then cleared.
                if (string.IsNullOrEmpty(ChannelIds.FirstOrDefault(x => x == SelectedChannelId)))
                {
                    SelectedChannelId = "";
                }
            }
            OnPropertyChanged("ChannelIds");
        }

        public void LoadParameters(Dictionary<string, string> parameters)
        {
            try
            {
                SelectedChannelId = parameters["ChannelId"];
            }
            catch
            {
                // A missing "ChannelId" key clears the selection instead of throwing.
                SelectedChannelId = "";
            }
        }

        public Dictionary<string, string> SaveParameters()
        {
            Dictionary<string, string> retVal = new Dictionary<string, string>();

            retVal.Add("ChannelId", SelectedChannelId);

            return retVal;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
