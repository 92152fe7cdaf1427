// Plain stand-in for the DevExpress.Xpf.Grid data controls (not served by any registry): thin WPF
// types that let the project's code compile and run; no vendor code. A data control holds the rows
// (ItemsSource), the columns and the selection; its view shows them in a WPF DataGrid.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Threading;
using DevExpress.Data;
using DevExpress.Data.Filtering;

namespace DevExpress.Xpf.Grid
{
    /// <summary>
    /// This stub offers only None and Row, while the DevExpress MultiSelectMode also has
    /// MultipleRow and Cell.
    /// </summary>
    public enum MultiSelectMode
    {
        None,
        Row
    }

    public abstract class DataControlBase : Control
    {
        /// <summary>The row handle of "no row".</summary>
        public const int InvalidRowHandle = int.MinValue;

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(object),
            typeof(DataControlBase), new PropertyMetadata(null, (d, e) => ((DataControlBase)d).OnItemsSourceChanged(e.OldValue, e.NewValue)));

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(nameof(SelectedItem), typeof(object),
            typeof(DataControlBase), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((DataControlBase)d).ViewCore?.SelectRowsFromOwner()));

        public static readonly DependencyProperty CurrentItemProperty = DependencyProperty.Register(nameof(CurrentItem), typeof(object),
            typeof(DataControlBase), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register(nameof(SelectedItems), typeof(IList),
            typeof(DataControlBase), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((DataControlBase)d).OnSelectedItemsChanged(e.OldValue, e.NewValue)));

        public static readonly DependencyProperty SelectionModeProperty = DependencyProperty.Register(nameof(SelectionMode), typeof(MultiSelectMode),
            typeof(DataControlBase), new PropertyMetadata(MultiSelectMode.None, (d, e) => ((DataControlBase)d).ViewCore?.RefreshLayout()));

        public static readonly DependencyProperty FilterStringProperty = DependencyProperty.Register(nameof(FilterString), typeof(string),
            typeof(DataControlBase), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((DataControlBase)d).OnFilterChanged()));

        public static readonly DependencyProperty ColumnsSourceProperty = DependencyProperty.Register(nameof(ColumnsSource), typeof(IEnumerable),
            typeof(DataControlBase), new PropertyMetadata(null, (d, e) => ((DataControlBase)d).OnColumnsSourceChanged(e.OldValue, e.NewValue)));

        public static readonly DependencyProperty ColumnGeneratorTemplateSelectorProperty = DependencyProperty.Register(
            nameof(ColumnGeneratorTemplateSelector), typeof(DataTemplateSelector), typeof(DataControlBase),
            new PropertyMetadata(null, (d, e) => ((DataControlBase)d).GenerateColumns()));

        static DataControlBase()
        {
            FocusableProperty.OverrideMetadata(typeof(DataControlBase), new FrameworkPropertyMetadata(false));
        }

        /// <summary>A template that shows the control's view (the subclass's View property).</summary>
        protected static ControlTemplate CreateTemplate(Type ownerType, DependencyProperty viewProperty)
        {
            var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
            presenter.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(viewProperty));
            return new ControlTemplate(ownerType) { VisualTree = presenter };
        }

        private readonly List<ColumnBase> _generatedColumns = new List<ColumnBase>();
        private bool _syncingSelection;
        private string _sortField;
        private ColumnSortOrder _sortOrder;

        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public object CurrentItem { get => GetValue(CurrentItemProperty); set => SetValue(CurrentItemProperty, value); }
        public IList SelectedItems { get => (IList)GetValue(SelectedItemsProperty); set => SetValue(SelectedItemsProperty, value); }
        public MultiSelectMode SelectionMode { get => (MultiSelectMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public string FilterString { get => (string)GetValue(FilterStringProperty); set => SetValue(FilterStringProperty, value); }
        public IEnumerable ColumnsSource { get => (IEnumerable)GetValue(ColumnsSourceProperty); set => SetValue(ColumnsSourceProperty, value); }
        public DataTemplateSelector ColumnGeneratorTemplateSelector
        {
            get => (DataTemplateSelector)GetValue(ColumnGeneratorTemplateSelectorProperty);
            set => SetValue(ColumnGeneratorTemplateSelectorProperty, value);
        }

        /// <summary>The number of rows the view shows.</summary>
        public int VisibleRowCount => ViewCore?.RowCount ?? 0;

        /// <summary>Grids have no group rows here.</summary>
        public bool IsGroupRowHandle(int rowHandle) => false;

        /// <summary>Sorts the rows by the field, ascending unless told otherwise.</summary>
        public void SortBy(string fieldName, ColumnSortOrder sortOrder = ColumnSortOrder.Ascending)
        {
            _sortField = fieldName;
            _sortOrder = sortOrder;
            ViewCore?.RefreshRows();
        }

        public void ClearSorting()
        {
            _sortField = null;
            _sortOrder = ColumnSortOrder.None;
            ViewCore?.RefreshRows();
        }

        /// <summary>The sort field and order: SortBy's, else the first column with a SortOrder.</summary>
        internal (ColumnBase column, string field, ColumnSortOrder order) GetSort()
        {
            if (_sortField != null)
                return (AllColumns.FirstOrDefault(c => c.FieldName == _sortField), _sortField, _sortOrder);
            var sorted = AllColumns.FirstOrDefault(c => c.SortOrder != ColumnSortOrder.None && !string.IsNullOrEmpty(c.FieldName));
            return sorted == null ? (null, null, ColumnSortOrder.None) : (sorted, sorted.FieldName, sorted.SortOrder);
        }

        internal CriteriaOperator GetFilter() => CriteriaOperator.Parse(FilterString);

        /// <summary>The declared columns followed by the ones made from ColumnsSource.</summary>
        internal IEnumerable<ColumnBase> AllColumns => DeclaredColumns.Concat(_generatedColumns);

        internal abstract IEnumerable<ColumnBase> DeclaredColumns { get; }

        /// <summary>Called by the view when the user changes the selection.</summary>
        internal void SetSelectionFromView(IList<object> rows)
        {
            if (_syncingSelection)
                return;
            _syncingSelection = true;
            try
            {
                var selected = SelectedItems;
                if (selected != null && !selected.IsFixedSize && !selected.IsReadOnly)
                {
                    selected.Clear();
                    foreach (var row in rows)
                        selected.Add(row);
                }
                else
                {
                    SelectedItems = rows.ToList();
                }
                SelectedItem = rows.FirstOrDefault();
                CurrentItem = SelectedItem;
            }
            finally
            {
                _syncingSelection = false;
            }
            RaiseSelectionChanged();
        }

        internal bool IsSyncingSelection => _syncingSelection;

        /// <summary>The rows the owner wants selected: SelectedItems when set, else SelectedItem.</summary>
        internal IEnumerable<object> GetOwnerSelection()
        {
            if (SelectedItems != null && SelectedItems.Count > 0)
                return SelectedItems.Cast<object>();
            return SelectedItem == null ? Enumerable.Empty<object>() : new[] { SelectedItem };
        }

        protected virtual void RaiseSelectionChanged()
        {
        }

        protected internal void ColumnsChanged() => ViewCore?.RefreshLayoutLater();

        /// <summary>The view of the subclass's View property.</summary>
        internal abstract DataViewBase ViewCore { get; }

        internal abstract void SetViewCore(DataViewBase view);

        protected void OnViewChanged(DataViewBase oldView, DataViewBase newView)
        {
            oldView?.Attach(null);
            newView?.Attach(this);
        }

        private void OnItemsSourceChanged(object oldValue, object newValue)
        {
            Unsubscribe(oldValue, OnSourceCollectionChanged, OnSourceListChanged);
            Subscribe(newValue, OnSourceCollectionChanged, OnSourceListChanged);
            ViewCore?.RefreshRows();
        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => ViewCore?.RefreshRowsLater();

        private void OnSourceListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.ItemChanged && ViewCore != null && !ViewCore.IsStructuralProperty(e.PropertyDescriptor?.Name))
                return;
            ViewCore?.RefreshRowsLater();
        }

        private void OnFilterChanged() => ViewCore?.RefreshRows();

        private void OnSelectedItemsChanged(object oldValue, object newValue)
        {
            Unsubscribe(oldValue, OnSelectedCollectionChanged, OnSelectedListChanged);
            Subscribe(newValue, OnSelectedCollectionChanged, OnSelectedListChanged);
            if (!_syncingSelection)
                ViewCore?.SelectRowsFromOwner();
        }

        private void OnSelectedCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!_syncingSelection)
                ViewCore?.SelectRowsFromOwner();
        }

        private void OnSelectedListChanged(object sender, ListChangedEventArgs e)
        {
            if (!_syncingSelection && e.ListChangedType != ListChangedType.ItemChanged)
                ViewCore?.SelectRowsFromOwner();
        }

        private void OnColumnsSourceChanged(object oldValue, object newValue)
        {
            if (oldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= OnColumnsSourceCollectionChanged;
            if (newValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += OnColumnsSourceCollectionChanged;
            GenerateColumns();
        }

        private void OnColumnsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => GenerateColumns();

        /// <summary>
        /// Makes one column per ColumnsSource item from the template (or the selector's template):
        /// the template's root is the column, or a ContentControl holding it.
        /// </summary>
        private void GenerateColumns()
        {
            foreach (var column in _generatedColumns)
                column.Changed -= OnColumnChanged;
            _generatedColumns.Clear();
            if (ColumnsSource != null)
            {
                foreach (var item in ColumnsSource)
                {
                    var template = ColumnGeneratorTemplateSelector?.SelectTemplate(item, this);
                    var content = template?.LoadContent();
                    var column = content as ColumnBase;
                    if (column == null && content is ContentControl host && host.Content is ColumnBase hosted)
                    {
                        host.Content = null;
                        column = hosted;
                    }
                    if (column == null)
                        continue;
                    column.DataContext = item;
                    column.Changed += OnColumnChanged;
                    _generatedColumns.Add(column);
                }
            }
            ColumnsChanged();
        }

        protected void OnColumnChanged(object sender, EventArgs e) => ColumnsChanged();

        protected void OnDeclaredColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (ColumnBase column in e.OldItems)
                {
                    column.Changed -= OnColumnChanged;
                    RemoveLogicalChild(column);
                }
            if (e.NewItems != null)
                foreach (ColumnBase column in e.NewItems)
                {
                    column.Changed += OnColumnChanged;
                    AddLogicalChild(column);
                }
            ColumnsChanged();
        }

        private static void Subscribe(object source, NotifyCollectionChangedEventHandler collectionChanged, ListChangedEventHandler listChanged)
        {
            if (source is INotifyCollectionChanged collection)
                collection.CollectionChanged += collectionChanged;
            else if (source is IBindingList list)
                list.ListChanged += listChanged;
        }

        private static void Unsubscribe(object source, NotifyCollectionChangedEventHandler collectionChanged, ListChangedEventHandler listChanged)
        {
            if (source is INotifyCollectionChanged collection)
                collection.CollectionChanged -= collectionChanged;
            else if (source is IBindingList list)
                list.ListChanged -= listChanged;
        }
    }

    public delegate void CustomColumnSortEventHandler(object sender, CustomColumnSortEventArgs e);

    /// <summary>Asks for the order of two rows; set Result (negative, 0, positive) and Handled.</summary>
    public class CustomColumnSortEventArgs : EventArgs
    {
        /// <summary>
        /// These args carry only the column and the two cell values, while the DevExpress
        /// CustomColumnSortEventArgs also give the two rows, their list source indices and the sort
        /// order.
        /// </summary>
        public CustomColumnSortEventArgs(ColumnBase column, object value1, object value2)
        {
            Column = column;
            Value1 = value1;
            Value2 = value2;
        }

        public ColumnBase Column { get; }
        public object Value1 { get; }
        public object Value2 { get; }
        public int Result { get; set; }
        public bool Handled { get; set; }
    }

    [ContentProperty(nameof(Columns))]
    public class GridControl : DataControlBase
    {
        public static readonly DependencyProperty ViewProperty = DependencyProperty.Register(nameof(View), typeof(DataViewBase),
            typeof(GridControl), new PropertyMetadata(null, (d, e) => ((GridControl)d).OnViewChanged((DataViewBase)e.OldValue, (DataViewBase)e.NewValue)));

        static GridControl()
        {
            TemplateProperty.OverrideMetadata(typeof(GridControl), new FrameworkPropertyMetadata(CreateTemplate(typeof(GridControl), ViewProperty)));
        }

        public GridControl()
        {
            Columns = new GridColumnCollection();
            Columns.CollectionChanged += OnDeclaredColumnsChanged;
            TotalSummary = new GridSummaryItemCollection();
            TotalSummary.CollectionChanged += (s, e) => View?.RefreshSummary();
            View = new TableView();
        }

        public DataViewBase View { get => (DataViewBase)GetValue(ViewProperty); set => SetValue(ViewProperty, value); }

        internal override DataViewBase ViewCore => View;

        internal override void SetViewCore(DataViewBase view) => View = view;

        public GridColumnCollection Columns { get; }

        public GridSummaryItemCollection TotalSummary { get; }

        public event CustomColumnSortEventHandler CustomColumnSort;

        internal override IEnumerable<ColumnBase> DeclaredColumns => Columns;

        internal bool RaiseCustomColumnSort(CustomColumnSortEventArgs e)
        {
            CustomColumnSort?.Invoke(this, e);
            return e.Handled;
        }
    }
}
