/*
 * Holds the current choice of two channels, a compute operation, an interface, a mapping, a
 * format, a collection and two waveform selectors. Each setter stores the value and then raises
 * PropertyChanged with that property's name, so a listener that reads the property back during the
 * event already sees the new value. Every field starts at its type's default until it is assigned.
 */
using OperationsCommon;
using System.ComponentModel;

namespace WeldMonitorCommonClasses.Model
{
    public partial class SelectedOperations : INotifyPropertyChanged
    {
        private Channelv1 selectedChannel;
        public Channelv1 SelectedChannel
        {
            get
            {
                return selectedChannel;
            }
            set
            {
                selectedChannel = value;
                // There is no equality check, so assigning the same channel again still raises a
                // notification; the name string must match the property name exactly or bindings
                // listening for it will not refresh.
                OnPropertyChanged("SelectedChannel");
            }
        }

        private Channelv1 selectedChannel2;
        public Channelv1 SelectedChannel2
        {
            get
            {
                return selectedChannel2;
            }
            set
            {
                // Kept separate from SelectedChannel so the two selections notify independently;
                // changing one never raises an event for the other.
                selectedChannel2 = value;
                OnPropertyChanged("SelectedChannel2");
            }
        }

        private ComputeOperation computeOperation;
        public ComputeOperation ComputeOperation
        {
            get
            {
                return computeOperation;
            }
            set
            {
                computeOperation = value;
                OnPropertyChanged("ComputeOperation");
            }
        }

        /// <summary>
        /// Named iface because interface is a C# keyword; the public property keeps the name
        /// Interface.
        /// </summary>
        private Interface iface;
        public Interface Interface
        {
            get
            {
                return iface;
            }
            set
            {
                iface = value;
                OnPropertyChanged("Interface");
            }
        }
        
        private Mappingv1 mapping;
        public Mappingv1 Mapping
        {
            get
            {
                return mapping;
            }
            set
            {
                mapping = value;
                OnPropertyChanged("Mapping");
            }
        }

        private Format format;
        public Format Format
        {
            get
            {
                return format;
            }
            set
            {
                format = value;
                OnPropertyChanged("Format");
            }
        }

        private Collection collection;
        public Collection Collection
        {
            get
            {
                return collection;
            }
            set
            {
                collection = value;
                OnPropertyChanged("Collection");
            }
        }

        /// <summary>
        /// The selector is held by reference, so toggling that selector's own Selected flag raises
        /// its own notification, not this property's; only assigning a different selector here
        /// notifies.
        /// </summary>
        private WaveformSelector selectedWaveformSelector;
        public WaveformSelector SelectedWaveformSelector
        {
            get
            {
                return selectedWaveformSelector;
            }
            set
            {
                selectedWaveformSelector = value;
                OnPropertyChanged("SelectedWaveformSelector");
            }
        }

        private WaveformSelector selectedWaveformSelector2;
        public WaveformSelector SelectedWaveformSelector2
        {
            get
            {
                return selectedWaveformSelector2;
            }
            set
            {
                selectedWaveformSelector2 = value;
                OnPropertyChanged("SelectedWaveformSelector2");
            }
        }

        
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is copied to a local before the null check so it cannot become null between
        /// the check and the call if the last subscriber leaves on another thread.
        /// </summary>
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
