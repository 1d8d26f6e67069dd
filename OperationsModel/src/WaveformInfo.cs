/*
 * Relabels the waveforms of one upstream IWaveformProvider: each vector it returns is copied and
 * given this operation's name, automatic-color flag and color. These settings come from saved
 * parameters, or from a modal dialog during the run when SpecifyAtRuntime is set. SetInputs must
 * bind the upstream provider before DoAction, and GetWaveforms runs the operation on first
 * request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using WeldMonitorCommonClasses.Model;
using WeldMonitorCommonClasses.ViewModel;
using WeldMonitorCommonClasses.Views;

namespace Operations.Model
{
    class WaveformInfo : Operation, IWaveformProvider, IDataVectorReader
    {
        /// <summary>
        /// Holds the upstream list as last fetched; the relabelled copies go into DataVectors.
        /// </summary>
        private List<DataVector> DataVectors1;
        private List<DataVector> DataVectors;
        public string WaveformName { get; set; }
        public bool AutomaticColor { get; set; }
        public Color WaveformColor { get; set; }
        public IWaveformProvider IDVP { get; set; }
        public bool SpecifyAtRuntime { get; set; } = false;
        public WaveformInfo()
        {
        }

        public override void DoAction()
        {
            try
            {
                List<WaveformPropertyValue> UserDefinedProperties = new List<WaveformPropertyValue>();
                if (SpecifyAtRuntime)
                {
                    // The dialog is created on the UI thread through the dispatcher, and the
                    // calling thread blocks until it closes. The values are read once ShowDialog
                    // returns, however the dialog was closed.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        WaveformInfoDialog dialog = new WaveformInfoDialog();
                        WaveformInfoDialogViewModel vm = dialog.DataContext as WaveformInfoDialogViewModel;
                        dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        dialog.Owner = Application.Current.MainWindow;
                        dialog.ShowDialog();

                        WaveformName = vm.WaveformName;
                        AutomaticColor = vm.AutomaticColor;
                        WaveformColor = vm.Color;
                    });
                }
                DataVectors = new List<DataVector>();
                // This call may itself run the upstream operation and wait for it.
                DataVectors1 = IDVP.GetWaveforms();
                foreach (DataVector dv1 in DataVectors1)
                {
                    // The name and color are set on the vector returned by Copy(), not on the
                    // upstream one.
                    DataVector dv2 = dv1.Copy();
                    dv2.Name = WaveformName;
                    dv2.UseDefaultColor = AutomaticColor;
                    dv2.Color = WaveformColor;
                    DataVectors.Add(dv2);
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }
        public List<DataVector> GetWaveforms()
        {
            if (!HasRun)
            {
                if (CalculationTask == null)
                {
                    Action();
                }
                CalculationTask.Wait();
            }
            return DataVectors;
        }

        public List<DataVector> GetDataVectorsForVisualEditor()
        {
            // Returns null until DoAction has built the list.
            return DataVectors;
        }

        public override void SetInputs(ExecutableOperationData f2, List<ExecutableOperationData> fList)
        {
            // Exactly one input is required; otherwise a message is raised and IDVP stays unset.
            if (f2.Inputs.Count != 1)
            {
                ProcessMessage("Error from " + GetType().Name + ".  Unexpected number of inputs: " + f2.Inputs.Count.ToString());
            }
            else
            {
                Guid fGuid2 = f2.Inputs.FirstOrDefault(x => x.OperationPortId == 0).OperationGuid;
                // The provider connected on port 0 is located by its operation Guid; "as" yields
                // null if that operation is not an IWaveformProvider.
                IDVP = fList.Where(x => x.OperationGuid == fGuid2).First().Operation as IWaveformProvider;
            }
        }
        public override void LoadParameters(Dictionary<string, string> parameters)
        {
            bool x;
            Boolean.TryParse(parameters["SpecifyAtRuntime"], out x);
            SpecifyAtRuntime = x;

            // The name and color are read only when they are not chosen at runtime; otherwise the
            // dialog supplies them.
            if (!SpecifyAtRuntime)
            {
                WaveformName = parameters["WaveformName"];
                Boolean.TryParse(parameters["AutomaticColor"], out x);
                AutomaticColor = x;
                int c;
                Int32.TryParse(parameters["Color"], out c);
                byte[] bc = BitConverter.GetBytes(c);
                // The integer is packed ARGB. On a little-endian machine bc[3] is the top byte, so
                // 0xFF0000FF gives A 255, R 0, G 0, B 255, and an unparsable value gives 0, which
                // is transparent black.
                WaveformColor = Color.FromArgb(bc[3], bc[2], bc[1], bc[0]);
            }
        }
    }
}
