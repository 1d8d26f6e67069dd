/*
 * Holds the waveform rows shown in a selectable grid and merges each new query result into them.
 * SetFilteredWaveformList keeps the existing WaveformSelector row, with its Selected flag, for
 * every waveform still in the result. It adds unselected rows for new waveforms, orders everything
 * by CreatedWhen newest first and swaps in a fresh collection. FilterChanged clears the selection
 * of rows outside GridFilteredWaveforms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using WeldMonitorCommonClasses.Model;
using Syncfusion.UI.Xaml.Grid;
using System.IO;
using System.ComponentModel;
using Microsoft.Win32;

namespace WeldMonitorCommonClasses.ViewModel
{
    public class WaveformSelectorGridViewModel : INotifyPropertyChanged
    {
        public ObservableCollection<WaveformSelector> GridFilteredWaveforms { get; set; } = new ObservableCollection<WaveformSelector>();

        public ObservableCollection<WaveformSelector> ProgramFilteredWaveformList { get; set; } = new ObservableCollection<WaveformSelector>();

        public MemoryStream SavedFiltersAndSorts { get; set; }

        public List<GridTextColumn> UserDefinedPropertyColumns { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Example: rows A (selected) and B with input B and C give B unchanged and a new
        /// unselected C, and A is dropped. Matching uses Contains, so it follows DataVector's
        /// equality.
        /// </summary>
        protected void SetFilteredWaveformList(List<WeldMonitorCommonClasses.Model.DataVector> inputWaveforms)
        {
            List<WaveformSelector> selectors = new List<WaveformSelector>();

            foreach (var waveform in inputWaveforms)
            {
                selectors.Add(new WaveformSelector { Selected = false, SelectorWaveform = waveform });
            }
            var sortedList = ProgramFilteredWaveformList.ToList<WaveformSelector>();
            sortedList = sortedList.Where(x => inputWaveforms.Contains(x.SelectorWaveform)).ToList<WaveformSelector>();
            var ll = sortedList.Select(x => x.SelectorWaveform).ToList<DataVector>();
            selectors = selectors.Where(x => ll.Contains(x.SelectorWaveform) == false).ToList<WaveformSelector>();
            sortedList.AddRange(selectors);
            sortedList = sortedList.OrderByDescending(o => o.SelectorWaveform.CreatedWhen).ToList();
            // The property has a plain setter, so the replacement collection reaches the view only
            // through the notification raised below.
            ProgramFilteredWaveformList = new ObservableCollection<WaveformSelector>();
            foreach (WaveformSelector v in sortedList)
            {
                ProgramFilteredWaveformList.Add(v);
            }
            OnPropertyChanged("ProgramFilteredWaveformList");            
        }

        /// <summary>
        /// Rows that the grid's filter hides are unselected, so a later Save takes only visible
        /// ones.
        /// </summary>
        public void FilterChanged( object sender, EventArgs e)
        {
            foreach (WaveformSelector w in ProgramFilteredWaveformList)
            {
                if (GridFilteredWaveforms.Contains(w) == false)
                {
                    w.Selected = false;
                }
            }
        }


    }
}
