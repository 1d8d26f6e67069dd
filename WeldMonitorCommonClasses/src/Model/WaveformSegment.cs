/*
 * Describes one waveform segment by its start and end time and start and end value, each a float
 * that raises PropertyChanged with its property name when assigned.
 */
using System.ComponentModel;

namespace WeldMonitorCommonClasses.Model
{
    public class WaveformSegment : INotifyPropertyChanged
    {
        private float startTime;
        public float StartTime
        {
            get { return startTime; }
            set
            {
                // Each setter notifies even when the value is unchanged, so listeners may receive
                // repeated events for the same number.
                startTime = value;
                OnPropertyChanged("StartTime");
            }
        }

        private float endTime;
        public float EndTime
        {
            get { return endTime; }
            set
            {
                endTime = value;
                OnPropertyChanged("EndTime");
            }
        }

        private float startValue;
        public float StartValue
        {
            get { return startValue; }
            set
            {
                startValue = value;
                OnPropertyChanged("StartValue");
            }
        }

        private float endValue;
        public float EndValue
        {
            get { return endValue; }
            set
            {
                endValue = value;
                OnPropertyChanged("EndValue");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;



        protected void OnPropertyChanged(string name)
        {
            // The handler copy guards against the last subscriber leaving between the null check
            // and the call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

    }
}
