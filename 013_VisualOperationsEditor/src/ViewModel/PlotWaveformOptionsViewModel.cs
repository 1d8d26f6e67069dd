using System;
using System.Windows.Input;
using WeldMonitorCommonClasses.ViewModel;

namespace VisualOperationsEditor.ViewModel
{
    /// <summary>
    /// Model for the plot options dialog: the title of the plot and its place among the plots.
    /// Canceled stays true unless Save runs.
    /// </summary>
    internal class PlotWaveformOptionsViewModel
    {
        public event EventHandler CloseWindow;
        public bool Canceled { get; set; } = true;

        public string PlotTitle { get; set; } = "";
        public int PlotOrder { get; set; } = 1;

        public PlotWaveformOptionsViewModel()
        {
            SaveCommand = new RelayCommand(obj => { Canceled = false; CloseWindow(this, EventArgs.Empty); }, obj => true);
            CancelCommand = new RelayCommand(obj => CloseWindow(this, EventArgs.Empty), obj => true);
        }

        public ICommand SaveCommand { get; internal set; }
        public ICommand CancelCommand { get; internal set; }
    }
}
