using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using WeldMonitorCommonClasses.Model;
using WeldMonitorCommonClasses.Model.DataAccess;
using WeldMonitorCommonClasses.ViewModel;

namespace WeldMonitorAnalysis.ViewModel
{
	/// <summary>
	/// Backs the save dialog. It lists stored parameter sets, fills Id and Description from the
	/// chosen set, and records OK or Cancel in flags before raising CloseWindow.
	/// </summary>
	public class SaveAnalysisViewModel : System.ComponentModel.INotifyPropertyChanged
	{
		public event EventHandler CloseWindow;

		private AnalysisParameters selectedAnalysisParameters;
		public AnalysisParameters SelectedAnalysisParameters
		{
			get
			{
				return selectedAnalysisParameters;
			}
			set
			{
				selectedAnalysisParameters = value; // save it for access later

				// Picking a set overwrites whatever was typed into Id and Description.
				CopyToInputFields(selectedAnalysisParameters);

				OnPropertyChanged("SelectedAnalysisParameters");
			}
		}

		public bool OKClicked
		{ get; set; }

		public bool Canceled
		{ get; set; }

		string id = "";

		/// <summary>
		/// Gets or sets the id.
		/// </summary>
		/// <value>
		/// The id.
		/// </value>
		public string Id
		{
			get { return id; }
			set
			{
				id = value;
				OnPropertyChanged("Id");
			}
		}

		string description = "";

		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		/// <value>
		/// The description.
		/// </value>
		public string Description
		{
			get { return description; }
			set
			{
				description = value;
				OnPropertyChanged("Description");
			}
		}

        private bool okSelected = false;
        public bool OkSelected
        {
            get { return okSelected; }
            set
            {
                okSelected = value;
                OnPropertyChanged("OkSelected");
            }
        }

        /// <summary>
        /// Copies to input fields.
        /// </summary>
        /// <param name="ap">The ap.</param>
        private void CopyToInputFields(AnalysisParameters ap)
		{
			Id = ap.Id;
			Description = ap.Description;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SaveAnalysisViewModel"/> class.
		/// </summary>
		public SaveAnalysisViewModel()
		{
			// The list is loaded once, when the dialog's view model is created, and is not
			// refreshed afterwards.
			LoadAllAnalysisParameters();

			CreateOKButtonClickCommand();
			CreateCancelButtonClickCommand();

		}

		#region OKButtonClickCommand property
		/// <summary>
		/// Gets the oK button click command.
		/// </summary>
		/// <value>
		/// The oK button click command.
		/// </value>
		public System.Windows.Input.ICommand OKButtonClickCommand { get; internal set; }

		/// <summary>
		/// Determines whether this instance [can execute oK button click command] the specified object.
		/// </summary>
		/// <param name="obj">The object.</param>
		/// <returns>
		///   <c>true</c> if this instance [can execute oK button click command] the specified object; otherwise, <c>false</c>.
		/// </returns>
		private bool CanExecuteOKButtonClickCommand(object obj)
		{
			return true;
		}

		/// <summary>
		/// Creates the oK button click command.
		/// </summary>
		private void CreateOKButtonClickCommand()
		{
			OKButtonClickCommand = new RelayCommand(OKButtonClickCommandExecute, CanExecuteOKButtonClickCommand);
		}

		/// <summary>
		/// Executes the oK button click command execute.
		/// </summary>
		/// <param name="obj">The object.</param>
		private void OKButtonClickCommandExecute(object obj)
		{
			OKButtonClick();
		}

		/// <summary>
		/// Handles the click of the OK button.
		/// </summary>
		private void OKButtonClick()
		{
			// Both flags are set before CloseWindow so its handler can read the outcome.
			// CloseWindow must have a subscriber before OK or Cancel runs.
			OKClicked = true;
			Canceled = false;
			CloseWindow(this, EventArgs.Empty);
		}
		#endregion

		#region CancelButtonClickCommand property
		/// <summary>
		/// Gets the cancel button click command.
		/// </summary>
		/// <value>
		/// The cancel button click command.
		/// </value>
		public System.Windows.Input.ICommand CancelButtonClickCommand { get; internal set; }

		/// <summary>
		/// Determines whether this instance [can execute cancel button click command] the specified object.
		/// </summary>
		/// <param name="obj">The object.</param>
		/// <returns>
		///   <c>true</c> if this instance [can execute cancel button click command] the specified object; otherwise, <c>false</c>.
		/// </returns>
		private bool CanExecuteCancelButtonClickCommand(object obj)
		{
			return true;
		}

		/// <summary>
		/// Creates the cancel button click command.
		/// </summary>
		private void CreateCancelButtonClickCommand()
		{
			CancelButtonClickCommand = new RelayCommand(CancelButtonClickCommandExecute, CanExecuteCancelButtonClickCommand);
		}

		/// <summary>
		/// Executes the cancel button click command execute.
		/// </summary>
		/// <param name="obj">The object.</param>
		private void CancelButtonClickCommandExecute(object obj)
		{
            CancelButtonClick();
		}

		/// <summary>
		/// Handles the click of the Cancel button.
		/// </summary>
		private void CancelButtonClick()
		{
            OKClicked = false;
            Canceled = true;
            CloseWindow(this, EventArgs.Empty);
		}
		#endregion

		#region AnalysisParameters property
		/// <summary>
		/// Gets or sets the list of AnalysisParameters records
		/// </summary>
		/// <value>
		/// The analysis parameters.
		/// </value>
		public ObservableCollection<AnalysisParameters> AnalysisParameters { get; set; }

		/// <summary>
		/// Loads all AnalysisParameters records
		/// </summary>
		private void LoadAllAnalysisParameters()
		{
			List<AnalysisParameters> listOfAnalysisParameters = (new DataAccessor()).GetAnalysisParameterSetsIdInfo();

			AnalysisParameters = new ObservableCollection<WeldMonitorCommonClasses.Model.AnalysisParameters>();
			// The default string ordering is culture-aware, not numeric, so "10" sorts before "9".
			foreach(var item in listOfAnalysisParameters.OrderBy(x => x.Id))
			{
				AnalysisParameters.Add(item);
			}
		}
		#endregion

		#region INotifyPropertyChanged stuff

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name)
		{
			System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
			}
		}
		#endregion
	}
}
