/*
 * Defines waveform properties and the values a waveform holds for them. WaveformProperty is a
 * plain record with a field-by-field Copy. WaveformPropertyValue ties a waveform GUID to a
 * property GUID, fills its settings from a pipe-separated parameter string, resolving interval
 * names through VariableRepository, and supplies a DisplayOrder comparison for sorting. Only
 * DisplayName, PropertyValue and UdfValueSource raise PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace WeldMonitorCommonClasses.Model
{
    public class WaveformProperty
    {
        public Guid DbGuid { get; set; }
        public DateTime CreatedWhen { get; set; }
        public int DisplayOrder { get; set; }
        public string DisplayName { get; set; }

        /// <summary>
        /// Every member is a value type or an immutable string, so the copy shares nothing mutable
        /// with the original.
        /// </summary>
        public WaveformProperty Copy()
        {
            WaveformProperty tmp = new WaveformProperty()
            {
                DbGuid = DbGuid,
                CreatedWhen = CreatedWhen,
                DisplayOrder = DisplayOrder,
                DisplayName = DisplayName
            };


            return tmp;
        }
    }

    public class WaveformPropertyValue : INotifyPropertyChanged
    {
        public Guid WaveformGuid { get; set; }
        public Guid PropertyGuid { get; set; }
        public int DisplayOrder { get; set; }

        private string displayName;
        public string DisplayName
        {
            get { return displayName; }
            set
            {
                displayName = value;
                OnPropertyChanged("DisplayName");
            }
        }

        private string propertyValue = "";
        public string PropertyValue
        {
            get { return propertyValue; }
            set
            {
                propertyValue = value;
                OnPropertyChanged("PropertyValue");
            }
        }
        /// <summary>
        /// This and the following auto-properties raise no PropertyChanged, so bound views do not
        /// see the changes LoadFromParameterList makes to them.
        /// </summary>
        public string OperationParameterId { get; set; } = "";


        private string udfValueSource = "";
        public string UdfValueSource
        {
            get { return udfValueSource; }
            set
            {
                udfValueSource = value;
                OnPropertyChanged("UdfValueSource");
            }
        }
        

        public bool AutoIncrement { get; set; } = false;
        /// <summary>
        /// StartingValue keeps its default of 1 because LoadFromParameterList never sets it;
        /// IncrementValue's default of 1 lasts only until position 4 is read.
        /// </summary>
        public int StartingValue { get; set; } = 1;

        public string IncrementInterval { get; set; } = "";
        public int IncrementIntervalValue { get; set; } = 0;
        public int IncrementValue { get; set; } = 1;


        public bool Restart { get; set; } = false;
        public string RestartInterval { get; set; } = "";
        public int RestartIntervalValue { get; set; } = 0;

        public bool IsEnterOnceAtStartChecked { get; set; } = false;



        public bool IsSetPropertyIntervalChecked { get; set; } = false;
        public int SetPropertyInterval { get; set; } = 1;

        /// <summary>
        /// Splits on the pipe character and assigns by position: 0 UdfValueSource, 1 PropertyValue,
        /// 2 OperationParameterId, 3 AutoIncrement, 4 IncrementValue, 5 IncrementInterval, 6
        /// Restart, 7 RestartInterval, 8 IsEnterOnceAtStartChecked, 9 IsSetPropertyIntervalChecked,
        /// 10 SetPropertyInterval. Positions missing from the string leave their members unchanged,
        /// extra positions are ignored, and a null string throws.
        /// </summary>
        public void LoadFromParameterList(string parameters)
        {
            // An empty string still yields one empty element, so UdfValueSource becomes empty and
            // nothing else changes.
            string[] paramArray = parameters.Split('|');

            if (paramArray.Length >= 1)
            {
                UdfValueSource = paramArray[0];

                // The stored text Interface is replaced by the display text, so after loading
                // UdfValueSource never holds Interface.
                if (UdfValueSource == "Interface")
                {
                    UdfValueSource = "Use operation parameter";
                }
            }
            if (paramArray.Length >= 2)
            {
                PropertyValue = paramArray[1];
            }
            if (paramArray.Length >= 3)
            {
                OperationParameterId = paramArray[2];
            }
            if (paramArray.Length >= 4)
            {
                // bool.TryParse accepts true or false in any letter case; anything else, such as 1
                // or yes, yields false and still overwrites the member.
                bool.TryParse(paramArray[3], out bool b);
                AutoIncrement = b;
            }
            if (paramArray.Length >= 5)
            {
                // A failed parse still assigns its 0 result, so text such as abc sets
                // IncrementValue to 0 rather than keeping 1.
                int.TryParse(paramArray[4], out int nVar1);
                IncrementValue = nVar1;
            }
            if (paramArray.Length >= 6)
            {
                IncrementInterval = paramArray[5];

                // GetValues returns name-to-text pairs; if the interval text is a variable name,
                // that variable's value is parsed, otherwise the text itself is. Example: 10 with
                // no variable named 10 gives IncrementIntervalValue 10, while a variable name
                // resolves to its value, or 0 if that value is not an integer. The raw text stays
                // in IncrementInterval either way.
                var varDict = VariableRepository.GetValues(null);
                if (varDict.Keys.Contains(paramArray[5]))
                {
                    int.TryParse(varDict[paramArray[5]], out int nVar2);
                    IncrementIntervalValue = nVar2;
                }
                else
                {
                    int.TryParse(paramArray[5], out int nVar3);
                    IncrementIntervalValue = nVar3;
                }
            }
            if (paramArray.Length >= 7)
            {
                bool.TryParse(paramArray[6], out bool b);
                Restart = b;
            }
            if (paramArray.Length >= 8)
            {
                RestartInterval = paramArray[7];

                // Same lookup as for the increment interval, fetched again: the text is kept in
                // RestartInterval and its resolved number, or 0, in RestartIntervalValue.
                var varDict = VariableRepository.GetValues(null);
                if (varDict.Keys.Contains(paramArray[7]))
                {
                    int.TryParse(varDict[paramArray[7]], out int nVar5);
                    RestartIntervalValue = nVar5;
                }
                else
                {
                    int.TryParse(paramArray[7], out int nVar6);
                    RestartIntervalValue = nVar6;
                }
            }
            if (paramArray.Length >= 9)
            {
                bool.TryParse(paramArray[8], out bool b);
                IsEnterOnceAtStartChecked = b;
            }
            if (paramArray.Length >= 10)
            {
                bool.TryParse(paramArray[9], out bool b);
                IsSetPropertyIntervalChecked = b;
            }
            if (paramArray.Length >= 11)
            {
                int.TryParse(paramArray[10], out int nVar7);
                SetPropertyInterval = nVar7;
            }
        }



        /// <summary>
        /// Orders by DisplayOrder ascending, returning -1, 0 or 1; for example DisplayOrder 3
        /// against 5 returns -1. It ignores the instance it is called on, and its signature fits
        /// Comparison&lt;WaveformPropertyValue&gt;, so it can be passed to List.Sort. A null
        /// argument throws inside the try, is caught, and compares as equal.
        /// </summary>
        public int Compare(WaveformPropertyValue wpv1, WaveformPropertyValue wpv2)
        {
            try
            {
                // If wpv1 < wpv2 then the correct alignment is already achieved
                // and a negative number should be returned.
                if (wpv1.DisplayOrder < wpv2.DisplayOrder)
                    return -1;
                // If wpv1 == wpv2 then the order is also correct and 0 returned.
                if (wpv1.DisplayOrder == wpv2.DisplayOrder)
                    return 0;
                // If wpv1 > wpv2 then alignment is incorrect and a positive number 
                // returned to indicate that the values need to exchange elements
                // to achieve the correct order.
                if (wpv1.DisplayOrder > wpv2.DisplayOrder)
                    return 1;
            }
            catch (Exception exThrown)
            {
                string exceptionMessage = exThrown.Message;
                
            }
            // If nothing to return return 0;
            return 0;
        }


        


        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // The local copy keeps a concurrent unsubscribe from turning the handler null after
            // the check.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

    }
}
