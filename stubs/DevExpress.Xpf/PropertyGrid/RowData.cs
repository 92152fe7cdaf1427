// Plain stand-in for DevExpress.Xpf.PropertyGrid (not served by any registry): thin WPF types that
// let the project's code compile and run; no vendor code. The grid lists the properties that
// TypeDescriptor gives for SelectedObject (custom type descriptors included), one row each: the
// caption and an editor whose DataContext is the row's RowData (Value, Description, Header).
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace DevExpress.Xpf.PropertyGrid
{
    /// <summary>A property grid row: the property's descriptor and its value on the selected object.</summary>
    public class RowData : INotifyPropertyChanged
    {
        private readonly object _component;

        public RowData(object component, PropertyDescriptor description)
        {
            _component = component;
            Description = description;
            if (description.SupportsChangeEvents)
                description.AddValueChanged(component, OnValueChanged);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public PropertyDescriptor Description { get; }
        public string Header => Description.DisplayName;
        public string Category => Description.Category;
        public bool IsReadOnly => Description.IsReadOnly;
        public Type PropertyType => Description.PropertyType;

        public object Value
        {
            get => Description.GetValue(_component);
            set
            {
                if (IsReadOnly)
                    return;
                Description.SetValue(_component, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
            }
        }

        /// <summary>Stops following the property's changes.</summary>
        internal void Detach()
        {
            if (Description.SupportsChangeEvents)
                Description.RemoveValueChanged(_component, OnValueChanged);
        }

        private void OnValueChanged(object sender, EventArgs e) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
    }

    /// <summary>The editor template for the properties with this name (Path) or of this type.</summary>
    public class PropertyDefinition : DependencyObject
    {
        public static readonly DependencyProperty PathProperty = DependencyProperty.Register(nameof(Path), typeof(string), typeof(PropertyDefinition));
        public static readonly DependencyProperty TypeProperty = DependencyProperty.Register(nameof(Type), typeof(Type), typeof(PropertyDefinition));
        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register(nameof(ContentTemplate), typeof(DataTemplate),
            typeof(PropertyDefinition));

        public string Path { get => (string)GetValue(PathProperty); set => SetValue(PathProperty, value); }
        public Type Type { get => (Type)GetValue(TypeProperty); set => SetValue(TypeProperty, value); }
        public DataTemplate ContentTemplate { get => (DataTemplate)GetValue(ContentTemplateProperty); set => SetValue(ContentTemplateProperty, value); }

        internal bool Matches(RowData row) =>
            (Path == null || Path == row.Description.Name) && (Type == null || Type.IsAssignableFrom(row.PropertyType));
    }

    [ContentProperty(nameof(PropertyDefinitions))]
    public class PropertyGridControl : Control
    {
        public static readonly DependencyProperty SelectedObjectProperty = DependencyProperty.Register(nameof(SelectedObject), typeof(object),
            typeof(PropertyGridControl), new PropertyMetadata(null, (d, e) => ((PropertyGridControl)d).OnSelectedObjectChanged(e.OldValue, e.NewValue)));
        public static readonly DependencyProperty ShowCategoriesProperty = DependencyProperty.Register(nameof(ShowCategories), typeof(bool),
            typeof(PropertyGridControl), new PropertyMetadata(true, (d, e) => ((PropertyGridControl)d).Rebuild()));
        public static readonly DependencyProperty CellTemplateSelectorProperty = DependencyProperty.Register(nameof(CellTemplateSelector),
            typeof(DataTemplateSelector), typeof(PropertyGridControl), new PropertyMetadata(null, (d, e) => ((PropertyGridControl)d).Rebuild()));
        private static readonly DependencyProperty RowsProperty = DependencyProperty.Register("Rows", typeof(FrameworkElement), typeof(PropertyGridControl));

        static PropertyGridControl()
        {
            var viewer = new FrameworkElementFactory(typeof(ScrollViewer));
            viewer.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
            viewer.SetBinding(ContentControl.ContentProperty, new Binding("Rows") { RelativeSource = RelativeSource.TemplatedParent });
            TemplateProperty.OverrideMetadata(typeof(PropertyGridControl),
                new FrameworkPropertyMetadata(new ControlTemplate(typeof(PropertyGridControl)) { VisualTree = viewer }));
        }

        public PropertyGridControl()
        {
            PropertyDefinitions.CollectionChanged += (s, e) => Rebuild();
        }

        public object SelectedObject { get => GetValue(SelectedObjectProperty); set => SetValue(SelectedObjectProperty, value); }
        public bool ShowCategories { get => (bool)GetValue(ShowCategoriesProperty); set => SetValue(ShowCategoriesProperty, value); }

        /// <summary>Chooses a row's editor template from its RowData, before the PropertyDefinitions are asked.</summary>
        public DataTemplateSelector CellTemplateSelector { get => (DataTemplateSelector)GetValue(CellTemplateSelectorProperty); set => SetValue(CellTemplateSelectorProperty, value); }

        public ObservableCollection<PropertyDefinition> PropertyDefinitions { get; } = new ObservableCollection<PropertyDefinition>();

        private RowData[] _rows = Array.Empty<RowData>();

        /// <summary>
        /// The grid follows the selected object's notifications: a change of one of its rows updates that
        /// row (RowData); any other change (its property set, e.g. a type descriptor's) rebuilds the rows.
        /// </summary>
        private void OnSelectedObjectChanged(object oldValue, object newValue)
        {
            if (oldValue is INotifyPropertyChanged oldNotifier)
                oldNotifier.PropertyChanged -= OnSelectedObjectPropertyChanged;
            if (newValue is INotifyPropertyChanged newNotifier)
                newNotifier.PropertyChanged += OnSelectedObjectPropertyChanged;
            Rebuild();
        }

        private void OnSelectedObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || _rows.All(r => r.Description.Name != e.PropertyName))
                Dispatcher.Invoke(Rebuild);
        }

        private void Rebuild()
        {
            foreach (var old in _rows)
                old.Detach();
            _rows = Array.Empty<RowData>();
            var grid = new System.Windows.Controls.Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            var component = SelectedObject;
            if (component != null)
            {
                _rows = TypeDescriptor.GetProperties(component).Cast<PropertyDescriptor>()
                    .Where(p => p.IsBrowsable)
                    .Select(p => new RowData(component, p))
                    .ToArray();
                foreach (var group in _rows.GroupBy(r => ShowCategories ? r.Category ?? string.Empty : string.Empty))
                {
                    if (group.Key.Length > 0)
                        AddRow(grid, new TextBlock { Text = group.Key, FontWeight = FontWeights.Bold, Margin = new Thickness(2, 6, 2, 2) }, null);
                    foreach (var row in group)
                        AddRow(grid, new TextBlock { Text = row.Header ?? row.Description.Name, Margin = new Thickness(2, 2, 8, 2), VerticalAlignment = VerticalAlignment.Center },
                            new ContentPresenter { Content = row, ContentTemplate = SelectTemplate(row), Margin = new Thickness(2) });
                }
            }
            SetValue(RowsProperty, grid);
        }

        private static void AddRow(System.Windows.Controls.Grid grid, FrameworkElement caption, FrameworkElement editor)
        {
            var index = grid.RowDefinitions.Count;
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            System.Windows.Controls.Grid.SetRow(caption, index);
            grid.Children.Add(caption);
            if (editor == null)
            {
                System.Windows.Controls.Grid.SetColumnSpan(caption, 2);
                return;
            }
            System.Windows.Controls.Grid.SetRow(editor, index);
            System.Windows.Controls.Grid.SetColumn(editor, 1);
            grid.Children.Add(editor);
        }

        /// <summary>The selector's template, else a matching definition's, else a check box, combo box or text box by the property's type.</summary>
        private DataTemplate SelectTemplate(RowData row)
        {
            var template = CellTemplateSelector?.SelectTemplate(row, this)
                ?? PropertyDefinitions.FirstOrDefault(d => d.ContentTemplate != null && d.Matches(row))?.ContentTemplate;
            if (template != null)
                return template;
            var value = new Binding(nameof(RowData.Value)) { Mode = row.IsReadOnly ? BindingMode.OneWay : BindingMode.TwoWay };
            FrameworkElementFactory editor;
            if (row.PropertyType == typeof(bool))
            {
                editor = new FrameworkElementFactory(typeof(CheckBox));
                editor.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, value);
                editor.SetValue(IsEnabledProperty, !row.IsReadOnly);
            }
            else if (row.PropertyType.IsEnum)
            {
                editor = new FrameworkElementFactory(typeof(ComboBox));
                editor.SetValue(ItemsControl.ItemsSourceProperty, Enum.GetValues(row.PropertyType));
                editor.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, value);
                editor.SetValue(IsEnabledProperty, !row.IsReadOnly);
            }
            else
            {
                editor = new FrameworkElementFactory(typeof(TextBox));
                editor.SetBinding(TextBox.TextProperty, value);
                editor.SetValue(TextBox.IsReadOnlyProperty, row.IsReadOnly);
            }
            return new DataTemplate { VisualTree = editor };
        }
    }
}
