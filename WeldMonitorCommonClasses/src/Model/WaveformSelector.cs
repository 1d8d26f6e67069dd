/*
 * Pairs a DataVector waveform with a Selected flag that raises PropertyChanged on every
 * assignment; disposal only records that it happened.
 */
using System;
using System.ComponentModel;

namespace WeldMonitorCommonClasses.Model
{
    public class WaveformSelector : IDisposable, INotifyPropertyChanged
    {
        private bool selected;
        public bool Selected
        {
            get { return selected; }
            set
            {
                selected = value;
                OnPropertyChanged("Selected");
            }
        }

        /// <summary>
        /// Not a notifying property, so replacing the waveform does not update bindings.
        /// </summary>
        public DataVector SelectorWaveform { get; set; }


        private bool disposed = false;

        public WaveformSelector()
        {
        }

        public void Dispose()
        {
            
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Nothing is released; disposed is set only when disposing is true, and once it is set,
        /// further calls do nothing. SelectorWaveform is left as it is.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            

            if (!disposed)
            {
                if (disposing)
                {
                    

                    disposed = true;
                }
            }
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
