using System.Windows;

namespace WeldMonitorCommonClasses.Views
{
    /// <summary>
    /// Interaction logic for SlowLoadWindow.xaml
    /// </summary>
    public partial class SlowLoadWindow : Window
    {
        /// <summary>
        /// Only runs component setup; the content comes from the XAML.
        /// </summary>
        public SlowLoadWindow()
        {
            InitializeComponent();
        }
    }
}
