using System.Windows;

namespace WeldMonitorCommonClasses.Views
{
    /// <summary>
    /// Interaction logic for DisplayExecutionTime.xaml: shows the execution time of the last run
    /// of the operations (DisplayExecutionTimeViewModel.Message).
    /// </summary>
    public partial class DisplayExecutionTime : Window
    {
        public DisplayExecutionTime()
        {
            InitializeComponent();
        }
    }
}
