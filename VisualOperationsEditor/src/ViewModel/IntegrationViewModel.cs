/*
 * Holds the Integration block's range settings for the diagram editor, edits them in a modal
 * options dialog placed at the block, and converts them to and from the block's string parameters
 * under three keys. The dialog's values are copied back only after Save, and a failed load resets
 * every setting to its default.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using VisualOperationsEditor.Views;
using WeldMonitorCommonClasses.ViewModel;

namespace VisualOperationsEditor.ViewModel
{
    /// <summary>
    /// Diagram symbol model for the Integration block: the whole waveform or a StartTime to EndTime
    /// range, edited in the IntegrationOptions dialog and stored under the keys Integration reads.
    /// </summary>
    internal class IntegrationViewModel : ISymbolViewModel
    {
        public delegate Point GetPoint();
        public GetPoint GetControlLocation { get; set; }

        public bool UseAllWaveformData { get; set; } = true;
        public double StartTime { get; set; }
        public double EndTime { get; set; }

        public IntegrationViewModel()
        {
            OptionsCommand = new RelayCommand(OptionsCommandExecute, obj => true);
        }

        public ICommand OptionsCommand { get; internal set; }

        /// <summary>
        /// Overridable so another window can be shown; its DataContext must still be an
        /// IntegrationOptionsViewModel, or the cast in OptionsCommandExecute throws.
        /// </summary>
        protected virtual Window CreateOptionsWindow()
        {
            return new IntegrationOptions();
        }

        private void OptionsCommandExecute(object obj)
        {
            // The dialog opens just below the block.
            Point p = GetControlLocation();
            Window options = CreateOptionsWindow();
            IntegrationOptionsViewModel vm = (IntegrationOptionsViewModel)options.DataContext;
            vm.UseAllWaveformData = UseAllWaveformData;
            // The times go in as text and come back through each field's Value.
            vm.StartTime.Text = StartTime.ToString();
            vm.EndTime.Text = EndTime.ToString();
            options.Left = p.X;
            options.Top = p.Y;
            options.ShowDialog();
            // Canceled is set false only by Save, so closing the dialog any other way keeps the
            // block's values.
            if (!vm.Canceled)
            {
                UseAllWaveformData = vm.UseAllWaveformData;
                StartTime = vm.StartTime.Value;
                EndTime = vm.EndTime.Value;
            }
        }

        public void LoadParameters(Dictionary<string, string> parameters)
        {
            // A missing key throws KeyNotFoundException and bad text FormatException; either one
            // resets all three values to UseAllWaveformData true and both times 0.
            try
            {
                UseAllWaveformData = Convert.ToBoolean(parameters["UseAllWaveformData"]);
                StartTime = Convert.ToDouble(parameters["StartTime"]);
                EndTime = Convert.ToDouble(parameters["EndTime"]);
            }
            catch
            {
                UseAllWaveformData = true;
                StartTime = 0;
                EndTime = 0;
            }
        }

        public Dictionary<string, string> SaveParameters()
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            // Booleans save as "True" or "False", which Convert.ToBoolean reads back.
            parameters.Add("UseAllWaveformData", UseAllWaveformData.ToString());
            parameters.Add("StartTime", StartTime.ToString());
            parameters.Add("EndTime", EndTime.ToString());
            return parameters;
        }
    }
}
