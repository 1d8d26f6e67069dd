/*
 * Backs an editable grid of waveform property definitions with delete and insert-above or
 * insert-below commands. Each command finds its target row from a context-menu argument or a bare
 * item, then either removes it or rebuilds the collection with a blank item in place and assigns
 * it through the property. The constructor seeds one row with a fresh Guid, the current time,
 * display order 1 and an empty name.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

using Syncfusion.UI.Xaml.Grid;

using WeldMonitorCommonClasses.Model;

namespace WeldMonitorCommonClasses.ViewModel
{
	public class WeldMonitorDataGridViewModel : INotifyPropertyChanged
	{
		public ObservableCollection<WaveformProperty> WaveformProperties
		{
			get { return this.waveformProperties; }
			set
			{
				this.waveformProperties = value;
				this.OnPropertyChanged("WaveformProperties");
			}
		}
		ObservableCollection<WaveformProperty> waveformProperties = new ObservableCollection<WaveformProperty>();

		public Visibility DeleteMenuItemVisible
		{
			get { return this.deleteMenuItemVisible; }
			set
			{
				this.deleteMenuItemVisible = value;
				this.OnPropertyChanged("DeleteMenuItemVisible");
			}
		}
		Visibility deleteMenuItemVisible = Visibility.Collapsed;

		public WeldMonitorDataGridViewModel()
		{
			CreateDeleteRowCommand();
			CreateInsertRowAboveCommand();
			CreateInsertRowBelowCommand();

			if (this.WaveformProperties.Count == 0)
			{
				this.WaveformProperties.Add
				(
					new WaveformProperty
					{
						DbGuid = Guid.NewGuid(),
						CreatedWhen = DateTime.Now,
						DisplayOrder = 1,
						DisplayName = ""
					}
				);
			}
		}

		public ICommand DeleteRowCommand { get; internal set; }

		private bool CanExecuteDeleteRowCommand(object obj)
		{
			return true;
		}

		private void CreateDeleteRowCommand()
		{
			this.DeleteRowCommand = new RelayCommand(DeleteRowCommandExecute, CanExecuteDeleteRowCommand);
		}

		private void DeleteRowCommandExecute(object obj)
		{
			WaveformProperty selectedItem;

			// A context-menu invocation carries the row in Record; otherwise the parameter itself
			// is tried as a row, and anything that is not one ends the command without changes.
			if (obj is GridRecordContextMenuInfo)
			{
				selectedItem = (obj as GridRecordContextMenuInfo).Record as WaveformProperty;
			}
			else
			{
				selectedItem = obj as WaveformProperty;
			}

			if (selectedItem == null)
			{
				return;
			}

			// Removing the last row leaves the collection empty; unlike the constructor, nothing
			// here adds a seed row back.
			WaveformProperties.Remove(selectedItem);

			this.OnPropertyChanged("WaveformProperties");
		}

		public ICommand InsertRowAboveCommand { get; internal set; }

		private bool CanExecuteInsertRowAboveCommand(object obj)
		{
			return true;
		}

		private void CreateInsertRowAboveCommand()
		{
			this.InsertRowAboveCommand = new RelayCommand(InsertRowAboveCommandExecute, CanExecuteInsertRowAboveCommand);
		}

		private void InsertRowAboveCommandExecute(object obj)
		{
			WaveformProperty selectedItem;

			if (obj is GridRecordContextMenuInfo)
			{
				selectedItem = (obj as GridRecordContextMenuInfo).Record as WaveformProperty;
			}
			else
			{
				selectedItem = obj as WaveformProperty;
			}

			if (selectedItem == null)
			{
				return;
			}

			int selectedItemIndex = WaveformProperties.IndexOf(selectedItem);
			// Blank items come from the parameterless constructor, so this code assigns them no
			// Guid, creation time or display order.
			var newWaveformProperty = new WaveformProperty();
			var newCollection = new ObservableCollection<WaveformProperty>();

			// Example: selecting index 1 of [A,B,C] copies A, adds the blank item, then the loop
			// below copies B and C, giving [A,new,B,C]; at index 0 the blank item simply goes
			// first.
			if (selectedItemIndex == 0)
			{
				newCollection.Add(newWaveformProperty);
			}
			else
			{
				for (int i = 0; i < selectedItemIndex; i++)
				{
					newCollection.Add(WaveformProperties[i]);
				}

				newCollection.Add(newWaveformProperty);
			}

			for (int i = selectedItemIndex; i < WaveformProperties.Count(); i++)
			{
				newCollection.Add(WaveformProperties[i]);
			}

			// The setter replaces the bound collection and already raises the notice for this
			// property.
			this.WaveformProperties = newCollection;
			this.OnPropertyChanged("WaveformProperties");
		}

		public ICommand InsertRowBelowCommand { get; internal set; }

		private bool CanExecuteInsertRowBelowCommand(object obj)
		{
			return true;
		}

		private void CreateInsertRowBelowCommand()
		{
			this.InsertRowBelowCommand = new RelayCommand(InsertRowBelowCommandExecute, CanExecuteInsertRowBelowCommand);
		}

		private void InsertRowBelowCommandExecute(object obj)
		{
			WaveformProperty selectedItem;

			if (obj is GridRecordContextMenuInfo)
			{
				selectedItem = (obj as GridRecordContextMenuInfo).Record as WaveformProperty;
			}
			else
			{
				selectedItem = obj as WaveformProperty;
			}

			if (selectedItem == null)
			{
				return;
			}

			int selectedItemIndex = WaveformProperties.IndexOf(selectedItem);

			if (selectedItemIndex < WaveformProperties.Count())
			{
				var newWaveformProperty = new WaveformProperty();
				var newCollection = new ObservableCollection<WaveformProperty>();

				// Copies through the selected row inclusive; for index 0 of [A,B] this gives A,
				// then the blank item, then B.
				for (int i = 0; i <= selectedItemIndex; i++)
				{
					newCollection.Add(WaveformProperties[i]);
				}

				newCollection.Add(newWaveformProperty);

				for (int i = selectedItemIndex + 1; i < WaveformProperties.Count(); i++)
				{
					newCollection.Add(WaveformProperties[i]);
				}

				this.WaveformProperties = newCollection;
				this.OnPropertyChanged("WaveformProperties");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name)
		{
			// Copies the delegate first so a handler removed between the check and the call cannot
			// cause a null invocation.
			PropertyChangedEventHandler handler = this.PropertyChanged;

			if (handler != null)
				handler(this, new PropertyChangedEventArgs(name));
		}
	}
}
