/*
 * View model for a waveform filter symbol with one editable parameter, Bandwidth. The value is
 * stored as text in an InputDouble. It is round-tripped through a string dictionary under the key
 * "Bandwidth".
 */
using System.Collections.Generic;
using System.ComponentModel;
using WeldMonitorCommonClasses.ViewModel;
using WeldMonitorCommonClasses.Model;
using Operations.Model;

namespace VisualOperationsEditor.ViewModel
{
    class FilterWaveformViewModel : ISymbolViewModel, INotifyPropertyChanged
    {
        public void LoadParameters(Dictionary<string, string> parameters)
        {
            // Any failure, such as a missing "Bandwidth" key, falls back to "100000", the same
            // text the property initializer uses.
            try
            {
                Bandwidth.Text = parameters["Bandwidth"];
            }
            catch
            {
                Bandwidth.Text = "100000";
            }
        }

        public Dictionary<string, string> SaveParameters()
        {
            Dictionary<string, string> retVal = new Dictionary<string, string>();

            // This writes Bandwidth.Value, not the raw Text that LoadParameters sets.
            retVal.Add("Bandwidth", Bandwidth.Value.ToString());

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

        public FilterWaveform filterWaveformVisualEditor { get; set; } = new FilterWaveform();
        public InputDouble Bandwidth { get; set; } = new InputDouble() { Text = "100000" };
    }
}
