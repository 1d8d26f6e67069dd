/*
 * Code-behind for a user control whose constructor only loads its XAML markup, adding no further
 * behavior.
 */
using System.Windows.Controls;

namespace VisualOperationsEditor.Views
{
    /// <summary>
    /// Interaction logic for SelectWaveformByPosition.xaml
    /// </summary>
    public partial class SelectWaveformByPosition : UserControl
    {
        public SelectWaveformByPosition()
        {
            InitializeComponent();
        }
    }
}
