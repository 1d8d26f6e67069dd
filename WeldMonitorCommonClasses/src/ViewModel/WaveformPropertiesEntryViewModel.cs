/*
 * Builds one editable WaveformPropertyValue for each property definition the database returns, and
 * offers three fixed choices for where a user-defined value comes from. The constructor loads the
 * values. Loaded then hands that same collection to WMDGViewModel, which must already be assigned,
 * so the grid edits these objects in place.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using WeldMonitorCommonClasses.Model;
using System.ComponentModel;
using Microsoft.Win32;
using WeldMonitorCommonClasses.Model.DataAccess;

namespace WeldMonitorCommonClasses.ViewModel
{
    public class WaveformPropertiesEntryViewModel : INotifyPropertyChanged
    {
        public ObservableCollection<WaveformPropertyValue> WaveformPropertyValues { get; set; }
        public ObservableCollection<string> UdfValueSources { get; set; }

        public PropertyValueDataGridViewModel WMDGViewModel { get; set; }

        /// <summary>
        /// Loading happens in the constructor, so creating this view model opens a DataAccessor and
        /// queries the definitions.
        /// </summary>
        public WaveformPropertiesEntryViewModel()
        {
            LoadWaveformParameters();
            UdfValueSources = new ObservableCollection<string>();
            UdfValueSources.Add("Use specified value");
            UdfValueSources.Add("Interface");
            UdfValueSources.Add("Enter at runtime");
        }

        public void Loaded()
        {
            WMDGViewModel.WaveformPropertyValues = WaveformPropertyValues;
        }

        public void LoadWaveformParameters()
        {
            // Each value starts with only the definition's guid, order and name, so PropertyValue
            // is left for the user to fill in.
            WaveformPropertyValues = new ObservableCollection<WaveformPropertyValue>();
            DataAccessor da = new DataAccessor();
            List<WaveformProperty> properties = da.GetWaveformPropertyDefinitions();

            foreach (WaveformProperty wp in properties)
            {
                WaveformPropertyValue wpv = new WaveformPropertyValue
                {
                    PropertyGuid = wp.DbGuid,
                    DisplayOrder = wp.DisplayOrder,
                    DisplayName = wp.DisplayName,
                };

                WaveformPropertyValues.Add(wpv);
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
