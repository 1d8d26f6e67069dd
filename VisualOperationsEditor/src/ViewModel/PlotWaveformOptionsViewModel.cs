/*
 * Backs the plot options dialog with a bindable title and order; the caller seeds both, shows the
 * dialog and reads them back only when Canceled is false.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using WeldMonitorCommonClasses.ViewModel;

namespace VisualOperationsEditor.ViewModel
{
    /// <summary>
    /// Model for the plot options dialog: the title of the plot and its place among the plots.
    /// Canceled stays true unless Save runs.
    /// </summary>
    internal class PlotWaveformOptionsViewModel : INotifyPropertyChanged
    {
        public event EventHandler CloseWindow;
        public bool Canceled { get; set; } = true;

        private string plotTitle = "";
        public string PlotTitle { get { return plotTitle; } set { plotTitle = value; OnPropertyChanged("PlotTitle"); } }
        /// <summary>
        /// Order starts at 1, the same default the plot block uses.
        /// </summary>
        private int plotOrder = 1;
        public int PlotOrder { get { return plotOrder; } set { plotOrder = value; OnPropertyChanged("PlotOrder"); } }

        public PlotWaveformOptionsViewModel()
        {
            // Save clears Canceled and then raises CloseWindow; Cancel only raises it, leaving
            // Canceled true. Both raise it without a null check, so the window must subscribe
            // first.
            SaveCommand = new RelayCommand(obj => { Canceled = false; CloseWindow(this, EventArgs.Empty); }, obj => true);
            CancelCommand = new RelayCommand(obj => CloseWindow(this, EventArgs.Empty), obj => true);
        }

        public ICommand SaveCommand { get; internal set; }
        public ICommand CancelCommand { get; internal set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
