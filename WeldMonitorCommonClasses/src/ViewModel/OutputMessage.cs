/*
 * Represents one bindable output-message row whose FieldContents choice controls whether its
 * free-text entry is shown: only the exact value "Free Text" makes it visible, and anything else
 * collapses it. The delete flag and the free text are plain stored values. Every setter raises
 * PropertyChanged without comparing against the old value.
 */
using System;
using System.Windows;
using System.ComponentModel; // needed for property changed interface
namespace WeldMonitorCommonClasses.ViewModel
{
    public class OutputMessage : INotifyPropertyChanged
    {
        public OutputMessage()
        {
 
        }

        private string fieldContents = "";

        public string FieldContents
        {
            get { return fieldContents; }
            set
            {
                fieldContents = value;
                // The match is exact and case-sensitive, so "free text" collapses the box.
                // Visibility is updated before FieldContents is announced, so listeners see both
                // values already consistent.
                if(fieldContents=="Free Text")
                { FreeTextVisibility = Visibility.Visible; }
                else
                {
                    FreeTextVisibility = Visibility.Collapsed;
                }
                OnPropertyChanged("FieldContents");
            }
        }

        private bool deleteChecked;

        public bool DeleteChecked
        {
            get { return deleteChecked; }
            set 
            { 
                deleteChecked = value;
                OnPropertyChanged("DeleteChecked");
            }
        }

        // The free text entry on an OutputMessage
        private String freeText = "";
        public string FreeText
        {
            get { return freeText; }
            set 
            {
                freeText = value;
                OnPropertyChanged("FreeText");
            }
        }

        /// <summary>
        /// Starts Collapsed to match the empty initial FieldContents.
        /// </summary>
        private Visibility freeTextVisibility = Visibility.Collapsed;

        public Visibility FreeTextVisibility
        {
            get { return freeTextVisibility; }
            set
            {
                freeTextVisibility = value;
                OnPropertyChanged("FreeTextVisibility");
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
