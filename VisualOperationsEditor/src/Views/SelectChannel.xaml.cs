/*
 * Code-behind that asks its SelectChannelViewModel to reload channel ids when the control loads
 * and again whenever keyboard focus enters it.
 */
namespace VisualOperationsEditor.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using VisualOperationsEditor.ViewModel;

    public partial class SelectChannel : UserControl
    {
        public SelectChannel()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Keyboard focus reaching the control or any child refreshes the list again, not only on
        /// first load.
        /// </summary>
        private void UserControl_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            (this.DataContext as SelectChannelViewModel).LoadChannelIds();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            (this.DataContext as SelectChannelViewModel).LoadChannelIds();
        }
    }
}
