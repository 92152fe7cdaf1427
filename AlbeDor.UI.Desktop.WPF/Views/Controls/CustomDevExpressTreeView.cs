/*
 * Extends the DevExpress tree list so a view model can drive it through bindable commands and flag
 * properties. NeedSort, CollapseType and NeedUpdateDisplayItems work as one-shot triggers: setting
 * one runs its action, then the change callback resets it to its default so the next set fires
 * again. Display updates gather the contents of the rows currently in the viewport on a
 * background-priority dispatcher pass and send them to DisplayItemsCommand. GetDisplayItems
 * records a snapshot of the viewport, which OnScrollChanged compares against to decide whether a
 * refresh is needed. Left presses on the configured columns are ignored, and Ctrl+A SelectAll is
 * consumed without selecting anything.
 */
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.TreeList;
using AlbeDor.ViewModel.Enums;
using Microsoft.Xaml.Behaviors;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Timer = System.Timers.Timer;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls;

public class CustomDevExpressTreeView:TreeListControl
{
    public static readonly DependencyProperty DisplayItemsCommandProperty = DependencyProperty.Register(
        nameof(DisplayItemsCommand), typeof(ICommand), typeof(CustomDevExpressTreeView),
        new FrameworkPropertyMetadata(null)
    );
    
    public ICommand DisplayItemsCommand
    {
        get => (ICommand)GetValue(DisplayItemsCommandProperty);
        set => SetValue(DisplayItemsCommandProperty, value);
    }
    
    public static readonly DependencyProperty SelectItemsCommandProperty = DependencyProperty.Register(
        nameof(SelectItemsCommand), typeof(ICommand), typeof(CustomDevExpressTreeView),
        new FrameworkPropertyMetadata(null)
    );
    
    public ICommand SelectItemsCommand
    {
        get => (ICommand)GetValue(SelectItemsCommandProperty);
        set => SetValue(SelectItemsCommandProperty, value);
    }
    
    public static readonly DependencyProperty DoubleClickCommandProperty = DependencyProperty.Register(
        nameof(DoubleClickCommand), typeof(ICommand), typeof(CustomDevExpressTreeView),
        new FrameworkPropertyMetadata(null)
    );
    public ICommand DoubleClickCommand
    {
        get => (ICommand)GetValue(DoubleClickCommandProperty);
        set => SetValue(DoubleClickCommandProperty, value);
    }
    public static readonly DependencyProperty ShowEntityIconsProperty = DependencyProperty.Register(
        nameof(ShowEntityIcons), typeof(bool),
        typeof(CustomDevExpressTreeView),
        new FrameworkPropertyMetadata(false,OnShowEntityIcons)
    );

    public bool ShowEntityIcons
    {
        get => (bool)GetValue(ShowEntityIconsProperty);
        set => SetValue(ShowEntityIconsProperty, value);
    }

    private static void OnShowEntityIcons(
        DependencyObject d,
        DependencyPropertyChangedEventArgs e)
    {
        if (d is CustomDevExpressTreeView control)
        {
            // Keeps the grid's node-image display in step with the bound flag.
            control.View.ShowNodeImages = control.ShowEntityIcons;
        }
    }
    
    public static readonly DependencyProperty IsSortableProperty = DependencyProperty.Register(
        nameof(IsSortable), typeof(bool), typeof(CustomDevExpressTreeView),
        new FrameworkPropertyMetadata(false, IsSortableChange)
    );

    public bool IsSortable
    {
        get => (bool)GetValue(IsSortableProperty);
        set => SetValue(IsSortableProperty, value);
    }
    
    private static void IsSortableChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is CustomDevExpressTreeView control)
        {
            var newValue = (bool)e.NewValue;
            if (!newValue)
            {
                    // Only turning sorting off acts: it resets the grid to a sort on the first
                    // column. Turning it on changes nothing here.
                    control.SortByAscending();
            }
        }
    }
    
    public static readonly DependencyProperty NeedSortProperty = DependencyProperty.Register(
        nameof(NeedSort), typeof(bool), typeof(CustomDevExpressTreeView),
        new FrameworkPropertyMetadata(false, OnNeedSortChanged)
    );

    public bool NeedSort
    {
        get => (bool)GetValue(NeedSortProperty);
        set => SetValue(NeedSortProperty, value);
    }
    
    private static void OnNeedSortChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is CustomDevExpressTreeView control)
        {
            if (control.NeedSort)
            {
                    control.SortByAscending();
            }
            // The reset re-enters this callback with false, which skips the sort. Setting false
            // again when it is already false raises no further change, so the recursion stops
            // after one step.
            control.NeedSort = false;
        }
    }
    
    public static readonly DependencyProperty CollapseTypeProperty = DependencyProperty.Register(
        nameof(CollapseType), typeof(CollapseTypes), typeof(CustomDevExpressTreeView),
        new FrameworkPropertyMetadata(CollapseTypes.None, CollapseTypeChange)
    );

    public CollapseTypes CollapseType
    {
        get => (CollapseTypes)GetValue(CollapseTypeProperty);
        set => SetValue(CollapseTypeProperty, value);
    }
    
    private static void CollapseTypeChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var newValue = (CollapseTypes)e.NewValue;
        
        if (newValue != CollapseTypes.None)
        {
            if (d is CustomDevExpressTreeView control)
            {
                // Collapse reads CollapseType, which still holds the new value at this point. That
                // is why the reset to None must come after the call.
                control.Collapse();
                // The reset re-enters this callback with None, which the check above ignores.
                control.CollapseType = CollapseTypes.None;
            }
        }
    }
    
    public static readonly DependencyProperty NeedUpdateDisplayItemsProperty = DependencyProperty.Register(
        nameof(NeedUpdateDisplayItems), typeof(bool),
        typeof(CustomDevExpressTreeView),
        new FrameworkPropertyMetadata(false,RefreshDisplayItemsChange)
    );

    public bool NeedUpdateDisplayItems
    {
        get => (bool)GetValue(NeedUpdateDisplayItemsProperty);
        set => SetValue(NeedUpdateDisplayItemsProperty, value);
    }
    private static void RefreshDisplayItemsChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var newValue = (bool)e.NewValue;
        if (newValue)
        {
            if (d is CustomDevExpressTreeView control)
            {
                control.DelayedUpdateDisplayItems();
                // As with NeedSort, this reset lets a later set to true fire again, and the
                // re-entry with false does nothing.
                control.NeedUpdateDisplayItems = false;
            }
        }
    }
    private const int Delay =300;
    /// <summary>
    /// These three fields are the viewport snapshot written by GetDisplayItems and compared in
    /// OnScrollChanged.
    /// </summary>
    private int _lastTopRowIndex;
    private int _lastVisibleRowCount;
    private double _lastActualHeight;
    /// <summary>
    /// Holds the field names of columns where a left press is ignored.
    /// </summary>
    private string[] _nonSelectableColumnNames;
    
    public CustomDevExpressTreeView()
    {
        // Starts empty so the Any check in the mouse handler works before any names are set.
        _nonSelectableColumnNames = [];
        // SelectAll executes nothing, yet CanExecute is true and ContinueRouting is false. The
        // command is therefore consumed here: Ctrl+A neither selects all rows nor reaches
        // ancestors.
        CommandManager.RegisterClassCommandBinding(typeof(CustomDevExpressTreeView), new CommandBinding(ApplicationCommands.SelectAll,
            (o, e) =>
            {
                return;
            },
            (o, e) =>
            {
                e.CanExecute = true;
                e.ContinueRouting = false;
            }));
    }

    public void RowDoubleClick(RowDoubleClickEventArgs e)
    {
        DoubleClickCommand?.Execute(e);       
    }

    public void OnScrollChanged()
    {
        // A refresh is triggered by any change in top row or visible count, but only by a height
        // change of more than 1 unit. For example, a top index moving from 10 to 11 refreshes,
        // while a height change of 0.5 does not.
        if (Math.Abs(View.TopRowIndex - _lastTopRowIndex) > 0 ||
            Math.Abs(VisibleRowCount - _lastVisibleRowCount) > 0 ||
            Math.Abs(View.ActualHeight - _lastActualHeight) > 1)
        {
            DelayedUpdateDisplayItems();
        }
    }

    private void Collapse()
    {
        switch (CollapseType)
        {
            case CollapseTypes.None:
                break;
            case CollapseTypes.All:
                View.CollapseAllNodes();
                break;
            case CollapseTypes.ExpandAll:
                View.ExpandAllNodes();
                break;
            case CollapseTypes.Children:
                // Collapses each selected node together with all of its descendants.
                var collapseSelectNodes = GetSelectedNodes();
                foreach (TreeListNode node in collapseSelectNodes)
                {
                    node.CollapseAll();
                }
                break;
            case CollapseTypes.ToParent:
                var collapseSelectParentNodes = GetSelectedNodes();
                foreach (TreeListNode node in collapseSelectParentNodes)
                {
                    // Collapses the subtree of the selected node's parent. A root node has no
                    // parent, so it collapses itself.
                    if (node.ParentNode != null)
                        node.ParentNode.CollapseAll();
                    else
                        node.CollapseAll();
                }
                break;
            case CollapseTypes.ExpandSelected:
                var expandSelectNodes = GetSelectedNodes();
                foreach (TreeListNode node in expandSelectNodes)
                {
                    node.ExpandAll();
                }
                break;
            case CollapseTypes.TwoWay:
                var expandOrCollapseSelectNodes = GetSelectedNodes();
                // Acts only when exactly one node is selected, toggling that node's whole subtree
                // open or closed. Zero or several selected nodes leave the tree unchanged.
                if (expandOrCollapseSelectNodes.Length == 1)
                {
                    var node = expandOrCollapseSelectNodes[0];
                    if (node.IsExpanded)
                    {
                        node.CollapseAll();
                    }
                    else
                    {
                        node.ExpandAll();
                    }
                }
                break;
        }
    }
    
    public void SelectionChange(object content)
    {
        SelectItemsCommand?.Execute(content);
    }
    public void SetNonSelectableColumnNames(params string[] columnNames)
    {
        // A null argument keeps the previous list. Calling with no arguments passes an empty array
        // through params, which clears it.
        if (columnNames != null)
        {
           _nonSelectableColumnNames = columnNames;
        }
    }

    protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
    {
        var info = View.CalcHitInfo((DependencyObject)e.OriginalSource);
        // Returning without calling base skips the grid's own press handling, such as selecting
        // the row. The event is not marked handled, though, so it keeps routing.
        if (info.Column != null && _nonSelectableColumnNames.Any(a => Equals(info.Column.FieldName, a)))
        {
            return;
        }

        try
        {
            base.OnPreviewMouseLeftButtonDown(e);
        }
        catch (Exception ioEx)
        {
            // Exceptions from the grid's press handling are logged and swallowed so a press cannot
            // crash the view.
            LogManager.GetCurrentClassLogger().Error(ioEx);
        }
    }
    
    private void DelayedUpdateDisplayItems()
    {
        // Background priority runs the queued work after pending layout and render work, so the
        // rows it reads reflect the current viewport.
        Application.Current.Dispatcher?.BeginInvoke(
            DispatcherPriority.Background, (Action)delegate
        {
            var items = GetDisplayItems();
            DisplayItemsCommand?.Execute(items);
        });
    }
    
    /// <summary>
    /// Has the Elapsed handler signature of System.Timers.Timer. Elapsed is raised off the UI
    /// thread, so the work is queued on the application dispatcher.
    /// </summary>
    private void UpdateDisplayItems(object sender, ElapsedEventArgs elapsedEventArgs)
    {
        Application.Current.Dispatcher?.BeginInvoke(
            DispatcherPriority.Background, (Action)delegate
        {
            var items = GetDisplayItems();
            DisplayItemsCommand?.Execute(items);
        });
    }
    
    private List<object> GetDisplayItems()
    {
        var items = new List<object>();
        _lastTopRowIndex = View.TopRowIndex;
        _lastVisibleRowCount = VisibleRowCount;
        _lastActualHeight = View.ActualHeight;
        // Estimates how many rows fit in the viewport. For example, a height of 200 with a
        // RowMinHeight of 20 gives a page size of 10.
        var pageSize = (int)Math.Ceiling(View.ActualHeight / View.RowMinHeight);

        var from = _lastTopRowIndex;
        // Clamped by the visible row count. With a top index of 5, a page size of 10 and 12
        // visible rows, the loop covers indexes 5 to 11, returning 7 contents.
        var to = Math.Min(from + pageSize, _lastVisibleRowCount);
        for (int i = from; i < to; i++)
        {
            var getNodeByVisibleIndex = View.GetNodeByVisibleIndex(i);
            items.Add(getNodeByVisibleIndex.Content);
        }

        return items;
    }
    
    private void SortByAscending()
    {
        // Clears any existing sort first, so only the first column's sort remains. A grid without
        // columns is left unsorted.
        ClearSorting();
        if (Columns.Count > 0)
        {
            SortBy(Columns[0].FieldName);
        }
    }
}
