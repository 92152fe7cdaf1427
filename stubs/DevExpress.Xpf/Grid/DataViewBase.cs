// Plain stand-in for the DevExpress.Xpf.Grid views (not served by any registry): thin WPF types
// that let the project's code compile and run; no vendor code. A view shows its data control's rows
// and columns in a WPF DataGrid; a cell's template gets an EditGridCellData (Row, RowData.Row,
// Value, Column) as its DataContext.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using DevExpress.Data;
using DevExpress.Mvvm.Xpf;
using DevExpress.Utils;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.XtraGrid;

namespace DevExpress.Xpf.Grid
{
    public abstract class DataViewBase : Control
    {
        public static readonly DependencyProperty AllowEditingProperty = Register(nameof(AllowEditing), typeof(bool), true);
        public static readonly DependencyProperty ShowTotalSummaryProperty = Register(nameof(ShowTotalSummary), typeof(bool), false);
        public static readonly DependencyProperty RowMinHeightProperty = Register(nameof(RowMinHeight), typeof(double), 20.0);
        public static readonly DependencyProperty RowDoubleClickCommandProperty = DependencyProperty.Register(nameof(RowDoubleClickCommand),
            typeof(ICommand), typeof(DataViewBase));

        public static readonly RoutedEvent RowDoubleClickEvent = EventManager.RegisterRoutedEvent(nameof(RowDoubleClick), RoutingStrategy.Bubble,
            typeof(RowDoubleClickEventHandler), typeof(DataViewBase));

        private static DependencyProperty Register(string name, Type type, object defaultValue) =>
            DependencyProperty.Register(name, type, typeof(DataViewBase), new PropertyMetadata(defaultValue, (d, e) => ((DataViewBase)d).RefreshLayout()));

        static DataViewBase()
        {
            var dock = new FrameworkElementFactory(typeof(DockPanel));
            var summary = new FrameworkElementFactory(typeof(TextBlock), "PART_Summary");
            summary.SetValue(DockPanel.DockProperty, Dock.Bottom);
            summary.SetValue(MarginProperty, new Thickness(4, 2, 4, 2));
            dock.AppendChild(summary);
            dock.AppendChild(new FrameworkElementFactory(typeof(DataGrid), "PART_Grid"));
            TemplateProperty.OverrideMetadata(typeof(DataViewBase),
                new FrameworkPropertyMetadata(new ControlTemplate(typeof(DataViewBase)) { VisualTree = dock }));
        }

        private readonly Dictionary<DataGridColumn, ColumnBase> _columns = new Dictionary<DataGridColumn, ColumnBase>();
        private bool _refreshPending;
        private bool _layoutPending;
        private bool _selectingFromOwner;
        private TextBlock _summary;

        /// <summary>The WPF grid that shows the rows; null until the template is applied.</summary>
        protected DataGrid Grid { get; private set; }

        public DataControlBase DataControl { get; private set; }

        public bool AllowEditing { get => (bool)GetValue(AllowEditingProperty); set => SetValue(AllowEditingProperty, value); }
        public bool ShowTotalSummary { get => (bool)GetValue(ShowTotalSummaryProperty); set => SetValue(ShowTotalSummaryProperty, value); }
        public double RowMinHeight { get => (double)GetValue(RowMinHeightProperty); set => SetValue(RowMinHeightProperty, value); }

        /// <summary>Executed with a RowClickArgs of the row's object on a row double-click.</summary>
        public ICommand RowDoubleClickCommand { get => (ICommand)GetValue(RowDoubleClickCommandProperty); set => SetValue(RowDoubleClickCommandProperty, value); }

        public event RowDoubleClickEventHandler RowDoubleClick
        {
            add => AddHandler(RowDoubleClickEvent, value);
            remove => RemoveHandler(RowDoubleClickEvent, value);
        }

        /// <summary>Raised before a column header or row menu would open; this stand-in shows no menu.</summary>
        public event GridMenuEventHandler ShowGridMenu;

        /// <summary>Declared for the XAML that handles it; this stand-in has no filter popup.</summary>
        public event FilterPopupEventHandler ShowFilterPopup;

        /// <summary>The index of the first row in sight.</summary>
        public int TopRowIndex
        {
            get
            {
                var viewer = Grid == null ? null : FindChild<ScrollViewer>(Grid);
                return viewer == null ? 0 : (int)viewer.VerticalOffset;
            }
            // Setting only scrolls the row into view, so it may end up at the bottom of the
            // visible rows, whereas in DevExpress the row becomes the top visible row; a value
            // outside the rows is ignored here.
            set
            {
                if (Grid != null && value >= 0 && value < Grid.Items.Count)
                    Grid.ScrollIntoView(Grid.Items[value]);
            }
        }

        /// <summary>The visible columns in their order.</summary>
        public IList<ColumnBase> VisibleColumns => DataControl?.AllColumns.Where(c => c.Visible).ToList() ?? new List<ColumnBase>();

        internal int RowCount => Grid?.Items.Count ?? 0;

        /// <summary>The selected DataGrid items: row objects, or tree nodes.</summary>
        internal IList SelectedGridItems => Grid?.SelectedItems;

        /// <summary>Sizes the column to its content.</summary>
        public void BestFitColumn(ColumnBase column)
        {
            var gridColumn = _columns.FirstOrDefault(p => p.Value == column).Key;
            if (gridColumn != null)
                gridColumn.Width = DataGridLength.SizeToCells;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (Grid != null)
            {
                Grid.SelectionChanged -= OnGridSelectionChanged;
                Grid.MouseDoubleClick -= OnGridDoubleClick;
                Grid.PreviewMouseRightButtonUp -= OnGridRightButtonUp;
                Grid.Sorting -= OnGridSorting;
            }
            Grid = GetTemplateChild("PART_Grid") as DataGrid;
            _summary = GetTemplateChild("PART_Summary") as TextBlock;
            if (Grid != null)
            {
                Grid.AutoGenerateColumns = false;
                Grid.CanUserAddRows = false;
                Grid.CanUserDeleteRows = false;
                Grid.RowHeaderWidth = 0;
                Grid.SelectionUnit = DataGridSelectionUnit.FullRow;
                Grid.SelectionChanged += OnGridSelectionChanged;
                Grid.MouseDoubleClick += OnGridDoubleClick;
                Grid.PreviewMouseRightButtonUp += OnGridRightButtonUp;
                Grid.Sorting += OnGridSorting;
            }
            RefreshLayout();
        }

        internal void Attach(DataControlBase dataControl)
        {
            DataControl = dataControl;
            RefreshLayout();
        }

        /// <summary>The rows the DataGrid shows: the row objects, or tree nodes.</summary>
        protected abstract IList BuildRows();

        /// <summary>The row object of a DataGrid item.</summary>
        protected internal virtual object GetRowObjectOf(object gridItem) => gridItem;

        /// <summary>The DataGrid item that shows a row object.</summary>
        protected virtual object GetGridItemOf(object rowObject) => rowObject;

        /// <summary>Tree views indent the first column and put the expander there.</summary>
        protected virtual bool IsTree => false;

        internal object GetRowObject(int rowHandle) =>
            Grid != null && rowHandle >= 0 && rowHandle < Grid.Items.Count ? GetRowObjectOf(Grid.Items[rowHandle]) : null;

        /// <summary>Whether a change of this row property changes which rows show or their order.</summary>
        internal virtual bool IsStructuralProperty(string propertyName)
        {
            if (propertyName == null || DataControl == null)
                return true;
            return DataControl.GetSort().field == propertyName || (DataControl.FilterString ?? string.Empty).Contains("[" + propertyName + "]");
        }

        /// <summary>Rebuilds the columns and the rows.</summary>
        internal void RefreshLayout()
        {
            _layoutPending = false;
            if (Grid == null || DataControl == null)
                return;
            Grid.Columns.Clear();
            _columns.Clear();
            var first = true;
            foreach (var column in DataControl.AllColumns.Where(c => c.Visible))
            {
                var gridColumn = new DataGridTemplateColumn
                {
                    Header = column.Header ?? column.FieldName,
                    Width = ToLength(column.Width),
                    CanUserSort = column.AllowSorting != DefaultBoolean.False && !string.IsNullOrEmpty(column.FieldName),
                    SortMemberPath = column.FieldName,
                    CellTemplate = CreateCellTemplate(column, first && IsTree),
                    HeaderStyle = CreateHeaderStyle(column.HorizontalHeaderContentAlignment)
                };
                _columns[gridColumn] = column;
                Grid.Columns.Add(gridColumn);
                first = false;
            }
            Grid.AutoGenerateColumns = !IsTree && _columns.Count == 0;
            Grid.SelectionMode = DataControl.SelectionMode == MultiSelectMode.None ? DataGridSelectionMode.Single : DataGridSelectionMode.Extended;
            Grid.HeadersVisibility = DataGridHeadersVisibility.Column;
            Grid.IsReadOnly = !AllowEditing;
            Grid.MinRowHeight = RowMinHeight;
            RefreshRows();
        }

        /// <summary>Rebuilds the columns and rows once the current batch of column changes is over.</summary>
        internal void RefreshLayoutLater()
        {
            if (_layoutPending)
                return;
            _layoutPending = true;
            Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(RefreshLayout));
        }

        /// <summary>Rebuilds the rows (filter, sort, tree) and keeps the owner's selection.</summary>
        internal void RefreshRows()
        {
            _refreshPending = false;
            if (Grid == null || DataControl == null)
                return;
            _selectingFromOwner = true;
            try
            {
                Grid.ItemsSource = BuildRows();
            }
            finally
            {
                _selectingFromOwner = false;
            }
            SelectRowsFromOwner();
            RefreshSummary();
        }

        /// <summary>Rebuilds the rows once the current batch of collection changes is over.</summary>
        internal void RefreshRowsLater()
        {
            if (_refreshPending)
                return;
            _refreshPending = true;
            Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
            {
                if (_refreshPending)
                    RefreshRows();
            }));
        }

        /// <summary>
        /// The stub joins all total summary items into one line of text docked under the grid,
        /// while DevExpress shows each total in a summary panel under its own column.
        /// </summary>
        internal void RefreshSummary()
        {
            if (_summary == null)
                return;
            var items = (DataControl as GridControl)?.TotalSummary;
            _summary.Visibility = ShowTotalSummary && items != null && items.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            if (_summary.Visibility != Visibility.Visible)
                return;
            var rows = Grid?.Items.Cast<object>().Select(GetRowObjectOf).ToList() ?? new List<object>();
            _summary.Text = string.Join("   ", items.Select(item => FormatSummary(item, rows)));
        }

        /// <summary>Selects in the DataGrid the rows that the data control's SelectedItems or SelectedItem name.</summary>
        internal void SelectRowsFromOwner()
        {
            if (Grid == null || DataControl == null || DataControl.IsSyncingSelection)
                return;
            _selectingFromOwner = true;
            try
            {
                var shown = new HashSet<object>(Grid.Items.Cast<object>());
                var wanted = DataControl.GetOwnerSelection().Select(GetGridItemOf).Where(i => i != null && shown.Contains(i)).ToList();
                if (Grid.SelectionMode == DataGridSelectionMode.Single)
                {
                    Grid.SelectedItem = wanted.FirstOrDefault();
                }
                else
                {
                    Grid.SelectedItems.Clear();
                    foreach (var item in wanted)
                        Grid.SelectedItems.Add(item);
                }
            }
            finally
            {
                _selectingFromOwner = false;
            }
        }

        /// <summary>What is under the element: the column, the row handle, whether it is a row or empty data area.</summary>
        public GridViewHitInfoBase CalcHitInfo(DependencyObject element)
        {
            DataGridCell cell = null;
            DataGridRow row = null;
            DataGridColumnHeader header = null;
            var inGrid = false;
            var inScrollBar = false;
            for (var current = element; current != null; current = GetParent(current))
            {
                if (current == Grid)
                {
                    inGrid = true;
                    break;
                }
                cell ??= current as DataGridCell;
                row ??= current as DataGridRow;
                header ??= current as DataGridColumnHeader;
                inScrollBar |= current is ScrollBar;
            }
            var gridColumn = cell?.Column ?? header?.Column;
            var column = gridColumn != null && _columns.TryGetValue(gridColumn, out var found) ? found : null;
            var rowHandle = row == null ? DataControlBase.InvalidRowHandle : Grid.ItemContainerGenerator.IndexFromContainer(row);
            return new GridViewHitInfoBase(column, rowHandle, row != null, header != null, inGrid && row == null && header == null && !inScrollBar);
        }

        /// <summary>Sorts siblings or rows: the CustomColumnSort answer for custom columns, else the values' order.</summary>
        protected IEnumerable<T> Sort<T>(IEnumerable<T> rows, Func<T, object> rowObject, Func<ColumnBase, T, T, object, object, int?> custom)
        {
            var (column, field, order) = DataControl.GetSort();
            if (field == null || order == ColumnSortOrder.None)
                return rows;
            var comparer = Comparer<T>.Create((a, b) =>
            {
                var v1 = GetFieldValue(rowObject(a), field);
                var v2 = GetFieldValue(rowObject(b), field);
                int? result = column?.SortMode == ColumnSortMode.Custom ? custom(column, a, b, v1, v2) : null;
                return result ?? CompareValues(v1, v2);
            });
            return order == ColumnSortOrder.Descending ? rows.OrderByDescending(r => r, comparer) : rows.OrderBy(r => r, comparer);
        }

        internal static object GetFieldValue(object row, string field)
        {
            if (row == null || string.IsNullOrEmpty(field))
                return null;
            return TypeDescriptor.GetProperties(row)[field]?.GetValue(row);
        }

        private static int CompareValues(object v1, object v2)
        {
            if (v1 == null || v2 == null)
                return v1 == null ? (v2 == null ? 0 : -1) : 1;
            try
            {
                return Comparer.Default.Compare(v1, v2);
            }
            catch (ArgumentException)
            {
                return string.Compare(v1.ToString(), v2.ToString(), StringComparison.CurrentCulture);
            }
        }

        private void OnGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_selectingFromOwner || DataControl == null)
                return;
            var rows = Grid.SelectedItems.Cast<object>().Select(GetRowObjectOf).ToList();
            DataControl.SetSelectionFromView(rows);
        }

        private void OnGridDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var hitInfo = CalcHitInfo(e.OriginalSource as DependencyObject);
            if (!hitInfo.InRow)
                return;
            RaiseEvent(new RowDoubleClickEventArgs(hitInfo, e.ChangedButton) { RoutedEvent = RowDoubleClickEvent });
            var args = new RowClickArgs(GetRowObject(hitInfo.RowHandle));
            if (RowDoubleClickCommand?.CanExecute(args) == true)
                RowDoubleClickCommand.Execute(args);
        }

        private void OnGridRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            var hitInfo = CalcHitInfo(e.OriginalSource as DependencyObject);
            var menuType = hitInfo.InColumnHeader ? GridMenuType.Column : hitInfo.InRow ? GridMenuType.RowCell : (GridMenuType?)null;
            if (menuType != null)
                ShowGridMenu?.Invoke(this, new GridMenuEventArgs(menuType.Value));
        }

        /// <summary>
        /// Each header click sorts by that one column: ascending, or descending if that column is
        /// already ascending. This stub has no multi-column sorting and no way to clear the sort.
        /// In DevExpress, Shift+click adds a column to the sort and Ctrl+click clears it.
        /// </summary>
        private void OnGridSorting(object sender, DataGridSortingEventArgs e)
        {
            e.Handled = true;
            if (DataControl == null || !_columns.TryGetValue(e.Column, out var column))
                return;
            var (_, field, order) = DataControl.GetSort();
            var next = field == column.FieldName && order == ColumnSortOrder.Ascending ? ColumnSortOrder.Descending : ColumnSortOrder.Ascending;
            DataControl.SortBy(column.FieldName, next);
            foreach (var gridColumn in Grid.Columns)
                gridColumn.SortDirection = null;
            e.Column.SortDirection = next == ColumnSortOrder.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending;
        }

        private string FormatSummary(GridSummaryItem item, List<object> rows)
        {
            object value;
            var numbers = item.SummaryType is SummaryItemType.Count or SummaryItemType.None
                ? null
                : rows.Select(r => GetFieldValue(r, item.FieldName)).Where(v => v != null).Select(v => Convert.ToDouble(v, CultureInfo.InvariantCulture)).ToList();
            switch (item.SummaryType)
            {
                case SummaryItemType.Count: value = rows.Count; break;
                case SummaryItemType.Sum: value = numbers.Sum(); break;
                case SummaryItemType.Min: value = numbers.Count == 0 ? null : numbers.Min(); break;
                case SummaryItemType.Max: value = numbers.Count == 0 ? null : numbers.Max(); break;
                case SummaryItemType.Average: value = numbers.Count == 0 ? null : numbers.Average(); break;
                // Summary types other than Count, Sum, Min, Max and Average, such as Custom, give
                // empty text in this stub. DevExpress computes Custom totals through its
                // CustomSummary event.
                default: return string.Empty;
            }
            return string.IsNullOrEmpty(item.DisplayFormat) ? $"{item.SummaryType}={value}" : string.Format(item.DisplayFormat, value);
        }

        private DataTemplate CreateCellTemplate(ColumnBase column, bool withExpander)
        {
            var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
            presenter.SetBinding(ContentPresenter.ContentProperty, new Binding { Converter = new CellDataConverter(this, column) });
            presenter.SetValue(ContentPresenter.ContentTemplateProperty, column.CellTemplate ?? CreateDefaultCellTemplate(column));
            if (!withExpander)
                return new DataTemplate { VisualTree = presenter };

            var dock = new FrameworkElementFactory(typeof(DockPanel));
            dock.SetBinding(MarginProperty, new Binding(nameof(TreeListNode.Level)) { Converter = TreeIndentConverter.Instance });
            var expander = new FrameworkElementFactory(typeof(ToggleButton));
            expander.SetValue(WidthProperty, 16.0);
            expander.SetValue(FocusableProperty, false);
            expander.SetValue(BackgroundProperty, Brushes.Transparent);
            expander.SetValue(BorderThicknessProperty, new Thickness(0));
            expander.SetBinding(ToggleButton.IsCheckedProperty, new Binding(nameof(TreeListNode.IsExpanded)) { Mode = BindingMode.TwoWay });
            expander.SetBinding(ContentControl.ContentProperty, new Binding(nameof(TreeListNode.IsExpanded)) { Converter = ExpanderGlyphConverter.Instance });
            expander.SetBinding(VisibilityProperty, new Binding(nameof(TreeListNode.HasChildren)) { Converter = ExpanderVisibilityConverter.Instance });
            dock.AppendChild(expander);
            dock.AppendChild(presenter);
            return new DataTemplate { VisualTree = dock };
        }

        /// <summary>A text of the column's Binding (relative to the cell data when it starts with RowData, Row, Data or Value, else to the row) or of its field.</summary>
        private static DataTemplate CreateDefaultCellTemplate(ColumnBase column)
        {
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
            text.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            var alignment = column.EditSettings?.HorizontalContentAlignment ?? EditSettingsHorizontalAlignment.Default;
            if (alignment != EditSettingsHorizontalAlignment.Default)
                text.SetValue(HorizontalAlignmentProperty, (HorizontalAlignment)Enum.Parse(typeof(HorizontalAlignment), alignment.ToString()));
            BindingBase binding;
            if (column.Binding is Binding source && source.Path != null)
            {
                var path = source.Path.Path;
                var relativeToCell = path.StartsWith("RowData", StringComparison.Ordinal) || path.StartsWith("Row.", StringComparison.Ordinal)
                    || path.StartsWith("Data.", StringComparison.Ordinal) || path.StartsWith("Value", StringComparison.Ordinal);
                binding = new Binding(relativeToCell ? path : "Row." + path)
                {
                    Mode = BindingMode.OneWay,
                    Converter = source.Converter,
                    ConverterParameter = source.ConverterParameter,
                    StringFormat = source.StringFormat
                };
            }
            else
            {
                binding = new Binding(string.IsNullOrEmpty(column.FieldName) ? "Value" : "Row." + column.FieldName) { Mode = BindingMode.OneWay };
            }
            text.SetBinding(TextBlock.TextProperty, binding);
            return new DataTemplate { VisualTree = text };
        }

        private static Style CreateHeaderStyle(HorizontalAlignment alignment)
        {
            var style = new Style(typeof(DataGridColumnHeader));
            style.Setters.Add(new Setter(HorizontalContentAlignmentProperty, alignment));
            return style;
        }

        private static DataGridLength ToLength(GridColumnWidth width) => width.UnitType switch
        {
            GridColumnUnitType.Star => new DataGridLength(width.Value, DataGridLengthUnitType.Star),
            GridColumnUnitType.Pixel => new DataGridLength(width.Value),
            _ => DataGridLength.Auto
        };

        private static DependencyObject GetParent(DependencyObject element) =>
            element is Visual or System.Windows.Media.Media3D.Visual3D
                ? VisualTreeHelper.GetParent(element) ?? LogicalTreeHelper.GetParent(element)
                : LogicalTreeHelper.GetParent(element) ?? (element as FrameworkContentElement)?.Parent;

        internal static T FindChild<T>(DependencyObject parent) where T : DependencyObject
        {
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T found)
                    return found;
                var nested = FindChild<T>(child);
                if (nested != null)
                    return nested;
            }
            return null;
        }

        private sealed class CellDataConverter : IValueConverter
        {
            private readonly DataViewBase _view;
            private readonly ColumnBase _column;

            public CellDataConverter(DataViewBase view, ColumnBase column)
            {
                _view = view;
                _column = column;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
                new EditGridCellData(_column, _view.GetRowObjectOf(value), value as TreeListNode);

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
        }

        private sealed class TreeIndentConverter : IValueConverter
        {
            public static readonly TreeIndentConverter Instance = new TreeIndentConverter();

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
                new Thickness(16 * System.Convert.ToInt32(value), 0, 0, 0);

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
        }

        private sealed class ExpanderGlyphConverter : IValueConverter
        {
            public static readonly ExpanderGlyphConverter Instance = new ExpanderGlyphConverter();

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is true ? "\u25BE" : "\u25B8";

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
        }

        private sealed class ExpanderVisibilityConverter : IValueConverter
        {
            public static readonly ExpanderVisibilityConverter Instance = new ExpanderVisibilityConverter();

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
                value is true ? Visibility.Visible : Visibility.Hidden;

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
        }
    }

    /// <summary>The DataContext of a cell template: the row object (Row, Data, RowData.Row), the column and the field's value.</summary>
    public class EditGridCellData
    {
        public EditGridCellData(ColumnBase column, object row, TreeListNode node)
        {
            Column = column;
            RowData = new GridRowData(row, node);
        }

        public ColumnBase Column { get; }
        public GridRowData RowData { get; }
        public object Row => RowData.Row;
        public object Data => RowData.Row;
        public object Value => DataViewBase.GetFieldValue(Row, Column.FieldName);
    }

    public class GridRowData
    {
        public GridRowData(object row, TreeListNode node)
        {
            Row = row;
            Node = node;
        }

        public object Row { get; }

        /// <summary>The tree node of the row in a tree list; null in a grid.</summary>
        public TreeListNode Node { get; }
    }

    public class TableView : DataViewBase
    {
        protected override IList BuildRows()
        {
            if (DataControl?.ItemsSource is not IEnumerable source)
                return new List<object>();
            var filter = DataControl.GetFilter();
            var rows = source.Cast<object>().Where(r => filter == null || filter.Fit(r));
            var grid = DataControl as GridControl;
            return Sort(rows, r => r, (column, a, b, v1, v2) =>
            {
                var e = new CustomColumnSortEventArgs(column, v1, v2);
                return grid != null && grid.RaiseCustomColumnSort(e) ? e.Result : null;
            }).ToList();
        }
    }

    public enum GridMenuType
    {
        Column,
        RowCell
    }

    public delegate void RowDoubleClickEventHandler(object sender, RowDoubleClickEventArgs e);

    public delegate void GridMenuEventHandler(object sender, GridMenuEventArgs e);

    public delegate void FilterPopupEventHandler(object sender, FilterPopupEventArgs e);

    public class RowDoubleClickEventArgs : RoutedEventArgs
    {
        public RowDoubleClickEventArgs(GridViewHitInfoBase hitInfo, MouseButton changedButton)
        {
            HitInfo = hitInfo;
            ChangedButton = changedButton;
        }

        public GridViewHitInfoBase HitInfo { get; }
        public MouseButton ChangedButton { get; }
    }

    public class GridMenuEventArgs : EventArgs
    {
        public GridMenuEventArgs(GridMenuType menuType) => MenuType = menuType;

        public GridMenuType MenuType { get; }
        public bool Handled { get; set; }
    }

    public class FilterPopupEventArgs : EventArgs
    {
        public FilterPopupEventArgs(ColumnBase column, ComboBoxEdit comboBoxEdit)
        {
            Column = column;
            ComboBoxEdit = comboBoxEdit;
        }

        public ColumnBase Column { get; }
        public ComboBoxEdit ComboBoxEdit { get; }
        public bool Handled { get; set; }
    }

    public class GridViewHitInfoBase
    {
        public GridViewHitInfoBase(ColumnBase column, int rowHandle, bool inRow, bool inColumnHeader, bool isDataArea)
        {
            Column = column;
            RowHandle = rowHandle;
            InRow = inRow;
            InColumnHeader = inColumnHeader;
            IsDataArea = isDataArea;
        }

        public ColumnBase Column { get; }
        public int RowHandle { get; }
        public bool InRow { get; }
        public bool InColumnHeader { get; }

        /// <summary>True over the empty part of the rows area (no row, no header).</summary>
        public bool IsDataArea { get; }
    }
}
