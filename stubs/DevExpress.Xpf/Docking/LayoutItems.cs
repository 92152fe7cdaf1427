// Plain stand-in for the DevExpress.Xpf.Docking layout items (not served by any registry): thin WPF
// types that let the project's code compile and run; no vendor code. A group lays its open items out
// side by side with splitters, in equal shares; a panel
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
        public static readonly DependencyProperty ClosedProperty = DependencyProperty.Register(nameof(Closed), typeof(bool), typeof(BaseLayoutItem),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((BaseLayoutItem)d).OnClosedChanged((bool)e.NewValue)));
        public static readonly DependencyProperty AllowCloseProperty = RegisterFlag(nameof(AllowClose), true);
        public static readonly DependencyProperty ShowCloseButtonProperty = RegisterFlag(nameof(ShowCloseButton), true);
        public static readonly DependencyProperty ShowPinButtonProperty = RegisterFlag(nameof(ShowPinButton), true);
        public static readonly DependencyProperty AllowDragProperty = RegisterFlag(nameof(AllowDrag), true);
        public static readonly DependencyProperty AllowFloatProperty = RegisterFlag(nameof(AllowFloat), true);

        private static DependencyProperty RegisterFlag(string name, bool defaultValue) =>
            DependencyProperty.Register(name, typeof(bool), typeof(BaseLayoutItem), new PropertyMetadata(defaultValue));

        private DockLayoutManager _manager;

        public object Caption { get => GetValue(CaptionProperty); set => SetValue(CaptionProperty, value); }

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
            // The panel draws only a caption with a close button above its content, with no pin or
            // maximize buttons and no themed header as in DevExpress.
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

    /// <summary>A group of layout items (Items); closed items stay out of the layout until restored.</summary>
    [ContentProperty(nameof(Items))]
    public class LayoutGroup : BaseLayoutItem
    {
        public static readonly DependencyProperty DestroyOnClosingChildrenProperty = DependencyProperty.Register(nameof(DestroyOnClosingChildren),
            typeof(bool), typeof(LayoutGroup), new PropertyMetadata(true));
        private static readonly DependencyProperty HostProperty = DependencyProperty.Register("Host", typeof(FrameworkElement), typeof(LayoutGroup));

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

        /// <summary>Stored only; an emptied group stays in the layout here.</summary>
        public bool DestroyOnClosingChildren { get => (bool)GetValue(DestroyOnClosingChildrenProperty); set => SetValue(DestroyOnClosingChildrenProperty, value); }

        /// <summary>Raised when items are added, removed, closed or restored in this group or a group inside it.</summary>
        public event EventHandler LayoutChanged;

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

        /// <summary>Lays the items out again in a row with splitters.</summary>
        private void RebuildHost()
        {
            if (GetValue(HostProperty) is Panel oldPanel)
                oldPanel.Children.Clear();
            // Items always go in one horizontal row with equal star widths here, and a splitter
            // sits between each pair. DevExpress's LayoutGroup also stacks items vertically by its
            // Orientation and sizes them by each item's ItemWidth or ItemHeight, which this stub
            // has no properties for.
            var grid = new System.Windows.Controls.Grid();
            foreach (var item in Items)
            {
                if (grid.Children.Count > 0)
                {
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    var splitter = new GridSplitter { ResizeBehavior = GridResizeBehavior.PreviousAndNext, Width = 4 };
                    System.Windows.Controls.Grid.SetColumn(splitter, grid.Children.Count);
                    grid.Children.Add(splitter);
                }
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                System.Windows.Controls.Grid.SetColumn(item, grid.Children.Count);
                grid.Children.Add(item);
            }
            SetValue(HostProperty, grid);
        }
    }
}

namespace DevExpress.Xpf.Docking.Base
{
    public delegate void ShowingMenuEventHandler(object sender, ShowingMenuEventArgs e);

    /// <summary>The item a group selected (the project's TabCaptionConverter reads its caption).</summary>
    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(BaseLayoutItem item) => Item = item;

        public BaseLayoutItem Item { get; }
    }

    /// <summary>Raised before an item's menu opens; clearing Show keeps it closed.</summary>
    public class ShowingMenuEventArgs : EventArgs
    {
        public ShowingMenuEventArgs(BaseLayoutItem item) => Item = item;

        public BaseLayoutItem Item { get; }
        public bool Show { get; set; } = true;
    }
}
