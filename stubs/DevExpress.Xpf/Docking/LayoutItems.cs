// Plain stand-in for the DevExpress.Xpf.Docking layout items (not served by any registry): thin WPF
// types that let the project's code compile and run; no vendor code. A group lays its open items out
// side by side (Orientation) with splitters, sized by ItemWidth/ItemHeight, or as tabs; a panel
// shows its caption, a close button and its content.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using DevExpress.Xpf.Docking.Base;

namespace DevExpress.Xpf.Docking
{
    public abstract class BaseLayoutItem : Control
    {
        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register(nameof(Caption), typeof(object), typeof(BaseLayoutItem));
        public static readonly DependencyProperty ItemWidthProperty = RegisterSize(nameof(ItemWidth));
        public static readonly DependencyProperty ItemHeightProperty = RegisterSize(nameof(ItemHeight));
        public static readonly DependencyProperty ClosedProperty = DependencyProperty.Register(nameof(Closed), typeof(bool), typeof(BaseLayoutItem),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((BaseLayoutItem)d).OnClosedChanged((bool)e.NewValue)));
        public static readonly DependencyProperty AllowCloseProperty = RegisterFlag(nameof(AllowClose), true);
        public static readonly DependencyProperty ShowCloseButtonProperty = RegisterFlag(nameof(ShowCloseButton), true);
        public static readonly DependencyProperty ShowPinButtonProperty = RegisterFlag(nameof(ShowPinButton), true);
        public static readonly DependencyProperty AllowDragProperty = RegisterFlag(nameof(AllowDrag), true);
        public static readonly DependencyProperty AllowFloatProperty = RegisterFlag(nameof(AllowFloat), true);

        private static DependencyProperty RegisterSize(string name) =>
            DependencyProperty.Register(name, typeof(GridLength), typeof(BaseLayoutItem),
                new PropertyMetadata(new GridLength(1, GridUnitType.Star), (d, e) => ((BaseLayoutItem)d).ParentGroup?.RebuildHost()));

        private static DependencyProperty RegisterFlag(string name, bool defaultValue) =>
            DependencyProperty.Register(name, typeof(bool), typeof(BaseLayoutItem), new PropertyMetadata(defaultValue));

        private DockLayoutManager _manager;

        public object Caption { get => GetValue(CaptionProperty); set => SetValue(CaptionProperty, value); }
        public GridLength ItemWidth { get => (GridLength)GetValue(ItemWidthProperty); set => SetValue(ItemWidthProperty, value); }
        public GridLength ItemHeight { get => (GridLength)GetValue(ItemHeightProperty); set => SetValue(ItemHeightProperty, value); }

        /// <summary>Closing moves the item to the manager's ClosedPanels; clearing it brings the item back.</summary>
        public bool Closed { get => (bool)GetValue(ClosedProperty); set => SetValue(ClosedProperty, value); }

        public bool AllowClose { get => (bool)GetValue(AllowCloseProperty); set => SetValue(AllowCloseProperty, value); }
        public bool ShowCloseButton { get => (bool)GetValue(ShowCloseButtonProperty); set => SetValue(ShowCloseButtonProperty, value); }

        /// <summary>Stored only; there is no pinning (auto-hide) here.</summary>
        public bool ShowPinButton { get => (bool)GetValue(ShowPinButtonProperty); set => SetValue(ShowPinButtonProperty, value); }

        /// <summary>Stored only; items are not dragged here.</summary>
        public bool AllowDrag { get => (bool)GetValue(AllowDragProperty); set => SetValue(AllowDragProperty, value); }

        /// <summary>Stored only; items do not float here.</summary>
        public bool AllowFloat { get => (bool)GetValue(AllowFloatProperty); set => SetValue(AllowFloatProperty, value); }

        /// <summary>The group that holds the item; null for the root and for closed items.</summary>
        public LayoutGroup ParentGroup { get; internal set; }

        /// <summary>The group a closed item is restored into.</summary>
        internal LayoutGroup RestoreGroup { get; set; }

        public DockLayoutManager Manager
        {
            get => ParentGroup?.Manager ?? _manager;
            internal set => _manager = value;
        }

        private void OnClosedChanged(bool closed)
        {
            var manager = Manager;
            if (manager == null)
                return;
            if (closed)
                manager.DockController.Close(this);
            else
                manager.DockController.Restore(this);
        }
    }

    /// <summary>A panel: caption bar with a close button, and the content.</summary>
    [ContentProperty(nameof(Content))]
    public class LayoutPanel : BaseLayoutItem
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register(nameof(Content), typeof(object), typeof(LayoutPanel));
        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register(nameof(ContentTemplate), typeof(DataTemplate),
            typeof(LayoutPanel));

        static LayoutPanel()
        {
            var dock = new FrameworkElementFactory(typeof(DockPanel));
            var header = new FrameworkElementFactory(typeof(DockPanel), "PART_Header");
            header.SetValue(DockPanel.DockProperty, Dock.Top);
            var close = new FrameworkElementFactory(typeof(Button), "PART_Close");
            close.SetValue(DockPanel.DockProperty, Dock.Right);
            close.SetValue(ContentControl.ContentProperty, "\u00D7");
            close.SetValue(PaddingProperty, new Thickness(4, 0, 4, 0));
            close.SetValue(BorderThicknessProperty, new Thickness(0));
            close.SetBinding(VisibilityProperty, new Binding(nameof(ShowCloseButton))
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Converter = new BooleanToVisibilityConverter()
            });
            header.AppendChild(close);
            var caption = new FrameworkElementFactory(typeof(ContentPresenter));
            caption.SetValue(MarginProperty, new Thickness(4, 2, 4, 2));
            caption.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(Caption)) { RelativeSource = RelativeSource.TemplatedParent });
            header.AppendChild(caption);
            dock.AppendChild(header);
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(Content)) { RelativeSource = RelativeSource.TemplatedParent });
            content.SetBinding(ContentPresenter.ContentTemplateProperty, new Binding(nameof(ContentTemplate)) { RelativeSource = RelativeSource.TemplatedParent });
            dock.AppendChild(content);
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetBinding(Border.BorderBrushProperty, new Binding(nameof(BorderBrush)) { RelativeSource = RelativeSource.TemplatedParent });
            border.SetBinding(Border.BorderThicknessProperty, new Binding(nameof(BorderThickness)) { RelativeSource = RelativeSource.TemplatedParent });
            border.SetBinding(Border.BackgroundProperty, new Binding(nameof(Background)) { RelativeSource = RelativeSource.TemplatedParent });
            border.AppendChild(dock);
            TemplateProperty.OverrideMetadata(typeof(LayoutPanel), new FrameworkPropertyMetadata(new ControlTemplate(typeof(LayoutPanel)) { VisualTree = border }));
        }

        public object Content { get => GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public DataTemplate ContentTemplate { get => (DataTemplate)GetValue(ContentTemplateProperty); set => SetValue(ContentTemplateProperty, value); }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (GetTemplateChild("PART_Close") is Button close)
                close.Click += (s, e) => Manager?.DockController.Close(this);
            if (GetTemplateChild("PART_Header") is FrameworkElement header)
                header.MouseRightButtonUp += (s, e) => Manager?.ShowItemMenu(this, header);
        }
    }

    public enum GroupBorderStyle
    {
        NoBorder,
        Group,
        GroupBox,
        Tabbed
    }

    /// <summary>A group of layout items (Items); closed items stay out of the layout until restored.</summary>
    [ContentProperty(nameof(Items))]
    public class LayoutGroup : BaseLayoutItem
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(nameof(Orientation), typeof(Orientation),
            typeof(LayoutGroup), new PropertyMetadata(Orientation.Horizontal, (d, e) => ((LayoutGroup)d).RebuildHost()));
        public static readonly DependencyProperty GroupBorderStyleProperty = DependencyProperty.Register(nameof(GroupBorderStyle), typeof(GroupBorderStyle),
            typeof(LayoutGroup), new PropertyMetadata(GroupBorderStyle.NoBorder, (d, e) => ((LayoutGroup)d).RebuildHost()));
        public static readonly DependencyProperty DestroyOnClosingChildrenProperty = DependencyProperty.Register(nameof(DestroyOnClosingChildren),
            typeof(bool), typeof(LayoutGroup), new PropertyMetadata(true));
        private static readonly DependencyProperty HostProperty = DependencyProperty.Register("Host", typeof(FrameworkElement), typeof(LayoutGroup));

        private BaseLayoutItem _selectedItem;

        static LayoutGroup()
        {
            var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
            presenter.SetBinding(ContentPresenter.ContentProperty, new Binding("Host") { RelativeSource = RelativeSource.TemplatedParent });
            TemplateProperty.OverrideMetadata(typeof(LayoutGroup), new FrameworkPropertyMetadata(new ControlTemplate(typeof(LayoutGroup)) { VisualTree = presenter }));
        }

        public LayoutGroup()
        {
            Items = new ObservableCollection<BaseLayoutItem>();
            Items.CollectionChanged += OnItemsChanged;
            RebuildHost();
        }

        public ObservableCollection<BaseLayoutItem> Items { get; }
        public Orientation Orientation { get => (Orientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public GroupBorderStyle GroupBorderStyle { get => (GroupBorderStyle)GetValue(GroupBorderStyleProperty); set => SetValue(GroupBorderStyleProperty, value); }

        /// <summary>Stored only; an emptied group stays in the layout here.</summary>
        public bool DestroyOnClosingChildren { get => (bool)GetValue(DestroyOnClosingChildrenProperty); set => SetValue(DestroyOnClosingChildrenProperty, value); }

        /// <summary>The item of the selected tab in a tabbed group.</summary>
        public BaseLayoutItem SelectedItem => _selectedItem;

        /// <summary>Raised when items are added, removed, closed or restored in this group or a group inside it.</summary>
        public event EventHandler LayoutChanged;

        /// <summary>Raised when another tab of a tabbed group is selected.</summary>
        public event SelectedItemChangedEventHandler SelectedItemChanged;

        public void Add(BaseLayoutItem item) => Items.Add(item);

        public bool Remove(BaseLayoutItem item) => Items.Remove(item);

        internal void RaiseLayoutChanged()
        {
            LayoutChanged?.Invoke(this, EventArgs.Empty);
            ParentGroup?.RaiseLayoutChanged();
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (BaseLayoutItem item in e.OldItems)
                    if (item.ParentGroup == this)
                        item.ParentGroup = null;
            if (e.NewItems != null)
                foreach (BaseLayoutItem item in e.NewItems)
                {
                    item.ParentGroup?.Items.Remove(item);
                    item.ParentGroup = this;
                }
            RebuildHost();
            RaiseLayoutChanged();
        }

        /// <summary>Lays the items out again: as tabs, or in a row or column with splitters.</summary>
        internal void RebuildHost()
        {
            if (GetValue(HostProperty) is Panel oldPanel)
                oldPanel.Children.Clear();
            if (GetValue(HostProperty) is TabControl oldTabs)
                foreach (TabItem tab in oldTabs.Items)
                    tab.Content = null;
            SetValue(HostProperty, GroupBorderStyle == GroupBorderStyle.Tabbed ? CreateTabs() : CreateGrid());
        }

        private FrameworkElement CreateTabs()
        {
            var tabs = new TabControl();
            foreach (var item in Items)
            {
                var tab = new TabItem { Content = item, Tag = item };
                tab.SetBinding(HeaderedContentControl.HeaderProperty, new Binding(nameof(Caption)) { Source = item });
                tabs.Items.Add(tab);
            }
            tabs.SelectionChanged += (s, e) =>
            {
                if (e.OriginalSource != tabs)
                    return;
                var old = _selectedItem;
                _selectedItem = (tabs.SelectedItem as TabItem)?.Tag as BaseLayoutItem;
                if (old != _selectedItem)
                    SelectedItemChanged?.Invoke(this, new SelectedItemChangedEventArgs(_selectedItem, old));
            };
            tabs.SelectedIndex = tabs.Items.Count > 0 ? 0 : -1;
            return tabs;
        }

        private FrameworkElement CreateGrid()
        {
            var grid = new System.Windows.Controls.Grid();
            var horizontal = Orientation == Orientation.Horizontal;
            var index = 0;
            foreach (var item in Items)
            {
                if (index > 0)
                {
                    AddDefinition(grid, horizontal, GridLength.Auto);
                    var splitter = new GridSplitter
                    {
                        ResizeBehavior = GridResizeBehavior.PreviousAndNext,
                        HorizontalAlignment = HorizontalAlignment.Stretch,
                        VerticalAlignment = VerticalAlignment.Stretch,
                        Width = horizontal ? 4 : double.NaN,
                        Height = horizontal ? double.NaN : 4
                    };
                    Place(splitter, horizontal, index++);
                    grid.Children.Add(splitter);
                }
                AddDefinition(grid, horizontal, horizontal ? item.ItemWidth : item.ItemHeight);
                Place(item, horizontal, index++);
                grid.Children.Add(item);
            }
            return grid;
        }

        private static void AddDefinition(System.Windows.Controls.Grid grid, bool horizontal, GridLength length)
        {
            if (horizontal)
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = length });
            else
                grid.RowDefinitions.Add(new RowDefinition { Height = length });
        }

        private static void Place(UIElement element, bool horizontal, int index)
        {
            if (horizontal)
                System.Windows.Controls.Grid.SetColumn(element, index);
            else
                System.Windows.Controls.Grid.SetRow(element, index);
        }
    }

    /// <summary>A group that shows its items as tabs.</summary>
    public class TabbedGroup : LayoutGroup
    {
        public TabbedGroup()
        {
            GroupBorderStyle = GroupBorderStyle.Tabbed;
        }
    }
}

namespace DevExpress.Xpf.Docking.Base
{
    public delegate void SelectedItemChangedEventHandler(object sender, SelectedItemChangedEventArgs e);

    public delegate void ShowingMenuEventHandler(object sender, ShowingMenuEventArgs e);

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(BaseLayoutItem item, BaseLayoutItem oldItem)
        {
            Item = item;
            OldItem = oldItem;
        }

        public BaseLayoutItem Item { get; }
        public BaseLayoutItem OldItem { get; }
    }

    /// <summary>Raised before an item's menu opens; clearing Show keeps it closed.</summary>
    public class ShowingMenuEventArgs : EventArgs
    {
        public ShowingMenuEventArgs(BaseLayoutItem item) => Item = item;

        public BaseLayoutItem Item { get; }
        public bool Show { get; set; } = true;
    }
}
