// Plain stand-in for the DevExpress.Xpf.Grid tree list (not served by any registry): thin WPF types
// that let the project's code compile and run; no vendor code. The tree is built from the rows by
// KeyFieldName/ParentFieldName; the expanded nodes are shown as DataGrid rows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Markup;

namespace DevExpress.Xpf.Grid
{
    [ContentProperty(nameof(Columns))]
    public class TreeListControl : DataControlBase
    {
        public static readonly DependencyProperty ViewProperty = DependencyProperty.Register(nameof(View), typeof(TreeListView),
            typeof(TreeListControl), new PropertyMetadata(null, (d, e) => ((TreeListControl)d).OnViewChanged((DataViewBase)e.OldValue, (DataViewBase)e.NewValue)));

        static TreeListControl()
        {
            TemplateProperty.OverrideMetadata(typeof(TreeListControl), new FrameworkPropertyMetadata(CreateTemplate(typeof(TreeListControl), ViewProperty)));
        }

        public TreeListControl()
        {
            Columns = new TreeListColumnCollection();
            Columns.CollectionChanged += OnDeclaredColumnsChanged;
            View = new TreeListView();
        }

        public TreeListView View { get => (TreeListView)GetValue(ViewProperty); set => SetValue(ViewProperty, value); }

        public TreeListColumnCollection Columns { get; }

        public event TreeListSelectionChangedEventHandler SelectionChanged;

        /// <summary>The nodes of the selected rows.</summary>
        public TreeListNode[] GetSelectedNodes() => View?.GetSelectedNodes() ?? Array.Empty<TreeListNode>();

        internal override DataViewBase ViewCore => View;

        internal override void SetViewCore(DataViewBase view) => View = (TreeListView)view;

        internal override IEnumerable<ColumnBase> DeclaredColumns => Columns;

        protected override void RaiseSelectionChanged() => SelectionChanged?.Invoke(this, new TreeListSelectionChangedEventArgs());
    }

    public class TreeListView : DataViewBase
    {
        public static readonly DependencyProperty KeyFieldNameProperty = RegisterTree(nameof(KeyFieldName), typeof(string), null);
        public static readonly DependencyProperty ParentFieldNameProperty = RegisterTree(nameof(ParentFieldName), typeof(string), null);
        public static readonly DependencyProperty ShowNodeImagesProperty = DependencyProperty.Register(nameof(ShowNodeImages), typeof(bool),
            typeof(TreeListView), new PropertyMetadata(false));

        private static DependencyProperty RegisterTree(string name, Type type, object defaultValue) =>
            DependencyProperty.Register(name, type, typeof(TreeListView), new PropertyMetadata(defaultValue, (d, e) => ((TreeListView)d).RefreshRows()));

        private readonly Dictionary<object, bool> _expanded = new Dictionary<object, bool>();
        private readonly Dictionary<object, TreeListNode> _nodesByRow = new Dictionary<object, TreeListNode>();
        private List<TreeListNode> _visibleNodes = new List<TreeListNode>();
        private bool _settingAll;

        public TreeListView()
        {
            Nodes = new TreeListNodeCollection();
        }

        public string KeyFieldName { get => (string)GetValue(KeyFieldNameProperty); set => SetValue(KeyFieldNameProperty, value); }
        public string ParentFieldName { get => (string)GetValue(ParentFieldNameProperty); set => SetValue(ParentFieldNameProperty, value); }

        /// <summary>Stored only; this stand-in shows no node images.</summary>
        public bool ShowNodeImages { get => (bool)GetValue(ShowNodeImagesProperty); set => SetValue(ShowNodeImagesProperty, value); }

        /// <summary>The root nodes.</summary>
        public TreeListNodeCollection Nodes { get; }

        public event TreeListCustomColumnSortEventHandler CustomColumnSort;

        protected override bool IsTree => true;

        public void ExpandAllNodes() => SetAllExpanded(true);

        public void CollapseAllNodes() => SetAllExpanded(false);

        /// <summary>The node shown at this row index, or null.</summary>
        public TreeListNode GetNodeByVisibleIndex(int visibleIndex) =>
            visibleIndex >= 0 && visibleIndex < _visibleNodes.Count ? _visibleNodes[visibleIndex] : null;

        public TreeListNode GetNodeByContent(object content) =>
            content != null && _nodesByRow.TryGetValue(content, out var node) ? node : null;

        internal TreeListNode[] GetSelectedNodes() => Grid?.SelectedItems.OfType<TreeListNode>().ToArray() ?? Array.Empty<TreeListNode>();

        internal override bool IsStructuralProperty(string propertyName) =>
            base.IsStructuralProperty(propertyName) || propertyName == KeyFieldName || propertyName == ParentFieldName;

        protected internal override object GetRowObjectOf(object gridItem) => (gridItem as TreeListNode)?.Content;

        protected override object GetGridItemOf(object rowObject) => GetNodeByContent(rowObject);

        /// <summary>Builds the nodes from the rows, sorts the siblings and lists the expanded ones that pass the filter.</summary>
        protected override IList BuildRows()
        {
            foreach (var node in _nodesByRow.Values)
                _expanded[KeyOf(node.Content)] = node.IsExpanded;
            _nodesByRow.Clear();
            Nodes.Clear();
            var rows = (DataControl?.ItemsSource as IEnumerable)?.Cast<object>().Where(r => r != null).ToList() ?? new List<object>();
            if (!string.IsNullOrEmpty(KeyFieldName) && !string.IsNullOrEmpty(ParentFieldName))
            {
                var byKey = new Dictionary<object, TreeListNode>();
                foreach (var row in rows)
                {
                    var node = CreateNode(row);
                    var key = GetFieldValue(row, KeyFieldName);
                    if (key != null)
                        byKey[key] = node;
                }
                foreach (var row in rows)
                {
                    var node = _nodesByRow[row];
                    var parentKey = GetFieldValue(row, ParentFieldName);
                    if (parentKey != null && byKey.TryGetValue(parentKey, out var parent) && parent != node)
                    {
                        node.ParentNode = parent;
                        parent.Nodes.Add(node);
                    }
                    else
                    {
                        Nodes.Add(node);
                    }
                }
            }
            else
            {
                foreach (var row in rows)
                    Nodes.Add(CreateNode(row));
            }
            SortNodes(Nodes);
            return ListVisibleNodes();
        }

        internal void NodeExpandedChanged()
        {
            if (_settingAll || Grid == null)
                return;
            Grid.ItemsSource = ListVisibleNodes();
            SelectRowsFromOwner();
        }

        private void SetAllExpanded(bool expanded)
        {
            _settingAll = true;
            try
            {
                foreach (var node in _nodesByRow.Values)
                    node.IsExpanded = expanded;
            }
            finally
            {
                _settingAll = false;
            }
            NodeExpandedChanged();
        }

        private IList ListVisibleNodes()
        {
            var filter = DataControl?.GetFilter();
            var visible = new List<TreeListNode>();
            void Visit(IEnumerable<TreeListNode> nodes, int level)
            {
                foreach (var node in nodes)
                {
                    node.Level = level;
                    if (filter != null && !Fits(node))
                        continue;
                    visible.Add(node);
                    if (node.IsExpanded)
                        Visit(node.Nodes, level + 1);
                }
            }
            bool Fits(TreeListNode node) => filter.Fit(node.Content) || node.Nodes.Any(Fits);
            Visit(Nodes, 0);
            _visibleNodes = visible;
            return visible;
        }

        private void SortNodes(TreeListNodeCollection nodes)
        {
            var sorted = Sort(nodes.ToList(), n => n.Content, (column, a, b, v1, v2) =>
            {
                var e = new TreeListCustomColumnSortEventArgs(column, a, b, v1, v2);
                CustomColumnSort?.Invoke(this, e);
                return e.Handled ? e.Result : null;
            }).ToList();
            nodes.Clear();
            foreach (var node in sorted)
            {
                nodes.Add(node);
                SortNodes(node.Nodes);
            }
        }

        private TreeListNode CreateNode(object row)
        {
            var node = new TreeListNode(this, row);
            node.SetExpandedSilently(_expanded.TryGetValue(KeyOf(row), out var expanded) && expanded);
            _nodesByRow[row] = node;
            return node;
        }

        private object KeyOf(object row) => (string.IsNullOrEmpty(KeyFieldName) ? null : GetFieldValue(row, KeyFieldName)) ?? row;
    }

    public class TreeListNode : INotifyPropertyChanged
    {
        private readonly TreeListView _view;
        private bool _isExpanded;
        private int _level;

        internal TreeListNode(TreeListView view, object content)
        {
            _view = view;
            Content = content;
            Nodes = new TreeListNodeCollection();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public object Content { get; }
        public TreeListNode ParentNode { get; internal set; }
        public TreeListNodeCollection Nodes { get; }
        public bool HasChildren => Nodes.Count > 0;

        /// <summary>
        /// Level is set only when the visible list is built and reaches the node, so in this stub a
        /// node under a collapsed parent reads 0 or the depth it had when last listed, unlike
        /// DevExpress, where Level always gives the node's depth in the tree.
        /// </summary>
        public int Level
        {
            get => _level;
            internal set
            {
                if (_level == value)
                    return;
                _level = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Level)));
            }
        }

        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                if (_isExpanded == value)
                    return;
                SetExpandedSilently(value);
                _view?.NodeExpandedChanged();
            }
        }

        public void ExpandAll() => SetExpandedRecursive(true);

        public void CollapseAll() => SetExpandedRecursive(false);

        internal void SetExpandedSilently(bool value)
        {
            _isExpanded = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsExpanded)));
        }

        private void SetExpandedRecursive(bool value)
        {
            void Visit(TreeListNode node)
            {
                node.SetExpandedSilently(value);
                foreach (var child in node.Nodes)
                    Visit(child);
            }
            Visit(this);
            _view?.NodeExpandedChanged();
        }
    }

    public class TreeListNodeCollection : System.Collections.ObjectModel.Collection<TreeListNode>
    {
    }

    public delegate void TreeListSelectionChangedEventHandler(object sender, TreeListSelectionChangedEventArgs e);

    public delegate void TreeListCustomColumnSortEventHandler(object sender, TreeListCustomColumnSortEventArgs e);

    public class TreeListSelectionChangedEventArgs : EventArgs
    {
    }

    /// <summary>Asks for the order of two sibling nodes; set Result (negative, 0, positive) and Handled.</summary>
    public class TreeListCustomColumnSortEventArgs : EventArgs
    {
        public TreeListCustomColumnSortEventArgs(ColumnBase column, TreeListNode node1, TreeListNode node2, object value1, object value2)
        {
            Column = column;
            Node1 = node1;
            Node2 = node2;
            Value1 = value1;
            Value2 = value2;
        }

        public ColumnBase Column { get; }
        public TreeListNode Node1 { get; }
        public TreeListNode Node2 { get; }
        public object Value1 { get; }
        public object Value2 { get; }
        public int Result { get; set; }
        public bool Handled { get; set; }
    }
}
