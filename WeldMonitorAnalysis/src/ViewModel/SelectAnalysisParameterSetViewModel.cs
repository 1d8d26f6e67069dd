using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using WeldMonitorCommonClasses.Model;
using WeldMonitorCommonClasses.Model.DataAccess;
using WeldMonitorCommonClasses.ViewModel;

namespace WeldMonitorAnalysis.ViewModel
{
    /// <summary>
    /// Lists the stored analysis parameter sets for selection; the choice is held in
    /// SelectedAnalysisParameters when the window is closed via OK.
    /// </summary>
    class SelectAnalysisParameterSetViewModel
    {


        #region Properties

        private ObservableCollection<AnalysisParameters> analysisParametersList = new ObservableCollection<AnalysisParameters>();
        public ObservableCollection<AnalysisParameters> AnalysisParametersList
        {
            get { return analysisParametersList; }
            set
            {
                analysisParametersList = value;
                OnPropertyChanged("AnalysisParametersList");
            }
        }


        private AnalysisParameters selectedAnalysisParameters;
        public AnalysisParameters SelectedAnalysisParameters
        {
            get { return selectedAnalysisParameters; }
            set
            {
                selectedAnalysisParameters = value;
                OnPropertyChanged("SelectedAnalysisParameters");
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Reads the parameter sets from the database during construction, so the list is filled
        /// before any binding sees it.
        /// </summary>
        public SelectAnalysisParameterSetViewModel()
        {
            LoadAnalysisParameterSets();
            CreateOKButtonClick();
        }

        #endregion



        /// <summary>
        /// Appends to the existing list without clearing it, so a second call adds each set again.
        /// </summary>
        public void LoadAnalysisParameterSets()
        {
            var dp = new DataAccessor();
            var aps = dp.GetAnalysisParameterSetsIdInfo();
            foreach (var ap in aps)
            {
                AnalysisParametersList.Add(ap);
            }
        }

        #region Commands

        public event EventHandler CloseWindow;

        /// <summary>
        /// Gets the OKButtonClick command.
        /// </summary>
        public ICommand OKButtonClick { get; internal set; }

        /// <summary>
        /// Method to check whether the OKButtonClick command can be executed.
        /// </summary>
        /// <param name="obj">The parameter to be passed.</param>
        /// <returns>Returns true if the command can be executed else returns false.</returns>
        private bool CanExecuteOKButtonClick(object obj)
        {
            return true;
        }

        private void CreateOKButtonClick()
        {
            OKButtonClick = new RelayCommand(OKButtonClickExecute, CanExecuteOKButtonClick);
        }

        /// <summary>
        /// Method to invoke when the OKButtonClick command is executed.
        /// </summary>
        /// <param name="obj">The parameter to be passed.</param>
        private void OKButtonClickExecute(object obj)
        {
            OKButton_Click();
        }

        #endregion

        public ReferenceLimits RefLimits { get; set; }


        /// <summary>
        /// Invoke is called without a null check, so a CloseWindow handler must be attached before
        /// the OK command runs.
        /// </summary>
        private void OKButton_Click()
        {
            CloseWindow.Invoke(this, EventArgs.Empty);
        }


        #region Property Changed Notification

        /// <summary>
        /// Property Changed Event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Method to notify the UI when the property changed
        /// </summary>
        /// <param name="name"></param>
        protected void OnPropertyChanged(string name)
        {
            // The handler is copied to a local first so an unsubscribe between the check and the
            // call cannot leave it null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}
