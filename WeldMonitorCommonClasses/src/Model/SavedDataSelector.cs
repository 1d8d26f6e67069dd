using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace WeldMonitorCommonClasses.Model
{
    /// <summary>
    /// Plain filter settings with no change notification. CustomDateRangeVisibility defaults to
    /// Visibility.Visible, the enum's zero value. SelectedWaveformGuids stays null until assigned.
    /// </summary>
    public class SavedDataSelector
    {
        public bool ContainsSavedData { get; set; } = false;

        // For selecting preset date ranges
        public bool MostRecentChecked { get; set; } = false;
        public string MostRecent { get; set; }

        public bool DateRangeChecked { get; set; } = false;
        public string DateRange { get; set; }

        public Visibility CustomDateRangeVisibility { get; set; }
        public DateTime CustomStartDate { get; set; }
        public DateTime CustomEndDate { get; set; }
        // Rows ticked in the data selector grid, in row order, and the grid's own saved state
        public List<bool> RowSelected { get; set; }
        public Stream SfDataGrid { get; set; }



        // Selection of the waveforms that match the criteria
        public List<Guid> SelectedWaveformGuids { get; set; }
    }
}
