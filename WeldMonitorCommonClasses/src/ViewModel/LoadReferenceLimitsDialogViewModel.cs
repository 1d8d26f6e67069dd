/*
 * A dialog view model whose OK command loads the reference limits for the selected entry into
 * RefLimits through a new DataAccessor, or shows a warning when nothing is selected, then raises
 * CloseWindow on either branch. Dump separately writes a ReferenceLimits set to a CSV file.
 */
using System;
using System.Windows.Input;

using WeldMonitorCommonClasses.Model;
using WeldMonitorCommonClasses.Model.DataAccess;

using SciChart.Charting.Model.DataSeries;
using System.Windows;
using System.IO;

namespace WeldMonitorCommonClasses.ViewModel
{
    public class LoadReferenceLimitsDialogViewModel : LoadReferenceLimitsViewModel
    {
        public event EventHandler CloseWindow;

        /// <summary>
        /// The command is built here so OKButtonClick is already set when a view binds to it.
        /// </summary>
        public LoadReferenceLimitsDialogViewModel()
        {
            CreateOKButtonClick();
        }

        #region commands

        public ICommand OKButtonClick { get; internal set; }

        /// <summary>
        /// Always true, so OK stays enabled with no selection; OKButton_Click handles that case
        /// with a warning.
        /// </summary>
        bool CanExecuteOKButtonClick(object obj)
        {
            return true;
        }

        void CreateOKButtonClick()
        {
            OKButtonClick = new RelayCommand(new Action<object>(OKButtonClickExecute), new Func<object, bool>(CanExecuteOKButtonClick));
        }

        void OKButtonClickExecute(object obj)
        {
            OKButton_Click();
        }
        #endregion

        private void OKButton_Click()
        {
            if (SelectedReferenceLimit != null)
            {
                //// selected reference limits
                DataAccessor dataAccessor = new DataAccessor();
                RefLimits = dataAccessor.GetReferenceLimits(SelectedReferenceLimit.Id);
            }
            else
            {
                MessageBox.Show("No reference limits selected", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            // Runs on both branches, so the dialog closes even after the warning, and RefLimits
            // then keeps whatever value it had before.
            CloseWindow(this, EventArgs.Empty);
        }
        public void Dump(ReferenceLimits rl)
        {
            // StreamWriter with a path replaces any existing file, so each call leaves only this
            // dump.
            using (StreamWriter sw = new StreamWriter("C:\\ProgramData\\EVRARIA Photonics\\WeldMonitor\\ReadingReferenceLimits.csv"))
            {
                sw.WriteLine("Channel, Upper Limit Time, Upper Limit Value, Lower Limit Time, Lower Limit Value");
                // The loop index i is written as the channel number, so the first RefList entry
                // appears as channel 0.
                for (int i = 0; i < rl.RefList.Count; i++)
                {
                    // Rows per channel follow the upper limit's point count, and the lower limit
                    // is read at the same index j, so it needs at least that many points.
                    for (int j = 0; j < rl.RefList[i].UpperProcessLimit.Count; j++)
                    {
                        sw.Write(i.ToString() + ",");
                        sw.Write(rl.RefList[i].UpperProcessLimit.XValues[j].ToString() + ",");
                        sw.Write(rl.RefList[i].UpperProcessLimit.YValues[j].ToString() + ",");
                        sw.Write(rl.RefList[i].LowerProcessLimit.XValues[j].ToString() + ",");
                        sw.Write(rl.RefList[i].LowerProcessLimit.YValues[j].ToString() + "");
                        sw.WriteLine();
                    }
                }
            }
        }
    }
}
