/*
 * Code-behind for a DevExpress tree list of entity items. Double-click and scroll events are
 * forwarded to TreeList. A click on the data area clears the selection, and drag starts only for a
 * single row whose content allows it. Sorting defers to the items when they can compare
 * themselves, and the column context menu is suppressed. Every selection change passes through
 * SelectionChanged, which compares entity Ids with the last forwarded set and calls
 * TreeList.SelectionChange only when they differ.
 */
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.DragDrop;
using DevExpress.Xpf.Grid.TreeList;
using AlbeDor.ViewModel.Controls.TreeViewModel;
using AlbeDor.ViewModel.Controls.TreeViewModel.Items;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls
{
    /// <summary>
    /// LCObjectTree.xaml 的交互逻辑
    /// </summary>
    public partial class LCObjectTree : UserControl
    {
        /// <summary>
        /// Ids of the last selection forwarded to TreeList. It starts empty, so an initial empty
        /// selection is not forwarded.
        /// </summary>
        private List<int> _lastSelectIds;
        public LCObjectTree()
        {
            InitializeComponent();
            _lastSelectIds=new List<int>();
            TreeList.SetNonSelectableColumnNames("Visible", "Freeze", "");
        }

        private void TreeListView_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            TreeList.RowDoubleClick(e);
        }

        private void TreeListView_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            TreeList.OnScrollChanged();
        }

        private void TreeList_MouseDown(object sender, MouseButtonEventArgs e)
        {
            TreeListView view = TreeList.View;
            // The hit test uses the element actually clicked, so clicks inside rows and on empty
            // space can be told apart by IsDataArea.
            var info = view.CalcHitInfo(e.OriginalSource as DependencyObject);
            if (info.IsDataArea)
            {
                //点击空白区域取消选中
                try { TreeList.SelectedItems = new BindingList<EntityTreeItem>(); } catch (Exception) { }
                // Called directly with an empty list so the clear is forwarded even though the
                // assignment above may have thrown and been swallowed. If the last forwarded
                // selection was already empty, it returns without forwarding.
                SelectionChanged(new BindingList<EntityTreeItem>());
            }

        }

        void dragDropManager_StartDrag(object sender, TreeListStartDragEventArgs e)
        {
            // Stays false for zero or several dragged rows, for a non-node row, or for content
            // that is not IDrag.
            bool canDrag = false;
            var dragDropManager = sender as DragDropManagerBase;
            if (dragDropManager != null && dragDropManager.DraggingRows.Count == 1)
            {
                TreeListNode node = (dragDropManager.DraggingRows as List<object>).First() as TreeListNode;
                if (node != null)
                {
                    if(node.Content as IDrag is { } iDrag)
                    {
                        canDrag = iDrag.CanDrag(false);
                    }
                }

            }
            e.CanDrag = canDrag;
        }

        private void TreeList_SelectionChanged(object sender, TreeListSelectionChangedEventArgs e)
        {
            // Proceeds only when SelectedItems is a non-null BindingList<EntityTreeItem>; any
            // other value is ignored.
            if (TreeList.SelectedItems is  BindingList < EntityTreeItem > { } xx)
                SelectionChanged(xx);
        }

        /// <summary>
        /// Null items and items without a Context are skipped. With the same count, order does not
        /// matter: last {3,5} and new {5,3} give an empty Except and return early. {3,5} against
        /// {3,7} yields 7 and forwards the change, as does any change in count.
        /// </summary>
        private void SelectionChanged(BindingList<EntityTreeItem> selectedItems)
        {
            List<int> selectIds = new List<int>();
            foreach (var item in selectedItems)
            {
                if (item?.Context != null)
                {
                    selectIds.Add(item.Context.Id);
                }
            }
            if (selectIds.Count == _lastSelectIds.Count)
            {
                bool isSelectionChanged = selectIds.Except(_lastSelectIds).Any();
                if (!isSelectionChanged) return;
            }
            _lastSelectIds = selectIds;
            TreeList.SelectionChange(selectedItems);
        }

        private void TreeListView_CustomColumnSort(object sender, TreeListCustomColumnSortEventArgs e)
        {
          // If either node lacks ITreeItemComparable or TryCompareTo returns false, Handled stays
          // false and the grid's default comparison applies.
          if(  (e.Node1.Content as ITreeItemComparable) is {} comparable1)
            {
                if ((e.Node2.Content as ITreeItemComparable) is { } comparable2)
                {
                    if(comparable1.TryCompareTo(comparable2, out var result))
                    {
                        e.Result = result;
                        e.Handled= true;
                    }
                }
            }
        }

        private void TreeListView_ShowGridMenu(object sender, GridMenuEventArgs e)
        {
            //取消默认右键弹窗菜单
            if (e.MenuType==GridMenuType.Column)
            {
                e.Handled= true;
            }
        }
    }
}
