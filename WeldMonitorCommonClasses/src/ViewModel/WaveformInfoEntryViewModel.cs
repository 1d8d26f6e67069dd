/*
 * Describes one waveform entry: its name, its colour and whether that colour is chosen
 * automatically. Building the view model loads the waveform property definitions through a
 * DataAccessor and creates one empty WaveformPropertyValue per definition. AutomaticColor drives
 * the visibility of the user-defined colour input, so the two stay in step.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using WeldMonitorCommonClasses.Model;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using DI = WeldMonitorCommonClasses.Model.DataAccess;
using WeldMonitorCommonClasses.Model.DataAccess;

namespace WeldMonitorCommonClasses.ViewModel
{
    public class WaveformInfoEntryViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Replaced by LoadWaveformParameters without a change notification, so a binding picks up
        /// the new collection only when it reads the property again.
        /// </summary>
        public ObservableCollection<WaveformPropertyValue> WaveformProperties {get; set;}

        private string waveformName;
        public string WaveformName
        {
            get
            {
                return waveformName;
            }
            set
            {
                waveformName = value;
                OnPropertyChanged("WaveformName");
            }
        }

        private Color color;
        public Color Color
        {
            get { return color; }
            set
            {
                color = value;
                OnPropertyChanged("Color");
            }
        }

        /// <summary>
        /// Defaults to true, matching the Collapsed default of userDefinedColorVisibility.
        /// </summary>
        private bool automaticColor = true;
        public bool AutomaticColor
        {
            get { return automaticColor; }
            set
            {
                automaticColor = value;
                // Two notifications result: UserDefinedColorVisibility is raised first, then
                // AutomaticColor.
                if (automaticColor)
                {
                    UserDefinedColorVisibility = Visibility.Collapsed;
                }
                else
                {
                    UserDefinedColorVisibility = Visibility.Visible;
                }
                OnPropertyChanged("AutomaticColor");
            }
        }

        private Visibility userDefinedColorVisibility = Visibility.Collapsed;
        public Visibility UserDefinedColorVisibility
        {
            get { return userDefinedColorVisibility; }
            set
            {
                userDefinedColorVisibility = value;
                OnPropertyChanged("UserDefinedColorVisibility");
            }
        }

        public WaveformInfoEntryViewModel() {
            // Runs a data access call on every construction.
            LoadWaveformParameters();
        }

        /// <summary>
        /// Each call creates a new DataAccessor and a fresh collection, copying only DbGuid,
        /// DisplayOrder and DisplayName from each definition in list order; an empty definition
        /// list leaves WaveformProperties empty.
        /// </summary>
        public void LoadWaveformParameters()
        {
            WaveformProperties = new ObservableCollection<WaveformPropertyValue>();
            DI.DataAccessor da = new DataAccessor();

            List<WaveformProperty> wps = da.GetWaveformPropertyDefinitions();
            foreach (WaveformProperty wp in wps)
            {
                WaveformPropertyValue wpv = new WaveformPropertyValue { PropertyGuid = wp.DbGuid, DisplayOrder = wp.DisplayOrder, DisplayName = wp.DisplayName };
                WaveformProperties.Add(wpv);
            }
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
