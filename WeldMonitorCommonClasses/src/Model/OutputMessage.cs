/*
 * Holds one editable output-field entry for WPF binding, and each setter raises PropertyChanged so
 * bound controls refresh. Choosing the "Free Text" field reveals the free-text input.
 */
using System.ComponentModel;
using System.Windows;

namespace WeldMonitorCommonClasses.Model
{
	public class OutputMessage : INotifyPropertyChanged
	{
		private string fieldContents = "";
		private bool deleteChecked = false;
        private string freeText = "";
		private Visibility freeTextVisibility = Visibility.Collapsed;

		public string FieldContents
		{
			get
			{
				return fieldContents;
			}
			set
			{
				// Only the exact value "Free Text" shows the free-text box, and any other value,
				// null included, collapses it. FreeTextVisibility's notification fires before
				// FieldContents'.
				fieldContents = value;
				// now set FreeTextVisibility
				if ( fieldContents == "Free Text" )
				{
					FreeTextVisibility = Visibility.Visible;
				}
				else
				{
					FreeTextVisibility = Visibility.Collapsed;
				}
				OnPropertyChanged("FieldContents");
			}
		}

		public bool DeleteChecked
		{
			get
			{
				return deleteChecked;
			}
			set
			{
				deleteChecked = value;
			OnPropertyChanged("DeleteChecked");
			}
		}
        public string FreeText
        {
            get
            {
                return freeText;
            }
            set
            {
                freeText = value;
                 OnPropertyChanged("FreeText");
            }
        }

		public Visibility FreeTextVisibility
		{
			get
			{
				return freeTextVisibility;
			}
			set
			{
				freeTextVisibility = value;
				// indicate that our visibility has changed
				OnPropertyChanged("FreeTextVisibility");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name)
		{
			// Copying the delegate first means a handler removed between the null check and the
			// call cannot make the call fail.
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(name));
			}
		}

	}
}
