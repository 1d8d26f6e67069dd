/*
 * Holds the rows for another grid of waveform property values plus a menu-item visibility flag,
 * both reported to bindings through property-change notices. The constructor does no setup, so the
 * collection starts empty.
 */
using System.Windows;
using System.Windows.Input;

using System.Collections.ObjectModel;
using System.ComponentModel;

using Syncfusion.UI.Xaml.Grid;

using WeldMonitorCommonClasses.Model;

namespace WeldMonitorCommonClasses.ViewModel
{
	public class WeldMonitorDataGrid3ViewModel : INotifyPropertyChanged
	{
		public ObservableCollection<WaveformPropertyValue> WaveformPropertyValues
		{
			get { return this.waveformPropertyValues; }
			set
			{
				this.waveformPropertyValues = value;
				this.OnPropertyChanged("WaveformPropertyValues");
			}
		}
		ObservableCollection<WaveformPropertyValue> waveformPropertyValues = new ObservableCollection<WaveformPropertyValue>();

		public Visibility DeleteMenuItemVisible
		{
			get { return this.deleteMenuItemVisible; }
			set
			{
				this.deleteMenuItemVisible = value;
				this.OnPropertyChanged("DeleteMenuItemVisible");
			}
		}
		/// <summary>
		/// Collapsed by default; only an outside setter changes it.
		/// </summary>
		Visibility deleteMenuItemVisible = Visibility.Collapsed;

		public WeldMonitorDataGrid3ViewModel()
		{
		}

		public ICommand DeleteRowCommand { get; internal set; }

		public ICommand InsertRowAboveCommand { get; internal set; }

		public ICommand InsertRowBelowCommand { get; internal set; }

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name)
		{
			// Copies the delegate to a local so a handler removed between the check and the call
			// cannot cause a null invocation.
			PropertyChangedEventHandler handler = this.PropertyChanged;

			if (handler != null)
				handler(this, new PropertyChangedEventArgs(name));
		}
	}
}
