/*
 * Code-behind that only builds the MessageEditor control from its XAML markup and adds no logic of
 * its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace WeldMonitorCommonClasses.Views
{
    /// <summary>
    /// Interaction logic for MessageEditor.xaml
    /// </summary>
    public partial class MessageEditor : UserControl
    {
        public MessageEditor()
        {
            InitializeComponent();
        }
    }
}
