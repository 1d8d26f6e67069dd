/*
 * Pairs a sample with a selection flag and reports each change of the flag to one callback,
 * together with the sample. Dispose drops that callback and any PropertyChanged subscribers, and
 * Copy builds a new selector from the flag and a copy of the sample.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace WeldMonitorCommonClasses.Model
{
    public class SampleSelector : INotifyPropertyChanged, IDisposable
    {
        public delegate void Changed(bool selected, Samplev1 sample);

        /// <summary>
        /// XmlIgnore keeps the callback out of XML serialization, so a deserialized selector has no
        /// callback until one is assigned.
        /// </summary>
        [XmlIgnore]
        public Changed OnSelectedChanged { get; set; }

        public Guid DbGuid { get; set; }

        private bool selected = false;
        public bool Selected
        {
            get { return selected; }
            set
            {
                // Stores the value first, then calls the callback on every set, even when the
                // value is unchanged; the sample passed may be null.
                selected = value;
                OnSelectedChanged?.Invoke(selected, SelectorSample);
            }
        }

        public Samplev1 SelectorSample { get; set; }


        private bool disposed = false;

        public SampleSelector()
        {
        }

        public void Dispose()
        {
            
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            

            if (!disposed)
            {
                if (disposing)
                {
                    
                    OnSelectedChanged = null;
                    PropertyChanged = null;

                    

                    disposed = true;
                }
            }
        }


        public SampleSelector Copy()
        {
            // Selected is set while the new object's callback is still null, so nothing fires;
            // DbGuid and the callback are not carried over, and a null SelectorSample throws here.
            SampleSelector tmp = new SampleSelector
            {
                Selected = Selected,
                SelectorSample = SelectorSample.Copy()
            };

            return tmp;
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
