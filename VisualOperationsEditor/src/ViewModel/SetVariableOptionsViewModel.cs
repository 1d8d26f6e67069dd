/*
 * Backs the set-variable options dialog. VariableSource decides which input is visible: the
 * operation-parameter ID when the source is "Use operation parameter", and the runtime prompt
 * otherwise. Two check boxes, enter once at start and set at an interval, are kept by their
 * setters from both being checked at once. Save clears Canceled and raises CloseWindow. Cancel
 * raises CloseWindow with Canceled still true, so the opener can tell whether to keep the edits.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using WeldMonitorCommonClasses.ViewModel;
using Visibility = System.Windows.Visibility;

namespace VisualOperationsEditor.ViewModel
{
    internal class SetVariableOptionsViewModel : INotifyPropertyChanged
    {
        public event EventHandler CloseWindow;

        private string variableName = "";
        public string VariableName
        {
            get
            {
                return variableName;
            }
            set
            {
                variableName = value;
                OnPropertyChanged("VariableName");
            }
        }

        /// <summary>
        /// The constructor fills this, and its first entry must stay identical to the string that
        /// VariableSource compares against, or the parameter ID field would never appear.
        /// </summary>
        public ObservableCollection<string> SourceOptions { get; set; }

        private string variableSource = "";
        public string VariableSource
        {
            get
            {
                return variableSource;
            }
            set
            {
                // Only an exact match on "Use operation parameter" shows the parameter ID. "Enter
                // at runtime", an empty string or any other text shows the prompt instead. Both
                // visibilities start Collapsed, so neither input shows until VariableSource has
                // been assigned.
                variableSource = value;
                if (variableSource == "Use operation parameter")
                {
                    OperationParameterIdVisibility = Visibility.Visible;
                    VariablePromptVisibility = Visibility.Collapsed;
                }
                else
                {
                    OperationParameterIdVisibility = Visibility.Collapsed;
                    VariablePromptVisibility = Visibility.Visible;
                }
                OnPropertyChanged("VariableSource");
            }
        }

        private string operationParameterId = "";
        public string OperationParameterId
        {
            get
            {
                return operationParameterId;
            }
            set
            {
                operationParameterId = value;
                OnPropertyChanged("OperationParameterId");
            }
        }

        private Visibility operationParameterIdVisibility = Visibility.Collapsed;
        public Visibility OperationParameterIdVisibility
        {
            get
            {
                return operationParameterIdVisibility;
            }
            set
            {
                operationParameterIdVisibility = value;
                OnPropertyChanged("OperationParameterIdVisibility");
            }
        }

        private bool isEnterOnceAtStartChecked = false;
        public bool IsEnterOnceAtStartChecked
        {
            get
            {
                return isEnterOnceAtStartChecked;
            }
            set
            {
                // Checking this clears the interval check box and its text. For example, with the
                // interval checked and "5" entered, setting this true leaves the interval
                // unchecked and empty. Unchecking changes nothing else, so both boxes can end up
                // unchecked.
                isEnterOnceAtStartChecked = value;
                if (isEnterOnceAtStartChecked)
                {
                    IsSetPropertyIntervalChecked = false;
                    SetPropertyInterval = "";
                }
                OnPropertyChanged("IsEnterOnceAtStartChecked");
            }
        }

        private bool isSetPropertyIntervalChecked = false;
        public bool IsSetPropertyIntervalChecked
        {
            get
            {
                return isSetPropertyIntervalChecked;
            }
            set
            {
                // Checking this unchecks enter-once. That nested setter receives false, so it
                // neither touches the interval nor calls back here, and the calls do not recurse.
                // Any interval text already entered is kept.
                isSetPropertyIntervalChecked = value;
                if (isSetPropertyIntervalChecked)
                {
                    IsEnterOnceAtStartChecked = false;
                }
                OnPropertyChanged("IsSetPropertyIntervalChecked");
            }
        }

        /// <summary>
        /// Held as free text; nothing in this class parses or validates it.
        /// </summary>
        private string setPropertyInterval = "";
        public string SetPropertyInterval
        {
            get
            {
                return setPropertyInterval;
            }
            set
            {
                setPropertyInterval = value;
                OnPropertyChanged("SetPropertyInterval");
            }
        }

        private Visibility variablePromptVisibility = Visibility.Collapsed;
        public Visibility VariablePromptVisibility
        {
            get
            {
                return variablePromptVisibility;
            }
            set
            {
                variablePromptVisibility = value;
                OnPropertyChanged("VariablePromptVisibility");
            }
        }

        private string variablePrompt = "";
        public string VariablePrompt
        {
            get
            {
                return variablePrompt;
            }
            set
            {
                variablePrompt = value;
                OnPropertyChanged("VariablePrompt");
            }
        }

        /// <summary>
        /// Starts true and only SaveCommandExecute sets it false, so the opener treats every other
        /// way of closing as a cancel.
        /// </summary>
        public bool Canceled { get; set; } = true;

        /// <summary>
        /// The constructor leaves VariableSource empty; the prompt appears only once a value is
        /// assigned.
        /// </summary>
        public SetVariableOptionsViewModel()
        {
            SourceOptions = new ObservableCollection<string>();
            SourceOptions.Add("Use operation parameter");
            SourceOptions.Add("Enter at runtime");

            CreateSaveCommand();
            CreateCancelCommand();
        }

        public ICommand SaveCommand { get; internal set; }
        private bool CanExecuteSaveCommand(object obj)
        {
            return true;
        }

        private void CreateSaveCommand()
        {
            SaveCommand = new RelayCommand(new Action<object>(this.SaveCommandExecute), new Func<object, bool>(this.CanExecuteSaveCommand));
        }

        private void SaveCommandExecute(object obj)
        {
            // Set before the event so that handlers, and the opener after its dialog returns,
            // already see the accepted result.
            Canceled = false;
            CloseWindow(this, new EventArgs());
        }

        public ICommand CancelCommand { get; internal set; }
        private bool CanExecuteCancelCommand(object obj)
        {
            return true;
        }

        private void CreateCancelCommand()
        {
            CancelCommand = new RelayCommand(new Action<object>(this.CancelCommandExecute), new Func<object, bool>(this.CanExecuteCancelCommand));
        }

        private void CancelCommandExecute(object obj)
        {
            // Canceled stays true, so the opener keeps none of the edits.
            CloseWindow(this, new EventArgs());
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // A local copy keeps a listener removed between the check and the call from making the
            // call fail.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
