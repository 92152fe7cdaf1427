/*
 * Grid drag-and-drop manager whose constructor replaces the drag element template with an empty
 * DataTemplate.
 */
using DevExpress.Xpf.Grid;
using System.Windows;

namespace AlbeDor.UI.Desktop.WPF.Behaviors
{
    public class GridDragDropManagerEx : GridDragDropManager
    {
        public GridDragDropManagerEx()
        {
            DragElementTemplate = new DataTemplate();
        }
    }
}
