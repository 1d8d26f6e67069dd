/*
 * Holds the settings of a set-variable symbol and edits them through the SetVariableOptions
 * dialog. OptionsCommand copies each setting into the dialog's view model, places the dialog
 * relative to the main window, shows it modally, and copies the values back only when the dialog
 * was not canceled. LoadParameters and SaveParameters turn the same seven settings to and from a
 * string dictionary with matching keys, storing the two flags as bool text. The property setters
 * raise no change notifications.
 */
using System.ComponentModel;
using System.Windows.Input;
using VisualOperationsEditor.Views;
using WeldMonitorCommonClasses.ViewModel;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;

namespace VisualOperationsEditor.ViewModel
{
    class SetVariableViewModel : ISymbolViewModel, INotifyPropertyChanged
    {
        public string VariableName { get; set; } = "";
        public string VariableSource { get; set; } = "";
        public string OperationParameterId { get; set; } = "";
        public string VariablePrompt { get; set; } = "";
        public bool IsEnterOnceAtStartChecked { get; set; } = false;
        public bool IsSetPropertyIntervalChecked { get; set; } = false;
        public string SetPropertyInterval { get; set; } = "";

        public delegate System.Windows.Point GetPoint();

        public SetVariableViewModel()
        {
            CreateOptionsCommand();
        }

        public ICommand OptionsCommand { get; internal set; }
        private bool CanExecuteOptionsCommand(object obj)
        {
            return true;
        }

        private void CreateOptionsCommand()
        {
            OptionsCommand = new RelayCommand(OptionsCommandExecute, CanExecuteOptionsCommand);
        }

        private void OptionsCommandExecute(object obj)
        {
            SetVariableOptions popup = new SetVariableOptions();
            // The dialog supplies its own view model as DataContext; current values are copied
            // into it so the dialog opens showing them.
            SetVariableOptionsViewModel viewModel = popup.DataContext as SetVariableOptionsViewModel;

            viewModel.VariableName = VariableName;
            viewModel.VariableSource = VariableSource;
            viewModel.OperationParameterId = OperationParameterId;
            viewModel.VariablePrompt = VariablePrompt;
            viewModel.IsEnterOnceAtStartChecked = IsEnterOnceAtStartChecked;
            viewModel.IsSetPropertyIntervalChecked = IsSetPropertyIntervalChecked;
            viewModel.SetPropertyInterval = SetPropertyInterval;

            // Reads the main window's left edge from a non-public WPF Window field by reflection;
            // the dialog is then offset 15 to the right, so a main window at left 200 puts the
            // dialog at 215.
            FieldInfo f = typeof(Window).GetField("_actualLeft", BindingFlags.NonPublic | BindingFlags.Instance);

            popup.Left = (double)f.GetValue(Application.Current.MainWindow);
            popup.Left += 15;

            // Same for the top edge, offset 95 down, so a main window at top 100 puts the dialog
            // at 195.
            FieldInfo g = typeof(Window).GetField("_actualTop", BindingFlags.NonPublic | BindingFlags.Instance);

            popup.Top = (double)g.GetValue(Application.Current.MainWindow);
            popup.Top += 95;

            // ShowDialog blocks until the dialog closes, so Canceled is final when checked below.
            popup.ShowDialog();

            // Values are copied back only on save, so a canceled dialog leaves this symbol
            // unchanged.
            if (!viewModel.Canceled)
            {
                VariableName = viewModel.VariableName;
                VariableSource = viewModel.VariableSource;
                OperationParameterId = viewModel.OperationParameterId;
                VariablePrompt = viewModel.VariablePrompt;
                IsEnterOnceAtStartChecked = viewModel.IsEnterOnceAtStartChecked;
                IsSetPropertyIntervalChecked = viewModel.IsSetPropertyIntervalChecked;
                SetPropertyInterval = viewModel.SetPropertyInterval;
            }
        }

        public GetPoint GetControlLocation { get; set; }

        public void LoadParameters(Dictionary<string, string> parameters)
        {
            // The indexer throws KeyNotFoundException if any of the seven keys written by
            // SaveParameters is missing.
            VariableName = parameters["VariableName"];
            VariableSource = parameters["VariableSource"];
            OperationParameterId = parameters["OperationParameterId"];
            VariablePrompt = parameters["VariablePrompt"];
            // TryParse ignores case, so "True" or "false" parse, but any other text such as "yes"
            // leaves checkedState false; the same variable is reused for the second flag.
            Boolean.TryParse(parameters["EnterOnceAtStart"], out bool checkedState);
            IsEnterOnceAtStartChecked = checkedState;
            Boolean.TryParse(parameters["UseSetPropertyInterval"], out checkedState);
            IsSetPropertyIntervalChecked = checkedState;
            SetPropertyInterval = parameters["SetPropertyInterval"];
        }

        public Dictionary<string, string> SaveParameters()
        {
            // Each key is added once, so Add never meets a duplicate; the flags become "True" or
            // "False", which LoadParameters parses back.
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("VariableName", VariableName);
            parameters.Add("VariableSource", VariableSource);
            parameters.Add("OperationParameterId", OperationParameterId);
            parameters.Add("VariablePrompt", VariablePrompt);
            parameters.Add("EnterOnceAtStart", IsEnterOnceAtStartChecked.ToString());
            parameters.Add("UseSetPropertyInterval", IsSetPropertyIntervalChecked.ToString());
            parameters.Add("SetPropertyInterval", SetPropertyInterval);
            return parameters;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(String name)
        {
            PropertyChangedEventHandler handlr = PropertyChanged;
            if (handlr != null)
            {
                handlr(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
