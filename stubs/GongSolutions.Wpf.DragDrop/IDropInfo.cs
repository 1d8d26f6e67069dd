// Stand-in for GongSolutions.Wpf.DragDrop.IDropInfo (GongSolutions.Wpf.DragDrop package): only the
// drop effect FileExplorerUserControl sets.
using System.Windows;

namespace GongSolutions.Wpf.DragDrop
{
    public interface IDropInfo
    {
        DragDropEffects Effects { get; set; }
    }
}
