// Plain stand-in for DevExpress.Xpf.Docking.DockLayoutManager (not served by any registry): thin
// WPF types that let the project's code compile and run; no vendor code. The manager shows its
// LayoutRoot, makes a LayoutPanel per ItemsSource item (placed by the ILayoutAdapter), keeps closed
// panels in ClosedPanels, and saves/restores which named panels are closed as XML:
// <DockLayout><Panel Name="..." Closed="true|false" /></DockLayout>.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Xml.Linq;
using DevExpress.Xpf.Docking.Base;

namespace DevExpress.Xpf.Docking
{
    /// <summary>Names the group a generated panel goes into.</summary>
    public interface ILayoutAdapter
    {
        string Resolve(DockLayoutManager owner, object item);
    }

    public static class MVVMHelper
    {
        public static readonly DependencyProperty LayoutAdapterProperty = DependencyProperty.RegisterAttached("LayoutAdapter", typeof(ILayoutAdapter),
            typeof(MVVMHelper));

        public static ILayoutAdapter GetLayoutAdapter(DependencyObject target) => (ILayoutAdapter)target.GetValue(LayoutAdapterProperty);

        public static void SetLayoutAdapter(DependencyObject target, ILayoutAdapter value) => target.SetValue(LayoutAdapterProperty, value);
    }

    /// <summary>Closes and restores the manager's items.</summary>
    public class DockController
    {
        private readonly DockLayoutManager _manager;
        private bool _busy;

        internal DockController(DockLayoutManager manager) => _manager = manager;

        /// <summary>
        /// Only Close and Restore are kept here; DevExpress's DockController also docks, floats,
        /// hides and activates items.
        /// </summary>
        public bool Close(BaseLayoutItem item)
        {
            if (_busy || item == null || !item.AllowClose || _manager.ClosedPanels.Contains(item))
                return false;
            _busy = true;
            try
            {
                var group = item.ParentGroup;
                item.RestoreGroup = group;
                group?.Remove(item);
                item.Manager = _manager;
                if (item is LayoutPanel panel)
                    _manager.ClosedPanels.Add(panel);
                item.Closed = true;
                _manager.LayoutRoot?.RaiseLayoutChanged();
            }
            finally
            {
                _busy = false;
            }
            return true;
        }

        public bool Restore(BaseLayoutItem item)
        {
            if (_busy || item == null || !(item is LayoutPanel panel) || !_manager.ClosedPanels.Contains(panel))
                return false;
            _busy = true;
            try
            {
                _manager.ClosedPanels.Remove(panel);
                var group = item.RestoreGroup != null && _manager.Contains(item.RestoreGroup) ? item.RestoreGroup : _manager.LayoutRoot;
                group.Add(item);
                item.Closed = false;
            }
            finally
            {
                _busy = false;
            }
            return true;
        }
    }

    [ContentProperty(nameof(LayoutRoot))]
    public class DockLayoutManager : Control
    {
        public static readonly DependencyProperty LayoutRootProperty = DependencyProperty.Register(nameof(LayoutRoot), typeof(LayoutGroup),
            typeof(DockLayoutManager), new PropertyMetadata(null, (d, e) => ((DockLayoutManager)d).OnLayoutRootChanged((LayoutGroup)e.NewValue)));
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable),
            typeof(DockLayoutManager), new PropertyMetadata(null, (d, e) => ((DockLayoutManager)d).OnItemsSourceChanged(e.OldValue, e.NewValue)));
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register(nameof(ItemTemplate), typeof(DataTemplate),
            typeof(DockLayoutManager));
        public static readonly DependencyProperty RedrawContentWhenResizingProperty = DependencyProperty.Register(nameof(RedrawContentWhenResizing),
            typeof(bool), typeof(DockLayoutManager), new PropertyMetadata(true));

        private readonly Dictionary<object, LayoutPanel> _generated = new Dictionary<object, LayoutPanel>();

        /// <summary>
        /// The template shows only LayoutRoot through a ContentPresenter, so there are no floating
        /// windows or auto-hide panes here as in DevExpress.
        /// </summary>
        static DockLayoutManager()
        {
            var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
            presenter.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(LayoutRoot)) { RelativeSource = RelativeSource.TemplatedParent });
            TemplateProperty.OverrideMetadata(typeof(DockLayoutManager),
                new FrameworkPropertyMetadata(new ControlTemplate(typeof(DockLayoutManager)) { VisualTree = presenter }));
        }

        public DockLayoutManager()
        {
            DockController = new DockController(this);
            ClosedPanels = new ObservableCollection<LayoutPanel>();
            LayoutRoot = new LayoutGroup();
        }

        public LayoutGroup LayoutRoot { get => (LayoutGroup)GetValue(LayoutRootProperty); set => SetValue(LayoutRootProperty, value); }

        /// <summary>One LayoutPanel is made per item; its Content and DataContext are the item.</summary>
        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }

        /// <summary>The ContentTemplate of the panels made for ItemsSource.</summary>
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }

        /// <summary>Stored only.</summary>
        public bool RedrawContentWhenResizing { get => (bool)GetValue(RedrawContentWhenResizingProperty); set => SetValue(RedrawContentWhenResizingProperty, value); }

        public ObservableCollection<LayoutPanel> ClosedPanels { get; }

        public DockController DockController { get; }

        /// <summary>Raised before a panel's caption menu (with Close) opens.</summary>
        public event ShowingMenuEventHandler ShowingMenu;

        /// <summary>The item with this Name in the layout or among the closed panels, or null.</summary>
        public BaseLayoutItem GetItem(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            return AllItems().FirstOrDefault(i => i.Name == name) ?? ClosedPanels.FirstOrDefault(p => p.Name == name);
        }

        /// <summary>Writes the named panels and whether each is closed.</summary>
        public void SaveLayoutToStream(Stream stream)
        {
            // Only each named panel's Closed flag is written here; DevExpress's SaveLayoutToStream
            // also writes groups, sizes and positions.
            var panels = AllItems().OfType<LayoutPanel>().Concat(ClosedPanels)
                .Where(p => !string.IsNullOrEmpty(p.Name))
                .Select(p => new XElement("Panel", new XAttribute("Name", p.Name), new XAttribute("Closed", p.Closed)));
            new XDocument(new XElement("DockLayout", panels)).Save(stream);
        }

        /// <summary>Closes or restores the named panels as the saved layout says; an empty stream changes nothing.</summary>
        public void RestoreLayoutFromStream(Stream stream)
        {
            if (stream == null || (stream.CanSeek && stream.Length == 0))
                return;
            var document = XDocument.Load(stream);
            foreach (var element in document.Root?.Elements("Panel") ?? Enumerable.Empty<XElement>())
            {
                if (GetItem((string)element.Attribute("Name")) is not LayoutPanel panel)
                    continue;
                var closed = (bool?)element.Attribute("Closed") ?? false;
                if (closed)
                    DockController.Close(panel);
                else
                    DockController.Restore(panel);
            }
        }

        internal bool Contains(BaseLayoutItem item) => item == LayoutRoot || AllItems().Contains(item);

        internal void ShowItemMenu(BaseLayoutItem item, FrameworkElement target)
        {
            var e = new ShowingMenuEventArgs(item);
            ShowingMenu?.Invoke(this, e);
            if (!e.Show || !item.AllowClose)
                return;
            // The menu holds only a Close item here; DevExpress's panel menu also offers items
            // such as Float, Dock and Auto Hide.
            var close = new MenuItem { Header = "Close" };
            close.Click += (s, args) => DockController.Close(item);
            new ContextMenu { Items = { close }, PlacementTarget = target, IsOpen = true };
        }

        private IEnumerable<BaseLayoutItem> AllItems()
        {
            var pending = new Stack<LayoutGroup>();
            if (LayoutRoot != null)
                pending.Push(LayoutRoot);
            while (pending.Count > 0)
            {
                foreach (var item in pending.Pop().Items)
                {
                    yield return item;
                    if (item is LayoutGroup group)
                        pending.Push(group);
                }
            }
        }

        private void OnLayoutRootChanged(LayoutGroup root)
        {
            if (root != null)
                root.Manager = this;
        }

        private void OnItemsSourceChanged(object oldValue, object newValue)
        {
            if (oldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= OnItemsCollectionChanged;
            if (newValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += OnItemsCollectionChanged;
            GeneratePanels();
        }

        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => GeneratePanels();

        /// <summary>Drops the panels of items that are gone and adds panels for new items.</summary>
        private void GeneratePanels()
        {
            var items = ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            foreach (var gone in _generated.Keys.Except(items).ToList())
            {
                var panel = _generated[gone];
                panel.ParentGroup?.Remove(panel);
                ClosedPanels.Remove(panel);
                _generated.Remove(gone);
            }
            foreach (var item in items.Where(i => !_generated.ContainsKey(i)))
            {
                var panel = new LayoutPanel { Content = item, DataContext = item, ContentTemplate = ItemTemplate };
                _generated[item] = panel;
                var target = GetItem(MVVMHelper.GetLayoutAdapter(this)?.Resolve(this, item)) as LayoutGroup ?? LayoutRoot;
                target.Add(panel);
            }
        }
    }
}
