using System;
using System.Windows;
using System.Windows.Input;
using WeldMonitorCommonClasses.ViewModel;

namespace WeldMonitorAnalysis.ViewModel
{
	/// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
	/// <seealso cref="System.IDisposable" />
	public class AnalysisViewViewModel : System.ComponentModel.INotifyPropertyChanged, IDisposable
	{
		/// <summary>
		/// The owner supplies file, limit and property-viewer behaviour through the delegate
		/// properties below. This view model only toggles panel visibility and forwards menu
		/// commands to those delegates.
		/// </summary>
		public delegate void delegateFilterEachChanged(bool isVisible);
		public delegate void delegateOpenAndLoadAnalysis();
		public delegate bool delegateSaveAnalysis();
		public delegate void delegateShowPropertyViewer(object obj);
		public delegate bool delegateSaveReferenceLimits();
		public delegate bool delegateOpenReferenceLimits();
		public delegate bool delegateCloseAnalysis();

		/// <summary>
		/// Only ShowPropertyViewer is null-checked before it is invoked. The owner must assign
		/// every other delegate whose command or toggle can run.
		/// </summary>
		public delegateFilterEachChanged FilterEachChanged { get; set; }
		public delegateOpenAndLoadAnalysis OpenAndLoadAnalysis { get; set; }
		public delegateSaveAnalysis SaveAnalysis { get; set; }
		public delegateSaveAnalysis SaveAnalysisAs { get; set; }
		public delegateShowPropertyViewer ShowPropertyViewer { get; set; }
		public delegateSaveReferenceLimits SaveReferenceLimits { get; set; }
		public delegateOpenReferenceLimits OpenReferenceLimits { get; set; }
		public delegateCloseAnalysis CloseAnalysis { get; set; }
		/// <summary>
		/// These flags raise no change notification of their own. The toggle methods raise it by
		/// name after they clear a flag.
		/// </summary>
		public bool FilterEachIsChecked { get; set; }
		public bool FilterAllIsChecked { get; set; }
		public Window Window { get; set; } // backward reference to window where this VM is bound

		private FloatingFilterSliderViewModel ffsvm = new FloatingFilterSliderViewModel();
		public FloatingFilterSliderViewModel FloatingFilterSliderVM
		{
			get { return ffsvm; }
			set
			{
				ffsvm = value;
				OnPropertyChanged("FloatingFilterSliderVM");
			}
		}

		/// <summary>
		/// Each bool field below records whether its panel is shown, and the next toggle reads it.
		/// The paired Visibility property is display state only. Setting a Visibility property from
		/// outside leaves its field unchanged, so the two drift apart. Change panels only through
		/// the toggle methods.
		/// </summary>
		private bool dataSelectorVisible;
		#region DataSelectorVisibility property; logic for toggling visibility

		/// <summary>
		/// Gets or sets the data selector visibility.
		/// </summary>
		/// <value>
		/// The data selector visibility.
		/// </value>
		public System.Windows.Visibility DataSelectorVisibility { get; set; } = Visibility.Hidden;
		#endregion

		private bool filterAllVisible;
		#region FilterAllVisibility property
		/// <summary>
		/// Gets or sets the filter all visibility.
		/// </summary>
		/// <value>
		/// The filter all visibility.
		/// </value>
		public System.Windows.Visibility FilterAllVisibility { get; set; } = Visibility.Hidden;
		#endregion

		private bool filterEachVisible;
		#region FilterEachVisibility property
		/// <summary>
		/// Gets or sets the filter each visibility.
		/// </summary>
		/// <value>
		/// The filter each visibility.
		/// </value>
		public System.Windows.Visibility FilterEachVisibility { get; set; } = Visibility.Hidden;
		#endregion

		private bool processLimitsDialogVisible;
		#region ProcessLimitsDialogVisibility property
		/// <summary>
		/// Gets or sets the processLimits dialog visibility.
		/// </summary>
		/// <value>
		/// The processLimits dialog visibility.
		/// </value>
		public System.Windows.Visibility ProcessLimitsDialogVisibility { get; set; } = Visibility.Hidden;
		#endregion

		/// <summary>
		/// Set only inside the disposing branch, so a second Dispose(true) does nothing.
		/// </summary>
		private bool disposed = false;

		/// <summary>
		/// Initializes a new instance of the <see cref="AnalysisViewViewModel"/> class.
		/// </summary>
		public AnalysisViewViewModel()
		{
			// Every command is built here, before any view binds. The command properties raise no
			// change notification, so a command assigned later would not reach a bound control.
			CreateMenuFileOpen();
			CreateMenuFileSave();
			CreateMenuFileSaveAs();
			CreateMenuCloseAnalysis();
			CreateShowPropertiesViewerCommand();
			CreateMenuOpenReferenceLimits();
			CreateMenuSaveReferenceLimits();
			CreateDataSelectorButtonClick();
			CreateFilterAllButtonClick();
			CreateFilterEachButtonClick();
			CreateProcessLimitsButtonClick();
		}

		#region IDisposable implementation
		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources.
		/// </summary>
		/// <param name="disposing"></param>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
					FilterEachChanged = null;
					OpenAndLoadAnalysis = null;
					SaveAnalysis = null;

					// After disposal FloatingFilterSliderVM is null, and the filter-all toggle
					// writes through it. No toggle may run on a disposed instance.
					ffsvm?.Dispose();
					ffsvm = null;

					// Clearing the event stops this object from holding references to its
					// subscribers.
					PropertyChanged = null;
					disposed = true;
				}
			}
		}
		#endregion

		/// <summary>
		/// Closes this instance.
		/// </summary>
		public void Close()
		{
			MenuFileOpen = null;
			MenuFileSave = null;
			MenuCloseAnalysis = null;

			DataSelectorButtonClick = null;
			FilterAllButtonClick = null;
			FilterEachButtonClick = null;
		}

		#region DataSelectorButtonClick, FilterAllButtonClick, FilterEachButtonClick properties
		/// <summary>
		/// Gets the data selector button click.
		/// </summary>
		/// <value>
		/// The data selector button click.
		/// </value>
		public System.Windows.Input.ICommand DataSelectorButtonClick { get; internal set; }

		/// <summary>
		/// Determines whether this instance [can execute data selector button click] the specified object.
		/// </summary>
		/// <param name="obj">The object.</param>
		/// <returns>
		///   <c>true</c> if this instance [can execute data selector button click] the specified object; otherwise, <c>false</c>.
		/// </returns>
		private bool CanExecuteDataSelectorButtonClick(object obj)
		{
			return true;
		}

		/// <summary>
		/// Creates the data selector button click.
		/// </summary>
		private void CreateDataSelectorButtonClick()
		{
			DataSelectorButtonClick = new RelayCommand(DataSelectorButtonClickExecute, CanExecuteDataSelectorButtonClick);
		}

		/// <summary>
		/// Executes the data selector button click execute.
		/// </summary>
		/// <param name="obj">The object.</param>
		private void DataSelectorButtonClickExecute(object obj)
		{
			DataSelectorButton_Click();
		}

		/// <summary>
		/// Handles the click of the data selector button.
		/// </summary>
		private void DataSelectorButton_Click()
		{
			// toggle visibility
			if (dataSelectorVisible)
			{
				dataSelectorVisible = false;
				// Hidden, unlike Collapsed, keeps the panel's layout space, so surrounding layout
				// does not shift on each toggle.
				DataSelectorVisibility = Visibility.Hidden;
				// The Visibility properties are plain auto-properties, so each change is announced
				// here by name. Renaming a property means updating this string.
				OnPropertyChanged("DataSelectorVisibility");
			}
			else
			{
				dataSelectorVisible = true;
				DataSelectorVisibility = Visibility.Visible;
				OnPropertyChanged("DataSelectorVisibility");
			}
		}


		/// <summary>
		/// Gets the filter all button click.
		/// </summary>
		/// <value>
		/// The filter all button click.
		/// </value>
		public System.Windows.Input.ICommand FilterAllButtonClick { get; internal set; }

		/// <summary>
		/// Determines whether this instance [can execute filter all button click] the specified object.
		/// </summary>
		/// <param name="obj">The object.</param>
		/// <returns>
		///   <c>true</c> if this instance [can execute filter all button click] the specified object; otherwise, <c>false</c>.
		/// </returns>
		private bool CanExecuteFilterAllButtonClick(object obj)
		{
			return true;
		}

		/// <summary>
		/// Creates the filter all button click.
		/// </summary>
		private void CreateFilterAllButtonClick()
		{
			FilterAllButtonClick = new RelayCommand(FilterAllButtonClickExecute, CanExecuteFilterAllButtonClick);
		}

		/// <summary>
		/// Executes the filter all button click execute.
		/// </summary>
		/// <param name="obj">The object.</param>
		private void FilterAllButtonClickExecute(object obj)
		{
			FilterAllButton_Click();
		}

		/// <summary>
		/// Handles the click of the filter all button.
		/// </summary>
		private void FilterAllButton_Click()
		{
			// toggle visibility
			if (filterAllVisible)
			{
				filterAllVisible = false;
				FilterAllVisibility = Visibility.Hidden;
				// The floating slider keeps its own copy of the filter-all visibility. Both copies
				// must be set on every toggle or they disagree.
				FloatingFilterSliderVM.FilterAllVisibility = Visibility.Hidden;
				OnPropertyChanged("FilterAllVisibility");
			}
			else
			{
				filterAllVisible = true;
				FilterAllVisibility = Visibility.Visible;
				FloatingFilterSliderVM.FilterAllVisibility = Visibility.Visible;
				OnPropertyChanged("FilterAllVisibility");

				// other toggle has to be off otherwise we'll end up with 2 dialogs visible
				if (filterEachVisible)
				{
					FilterEachIsChecked = false;
					OnPropertyChanged("FilterEachIsChecked");
					FilterEachButton_Click();
				}
			}	
		}


		/// <summary>
		/// Gets the filter each button click.
		/// </summary>
		/// <value>
		/// The filter each button click.
		/// </value>
		public System.Windows.Input.ICommand FilterEachButtonClick { get; internal set; }

		/// <summary>
		/// Determines whether this instance [can execute filter each button click] the specified object.
		/// </summary>
		/// <param name="obj">The object.</param>
		/// <returns>
		///   <c>true</c> if this instance [can execute filter each button click] the specified object; otherwise, <c>false</c>.
		/// </returns>
		private bool CanExecuteFilterEachButtonClick(object obj)
		{
			return true;
		}

		/// <summary>
		/// Creates the filter each button click.
		/// </summary>
		private void CreateFilterEachButtonClick()
		{
			FilterEachButtonClick = new RelayCommand(FilterEachButtonClickExecute, CanExecuteFilterEachButtonClick);
		}

		/// <summary>
		/// Executes the filter each button click execute.
		/// </summary>
		/// <param name="obj">The object.</param>
		private void FilterEachButtonClickExecute(object obj)
		{
			FilterEachButton_Click();
		}

		/// <summary>
		/// Handles the click of the filter each button.
		/// </summary>
		private void FilterEachButton_Click()
		{
			// toggle visibility
			if (filterEachVisible)
			{
				filterEachVisible = false;
				FilterEachVisibility = Visibility.Hidden;
				OnPropertyChanged("FilterEachVisibility");

			}
			else
			{
				filterEachVisible = true;
				FilterEachVisibility = Visibility.Visible;
				OnPropertyChanged("FilterEachVisibility");

				// other toggle has to be off otherwise we'll end up with 2 dialogs visible
				if (filterAllVisible)
				{
					FilterAllIsChecked = false;
					OnPropertyChanged("FilterAllIsChecked");
					FilterAllButton_Click();
				}
			}

			// Raised after every filter-each toggle with the final state. This includes the hide
			// caused by turning filter-all on.
			FilterEachChanged(filterEachVisible);
		}

		#endregion

		#region MenuFileOpen property
		/// <summary>
		/// Gets the menu file open.
		/// </summary>
		/// <value>
		/// The menu file open.
		/// </value>
		public System.Windows.Input.ICommand MenuFileOpen { get; internal set; }

		/// <summary>
		/// Determines whether this instance [can execute menu file open] the specified object.
		/// </summary>
		/// <param name="obj">The object.</param>
		/// <returns>
		///   <c>true</c> if this instance [can execute open button click] the specified object; otherwise, <c>false</c>.
		/// </returns>
		private bool CanExecuteMenuFileOpen(object obj)
		{
			return true;
		}

		/// <summary>
		/// Creates the menu file open.
		/// </summary>
		private void CreateMenuFileOpen()
		{
			MenuFileOpen = new RelayCommand(MenuFileOpenExecute, CanExecuteMenuFileOpen);
		}

		/// <summary>
		/// executes the  open button click execute.
		/// </summary>
		/// <param name="obj">The object.</param>
		private void MenuFileOpenExecute(object obj)
		{
			OpenAndLoadAnalysis();
		}
		#endregion

		#region MenuFileSave property
		/// <summary>
		/// Gets the menu file save.
		/// </summary>
		/// <value>
		/// The menu file save.
		/// </value>
		public System.Windows.Input.ICommand MenuFileSave { get; internal set; }

		/// <summary>
		/// Determines whether this instance [can execute menu file save] the specified object.
		/// </summary>
		/// <param name="obj">The object.</param>
		/// <returns>
		///   <c>true</c> if this instance [can execute menu file save] the specified object; otherwise, <c>false</c>.
		/// </returns>
		private bool CanExecuteMenuFileSave(object obj)
		{
			return true;
		}

		/// <summary>
		/// Creates the menu file save.
		/// </summary>
		private void CreateMenuFileSave()
		{
			MenuFileSave = new RelayCommand(MenuFileSaveExecute, CanExecuteMenuFileSave);
		}

		/// <summary>
		/// Executes the menu file save click.
		/// </summary>
		/// <param name="obj">The object.</param>
		private void MenuFileSaveExecute(object obj)
		{

			SaveAnalysis();
		}
		#endregion

		#region MenuFileSaveAs property
		/// <summary>
		/// Gets the menu file save as.
		/// </summary>
		/// <value>
		/// The menu file save as.
		/// </value>
		public System.Windows.Input.ICommand MenuFileSaveAs { get; internal set; }

		/// <summary>
		/// Determines whether this instance [can execute menu file save as] the specified object.
		/// </summary>
		/// <param name="obj">The object.</param>
		/// <returns>
		///   <c>true</c> if this instance [can execute menu file save as] the specified object; otherwise, <c>false</c>.
		/// </returns>
		private bool CanExecuteMenuFileSaveAs(object obj)
		{
			return true;
		}

		/// <summary>
		/// Creates the menu file save as.
		/// </summary>
		private void CreateMenuFileSaveAs()
		{
			MenuFileSaveAs = new RelayCommand(MenuFileSaveAsExecute, CanExecuteMenuFileSaveAs);
		}

		/// <summary>
		/// Executes the menu file save as click.
		/// </summary>
		/// <param name="obj">The object.</param>
		private void MenuFileSaveAsExecute(object obj)
		{

			SaveAnalysisAs();
		}
		#endregion

		#region MenuCloseAnalysis property
		/// <summary>
		/// Gets the menu close analysis.
		/// </summary>
		/// <value>
		/// The menu close analysis.
		/// </value>
		public System.Windows.Input.ICommand MenuCloseAnalysis { get; internal set; }

		/// <summary>
		/// Determines whether this instance [can execute menu close analysis] the specified object.
		/// </summary>
		/// <param name="obj">The object.</param>
		/// <returns>
		///   <c>true</c> if this instance [can execute menu close analysis] the specified object; otherwise, <c>false</c>.
		/// </returns>
		private bool CanExecuteMenuCloseAnalysis(object obj)
		{
			return true;
		}

		/// <summary>
		/// Creates the menu close analysis.
		/// </summary>
		private void CreateMenuCloseAnalysis()
		{
			MenuCloseAnalysis = new RelayCommand(MenuCloseAnalysisExecute, CanExecuteMenuCloseAnalysis);
		}

		/// <summary>
		/// Executes the menu close analysis click.
		/// </summary>
		/// <param name="obj">The object.</param>
		private void MenuCloseAnalysisExecute(object obj)
		{
			CloseAnalysis();
		}
		#endregion

		#region ShowPropertiesViewerCommand property
		/// <summary>
		/// Gets the show properties viewer command.
		/// </summary>
		/// <value>
		/// The show properties viewer command.
		/// </value>
		public System.Windows.Input.ICommand ShowPropertiesViewerCommand { get; internal set; }

		/// <summary>
		/// Determines whether this instance [can execute show properties viewer command] the specified object.
		/// </summary>
		/// <param name="obj">The object.</param>
		/// <returns>
		///   <c>true</c> if this instance [can execute show properties viewer command] the specified object; otherwise, <c>false</c>.
		/// </returns>
		private bool CanExecuteShowPropertiesViewerCommand(object obj)
		{
			return true;
		}
		/// <summary>
		/// Creates the show properties viewer command.
		/// </summary>
		private void CreateShowPropertiesViewerCommand()
		{
			ShowPropertiesViewerCommand = new RelayCommand(ShowPropertiesViewerCommandExecute, CanExecuteShowPropertiesViewerCommand);
		}

		/// <summary>
		/// Executes the show properties viewer command execute.
		/// </summary>
		/// <param name="obj">The object.</param>
		private void ShowPropertiesViewerCommandExecute(object obj)
		{
			// An unassigned ShowPropertyViewer makes this command a no-op. The command parameter
			// is passed through unchanged.
			ShowPropertyViewer?.Invoke(obj);
		}
		#endregion

		#region MenuOpenReferenceLimits property
		/// <summary>
		/// Gets the menu open reference limits.
		/// </summary>
		/// <value>
		/// The menu open reference limits.
		/// </value>
		public System.Windows.Input.ICommand MenuOpenReferenceLimits { get; internal set; }

		/// <summary>
		/// Determines whether this instance [can execute menu open reference limits] the specified object.
		/// </summary>
		/// <param name="obj">The object.</param>
		/// <returns>
		///   <c>true</c> if this instance [can execute menu open reference limits] the specified object; otherwise, <c>false</c>.
		/// </returns>
		private bool CanExecuteMenuOpenReferenceLimits(object obj)
		{
			return true;
		}

		/// <summary>
		/// Creates the menu open reference limits.
		/// </summary>
		private void CreateMenuOpenReferenceLimits()
		{
			MenuOpenReferenceLimits = new RelayCommand(MenuOpenReferenceLimitsExecute, CanExecuteMenuOpenReferenceLimits);
		}

		/// <summary>
		/// Executes the menu open reference limits click.
		/// </summary>
		/// <param name="obj">The object.</param>
		private void MenuOpenReferenceLimitsExecute(object obj)
		{
			OpenReferenceLimits();
		}
		#endregion

		#region MenuSaveReferenceLimits property
		/// <summary>
		/// Gets the menu save reference limits.
		/// </summary>
		/// <value>
		/// The menu save reference limits.
		/// </value>
		public System.Windows.Input.ICommand MenuSaveReferenceLimits { get; internal set; }

		/// <summary>
		/// Determines whether this instance [can execute menu save reference limits] the specified object.
		/// </summary>
		/// <param name="obj">The object.</param>
		/// <returns>
		///   <c>true</c> if this instance [can execute menu save reference limits] the specified object; otherwise, <c>false</c>.
		/// </returns>
		private bool CanExecuteMenuSaveReferenceLimits(object obj)
		{
			return true;
		}

		/// <summary>
		/// Creates the menu save reference limits.
		/// </summary>
		private void CreateMenuSaveReferenceLimits()
		{
			MenuSaveReferenceLimits = new RelayCommand(MenuSaveReferenceLimitsExecute, CanExecuteMenuSaveReferenceLimits);
		}

		/// <summary>
		/// Executes the menu save reference limits click.
		/// </summary>
		/// <param name="obj">The object.</param>
		private void MenuSaveReferenceLimitsExecute(object obj)
		{
			SaveReferenceLimits();
		}
		#endregion

		#region ProcessLimitsButtonClick property
		/// <summary>
		/// Gets the processLimits button click.
		/// </summary>
		/// <value>
		/// The processLimits button click.
		/// </value>
		public System.Windows.Input.ICommand ProcessLimitsButtonClick { get; internal set; }

		/// <summary>
		/// Determines whether this instance [can execute processLimits button click] the specified object.
		/// </summary>
		/// <param name="obj">The object.</param>
		/// <returns>
		///   <c>true</c> if this instance [can execute processLimits button click] the specified object; otherwise, <c>false</c>.
		/// </returns>
		private bool CanExecuteProcessLimitsButtonClick(object obj)
		{
			return true;
		}

		/// <summary>
		/// Creates the processLimits button click.
		/// </summary>
		private void CreateProcessLimitsButtonClick()
		{
			ProcessLimitsButtonClick = new RelayCommand(ProcessLimitsButtonClickExecute, CanExecuteProcessLimitsButtonClick);
		}

		/// <summary>
		/// Executes the processLimits button click execute.
		/// </summary>
		/// <param name="obj">The object.</param>
		private void ProcessLimitsButtonClickExecute(object obj)
		{
			ProcessLimitsButton_Click();
		}

		/// <summary>
		/// Handles the click of the processLimits button.
		/// </summary>
		private void ProcessLimitsButton_Click()
		{
			// toggle visibility
			if (processLimitsDialogVisible)
			{
				processLimitsDialogVisible = false;
				ProcessLimitsDialogVisibility =  Visibility.Hidden;
				OnPropertyChanged("ProcessLimitsDialogVisibility");
			}
			else
			{
				processLimitsDialogVisible = true;
				ProcessLimitsDialogVisibility =  Visibility.Visible;
				OnPropertyChanged("ProcessLimitsDialogVisibility");
			}
		}
		#endregion

		#region ReferenceLimitsMenuItemEnabled property
		bool referenceLimitsMenuItemEnabled = false;
		/// <summary>
		/// Gets or sets a value indicating whether the reference limits menu item is enabled.
		/// </summary>
		/// <value>
		///   <c>true</c> if [reference limits menu item enabled]; otherwise, <c>false</c>.
		/// </value>
		public bool ReferenceLimitsMenuItemEnabled
		{
			get
			{
				return referenceLimitsMenuItemEnabled;
			}
			set
			{
				referenceLimitsMenuItemEnabled = value;
				// Disabling the menu item closes the limits dialog and unchecks the toggle.
				// Enabling it never reopens the dialog.
				if( !referenceLimitsMenuItemEnabled && processLimitsDialogVisible)
				{
					// close reference limits dialog if it's open and menu item is disabled
					processLimitsDialogVisible = false;
					ProcessLimitsDialogVisibility =  Visibility.Hidden;
					OnPropertyChanged("ProcessLimitsDialogVisibility");
					// Set through the property so the bound toggle is notified.
					ReferenceLimitsMenuItemToggled = false;

				}
				OnPropertyChanged("ReferenceLimitsMenuItemEnabled");
			}
		}
		#endregion

		#region ReferenceLimitsMenuItemToggled property
		bool referenceLimitsMenuItemToggled = false;
		/// <summary>
		/// Gets or sets a value indicating whether this instance [reference limits menu item toggled].
		/// </summary>
		/// <value>
		///   <c>true</c> if [reference limits menu item toggled]; otherwise, <c>false</c>.
		/// </value>
		public bool ReferenceLimitsMenuItemToggled
		{
			get
			{
				return referenceLimitsMenuItemToggled;
			}
			set
			{
				referenceLimitsMenuItemToggled = value;
				OnPropertyChanged("ReferenceLimitsMenuItemToggled");
			}
		}
		#endregion

		#region notify event and function
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name)
		{
			// Copying the handler first means a subscriber removed between the check and the call
			// cannot cause a null invocation.
			System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
			}
		}
		#endregion

	}
}
