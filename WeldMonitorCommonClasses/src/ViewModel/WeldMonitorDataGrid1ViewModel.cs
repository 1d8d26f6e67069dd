/*
 * Backs an editable grid of waveform segments: the collection holds the rows, and three relay
 * commands let the grid delete a row or insert a blank one above or below a chosen row. Each
 * command resolves its target from either a grid context-menu argument or a bare segment, and
 * ignores anything else. Inserts build a fresh collection in the new order and assign it through
 * the property so bindings pick up the replacement. The constructor and the delete command both
 * keep at least one zeroed segment in the collection.
 */
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Syncfusion.UI.Xaml.Grid;

using WeldMonitorCommonClasses.Model;

namespace WeldMonitorCommonClasses.ViewModel
{
	public class WeldMonitorDataGrid1ViewModel : INotifyPropertyChanged
	{
		public ObservableCollection<WaveformSegment> WaveformSegments
		{
			get { return this.waveformSegments; }
			set
			{
				this.waveformSegments = value;
				this.OnPropertyChanged("WaveformSegments");
			}
		}
		/// <summary>
		/// Starts empty, so the constructor's count check always adds the seed row.
		/// </summary>
		ObservableCollection<WaveformSegment> waveformSegments = new ObservableCollection<WaveformSegment>();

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
		/// Collapsed until code outside this class sets it; nothing in this class reads it.
		/// </summary>
		Visibility deleteMenuItemVisible = Visibility.Collapsed;

		public WeldMonitorDataGrid1ViewModel()
		{
			CreateDeleteRowCommand();
			CreateInsertRowAboveCommand();
			CreateInsertRowBelowCommand();

			if (this.WaveformSegments.Count == 0)
			{
				this.WaveformSegments.Add
				(
					new WaveformSegment
					{
						StartTime = 0,
						EndTime = 0,
						StartValue = 0,
						EndValue = 0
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
			WaveformSegment selectedItem;

			// A context-menu invocation passes info whose Record is the clicked row; any other
			// parameter is taken as the row itself, and a parameter of another type yields null,
			// so the command does nothing.
			if (obj is GridRecordContextMenuInfo)
			{
				selectedItem = (obj as GridRecordContextMenuInfo).Record as WaveformSegment;
			}
			else
			{
				selectedItem = obj as WaveformSegment;
			}

			if (selectedItem == null)
			{
				return;
			}

			WaveformSegments.Remove(selectedItem);

			// Re-adds a zeroed segment after the last row is removed, matching the constructor's
			// seed so the collection never stays empty through this path.
			if (this.WaveformSegments.Count == 0)
			{
				this.WaveformSegments.Add
				(
					new WaveformSegment
					{
						StartTime = 0,
						EndTime = 0,
						StartValue = 0,
						EndValue = 0
					}
				);
			}

			this.OnPropertyChanged("WaveformSegments");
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
			WaveformSegment selectedItem;

			if (obj is GridRecordContextMenuInfo)
			{
				selectedItem = (obj as GridRecordContextMenuInfo).Record as WaveformSegment;
			}
			else
			{
				selectedItem = obj as WaveformSegment;
			}

			if (selectedItem == null)
			{
				return;
			}

			int selectedItemIndex = WaveformSegments.IndexOf(selectedItem);
			var newWaveformSegment = new WaveformSegment();
			var newCollection = new ObservableCollection<WaveformSegment>();

			// Example: selecting index 2 of [A,B,C,D] copies A and B, adds the blank row, then the
			// loop below copies C and D, giving [A,B,new,C,D]; at index 0 the blank row goes first
			// and the loop copies every existing row after it.
			if (selectedItemIndex == 0)
			{
				newCollection.Add(newWaveformSegment);
			}
			else
			{
				for (int i = 0; i < selectedItemIndex; i++)
				{
					newCollection.Add(WaveformSegments[i]);
				}

				newCollection.Add(newWaveformSegment);
			}

			for (int i = selectedItemIndex; i < WaveformSegments.Count(); i++)
			{
				newCollection.Add(WaveformSegments[i]);
			}

			// Assigning through the property swaps the bound collection and raises the change
			// notice from the setter.
			this.WaveformSegments = newCollection;
			this.OnPropertyChanged("WaveformSegments");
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
			WaveformSegment selectedItem;

			if (obj is GridRecordContextMenuInfo)
			{
				selectedItem = (obj as GridRecordContextMenuInfo).Record as WaveformSegment;
			}
			else
			{
				selectedItem = obj as WaveformSegment;
			}

			if (selectedItem == null)
			{
				return;
			}

			int selectedItemIndex = WaveformSegments.IndexOf(selectedItem);

			if (selectedItemIndex < WaveformSegments.Count())
			{
				var newWaveformSegment = new WaveformSegment();
				var newCollection = new ObservableCollection<WaveformSegment>();

				// Copies up to and including the selected row; for index 1 of [A,B,C] this gives A
				// and B, then the blank row, then C from the next loop.
				for (int i = 0; i <= selectedItemIndex; i++)
				{
					newCollection.Add(WaveformSegments[i]);
				}

				newCollection.Add(newWaveformSegment);

				for (int i = selectedItemIndex + 1; i < WaveformSegments.Count(); i++)
				{
					newCollection.Add(WaveformSegments[i]);
				}

				this.WaveformSegments = newCollection;
				this.OnPropertyChanged("WaveformSegments");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Copies the delegate to a local so a handler removed between the null check and the call
		/// cannot turn the call into a null invocation.
		/// </summary>
		protected void OnPropertyChanged(string name)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;

			if (handler != null)
				handler(this, new PropertyChangedEventArgs(name));
		}
	}
}
