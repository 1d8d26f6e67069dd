// Stand-in for GongSolutions.Wpf.DragDrop.IDropTarget (GongSolutions.Wpf.DragDrop package): the
// drop handler interface FileExplorerUserControl implements. Nothing attaches it (FileExplorerUserControl's XAML sets no dd:DragDrop.*).
namespace GongSolutions.Wpf.DragDrop
{
    public interface IDropTarget
    {
        void DragOver(IDropInfo dropInfo);
        void Drop(IDropInfo dropInfo);
    }
}
