/*
 * Code-behind for a user control whose constructor only loads its XAML, with no other behavior.
 */
using System.Windows.Controls;

namespace VisualOperationsEditor.Views
{
    /// <summary>
    /// Interaction logic for SetWaveformProperties.xaml
    /// </summary>
    public partial class SetWaveformProperties : UserControl
    {
        public SetWaveformProperties()
        {
            InitializeComponent();
        }
    }
}
