/*
 * View model for a set-IO-pin symbol. It offers a fixed pin list with "GPO" as its only entry,
 * selected by default. The chosen pin is persisted under the key "PinNumber".
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using VisualOperationsEditor.Views;
using WeldMonitorCommonClasses.ViewModel;

namespace VisualOperationsEditor.ViewModel
{
    class SetIoPinViewModel : INotifyPropertyChanged, ISymbolViewModel
    {
        public ObservableCollection<string> Pins { get; set; }
        private string selectedPin = "";
        public string SelectedPin
        {
            get { return selectedPin; }
            set
            {
                // There is no equality check, so PropertyChanged is raised even when the same pin
                // is assigned again.
                selectedPin = value;
                OnPropertyChanged("SelectedPin");
            }
        }

        public SetIoPinViewModel()
        {
            Pins = new ObservableCollection<string>();
            Pins.Add("GPO");
            SelectedPin = Pins[0];
        }

        public void LoadParameters(Dictionary<string, string> parameters)
        {
            // With no try/catch, a missing "PinNumber" key throws KeyNotFoundException to the
            // caller. Any string is accepted, even one not in Pins.
            SelectedPin = parameters["PinNumber"];
        }

        public Dictionary<string, string> SaveParameters()
        {
            Dictionary<string, string> retVal = new Dictionary<string, string>();

            retVal.Add("PinNumber", SelectedPin);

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
    }
}
