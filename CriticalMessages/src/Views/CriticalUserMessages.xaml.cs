/*
 * Window listing the collected critical messages; the handler expects its DataContext to be a
 * CriticalUserMessagesViewModel.
 */
using System.Windows;
using System.Windows.Controls;

namespace CriticalMessages.Views
{
    /// <summary>
    /// Interaction logic for CriticalUserMessages.xaml
    /// </summary>
    public partial class CriticalUserMessages : Window
    {
        public CriticalUserMessages()
        {
            InitializeComponent();
        }
    }
}
