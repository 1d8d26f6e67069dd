using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using VisualOperationsEditor.Views;
using WeldMonitorCommonClasses.ViewModel;

namespace VisualOperationsEditor.ViewModel
{
    /// <summary>
    /// Diagram symbol model for the plot blocks: the plot title and order, edited in the
    /// PlotWaveformOptions dialog and stored under the keys the plot operations read.
    /// </summary>
    internal class PlotWaveformViewModel : ISymbolViewModel
    {
        public delegate Point GetPoint();
        public GetPoint GetControlLocation { get; set; }

        public string PlotTitle { get; set; } = "";
        public int PlotOrder { get; set; } = 1;

        public PlotWaveformViewModel()
        {
            OptionsCommand = new RelayCommand(OptionsCommandExecute, obj => true);
        }

        public ICommand OptionsCommand { get; internal set; }

        private void OptionsCommandExecute(object obj)
        {
            // The dialog opens just below the block.
            Point p = GetControlLocation();
            PlotWaveformOptions options = new PlotWaveformOptions();
            PlotWaveformOptionsViewModel vm = (PlotWaveformOptionsViewModel)options.DataContext;
            vm.PlotTitle = PlotTitle;
            vm.PlotOrder = PlotOrder;
            options.Left = p.X;
            options.Top = p.Y;
            options.ShowDialog();
            if (!vm.Canceled)
            {
                PlotTitle = vm.PlotTitle;
                PlotOrder = vm.PlotOrder;
            }
        }

        public void LoadParameters(Dictionary<string, string> parameters)
        {
            PlotTitle = parameters.ContainsKey("PlotTitle") ? parameters["PlotTitle"] : "";
            int order;
            PlotOrder = parameters.ContainsKey("PlotOrder") && int.TryParse(parameters["PlotOrder"], out order) ? order : 1;
        }

        public Dictionary<string, string> SaveParameters()
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("PlotTitle", PlotTitle);
            parameters.Add("PlotOrder", PlotOrder.ToString());
            return parameters;
        }
    }

    /// <summary>
    /// The Plot Binary Waveform block has the same options as Plot Waveform.
    /// </summary>
    internal class PlotBinaryWaveformViewModel : PlotWaveformViewModel
    {
    }

    /// <summary>
    /// The Plot Analog/Binary Waveform block has the same options as Plot Waveform.
    /// </summary>
    internal class PlotAnalogBinaryWaveformViewModel : PlotWaveformViewModel
    {
    }
}
