// Plain stand-in for the DevExpress.Xpf.Editors list editors (not served by any registry): thin WPF
// types that let the project's code compile and run; no vendor code. The list is shown in a WPF
// ComboBox (or, with CheckedComboBoxStyleSettings, a multi-select ListBox); EditValue is the chosen
// item's ValueMember (the item itself without one), or the list of them.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DevExpress.Xpf.Editors
{
    public abstract class LookUpEditBase : PopupBaseEdit
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(object),
            typeof(LookUpEditBase), new PropertyMetadata(null, (d, e) => ((LookUpEditBase)d).ShowEditValue()));
        public static readonly DependencyProperty DisplayMemberProperty = DependencyProperty.Register(nameof(DisplayMember), typeof(string),
            typeof(LookUpEditBase));
        public static readonly DependencyProperty ValueMemberProperty = DependencyProperty.Register(nameof(ValueMember), typeof(string),
            typeof(LookUpEditBase), new PropertyMetadata(null, (d, e) => ((LookUpEditBase)d).ShowEditValue()));
        public static readonly DependencyProperty IsTextEditableProperty = DependencyProperty.Register(nameof(IsTextEditable), typeof(bool),
            typeof(LookUpEditBase), new PropertyMetadata(true));
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register(nameof(ItemTemplate), typeof(DataTemplate),
            typeof(LookUpEditBase));
        public static readonly DependencyProperty StyleSettingsProperty = DependencyProperty.Register(nameof(StyleSettings),
            typeof(BaseEditStyleSettings), typeof(LookUpEditBase), new PropertyMetadata(null, (d, e) => ((LookUpEditBase)d).ShowEditValue()));
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(nameof(SelectedItem), typeof(object),
            typeof(LookUpEditBase), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((LookUpEditBase)d).OnSelectedItemChanged(e.NewValue)));

        private bool _showing;

        static LookUpEditBase()
        {
            var grid = new FrameworkElementFactory(typeof(System.Windows.Controls.Grid));
            var combo = new FrameworkElementFactory(typeof(ComboBox), "PART_Combo");
            combo.SetBinding(ItemsControl.ItemsSourceProperty, Self(ItemsSourceProperty));
            combo.SetBinding(ItemsControl.DisplayMemberPathProperty, Self(DisplayMemberProperty));
            combo.SetBinding(ItemsControl.ItemTemplateProperty, Self(ItemTemplateProperty));
            combo.SetBinding(ComboBox.IsEditableProperty, Self(IsTextEditableProperty));
            combo.SetBinding(ComboBox.IsReadOnlyProperty, Self(IsReadOnlyProperty));
            combo.SetBinding(HorizontalContentAlignmentProperty, Self(HorizontalContentAlignmentProperty));
            grid.AppendChild(combo);
            // With CheckedComboBoxStyleSettings, this stub hides the combo and shows this
            // multi-select ListBox in its place, always open. DevExpress instead shows a drop-down
            // with check boxes.
            var list = new FrameworkElementFactory(typeof(ListBox), "PART_List");
            list.SetValue(ListBox.SelectionModeProperty, SelectionMode.Multiple);
            list.SetValue(VisibilityProperty, Visibility.Collapsed);
            list.SetBinding(ItemsControl.ItemsSourceProperty, Self(ItemsSourceProperty));
            list.SetBinding(ItemsControl.DisplayMemberPathProperty, Self(DisplayMemberProperty));
            list.SetBinding(ItemsControl.ItemTemplateProperty, Self(ItemTemplateProperty));
            grid.AppendChild(list);
            TemplateProperty.OverrideMetadata(typeof(LookUpEditBase),
                new FrameworkPropertyMetadata(new ControlTemplate(typeof(LookUpEditBase)) { VisualTree = grid }));
        }

        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public string DisplayMember { get => (string)GetValue(DisplayMemberProperty); set => SetValue(DisplayMemberProperty, value); }
        public string ValueMember { get => (string)GetValue(ValueMemberProperty); set => SetValue(ValueMemberProperty, value); }
        public bool IsTextEditable { get => (bool)GetValue(IsTextEditableProperty); set => SetValue(IsTextEditableProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public BaseEditStyleSettings StyleSettings { get => (BaseEditStyleSettings)GetValue(StyleSettingsProperty); set => SetValue(StyleSettingsProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }

        private ComboBox Combo => GetTemplateChild("PART_Combo") as ComboBox;
        private ListBox List => GetTemplateChild("PART_List") as ListBox;
        private bool IsMultiSelect => StyleSettings is CheckedComboBoxStyleSettings;

        public override void OnApplyTemplate()
        {
            if (Combo != null)
                Combo.SelectionChanged -= OnListSelectionChanged;
            if (List != null)
                List.SelectionChanged -= OnListSelectionChanged;
            base.OnApplyTemplate();
            if (Combo != null)
                Combo.SelectionChanged += OnListSelectionChanged;
            if (List != null)
                List.SelectionChanged += OnListSelectionChanged;
            ShowEditValue();
        }

        protected override void OnEditValueChanged(object oldValue, object newValue)
        {
            base.OnEditValueChanged(oldValue, newValue);
            ShowEditValue();
        }

        /// <summary>The value EditValue takes for an item: its ValueMember, or the item.</summary>
        private object ValueOf(object item)
        {
            if (item == null || string.IsNullOrEmpty(ValueMember))
                return item;
            return TypeDescriptor.GetProperties(item)[ValueMember]?.GetValue(item);
        }

        private IEnumerable<object> Items => (ItemsSource as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>();

        /// <summary>Selects in the list the items that EditValue names.</summary>
        private void ShowEditValue()
        {
            var combo = Combo;
            var list = List;
            if (combo == null || list == null || _showing)
                return;
            _showing = true;
            try
            {
                combo.Visibility = IsMultiSelect ? Visibility.Collapsed : Visibility.Visible;
                list.Visibility = IsMultiSelect ? Visibility.Visible : Visibility.Collapsed;
                if (IsMultiSelect)
                {
                    var values = (EditValue as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
                    list.SelectedItems.Clear();
                    foreach (var item in Items.Where(i => values.Contains(ValueOf(i))))
                        list.SelectedItems.Add(item);
                }
                else
                {
                    var item = Items.FirstOrDefault(i => Equals(ValueOf(i), EditValue));
                    combo.SelectedItem = item;
                    SelectedItem = item;
                }
            }
            finally
            {
                _showing = false;
            }
        }

        private void OnListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_showing)
                return;
            _showing = true;
            try
            {
                if (IsMultiSelect)
                {
                    var selected = List.SelectedItems.Cast<object>().ToList();
                    EditValue = Items.Where(selected.Contains).Select(ValueOf).ToList();
                }
                else
                {
                    SelectedItem = Combo.SelectedItem;
                    EditValue = ValueOf(Combo.SelectedItem);
                }
            }
            finally
            {
                _showing = false;
            }
        }

        private void OnSelectedItemChanged(object item)
        {
            if (!_showing && !IsMultiSelect)
                EditValue = ValueOf(item);
        }
    }

    public class ComboBoxEdit : LookUpEditBase
    {
    }
}

namespace DevExpress.Xpf.Grid.LookUp
{
    /// <summary>A list editor; the grid drop-down is shown as a plain list here.</summary>
    public class LookUpEdit : DevExpress.Xpf.Editors.LookUpEditBase
    {
    }
}

namespace DevExpress.Xpf.Editors.Settings
{
    public enum EditSettingsHorizontalAlignment
    {
        Default,
        Left,
        Right,
        Center,
        Stretch
    }

    /// <summary>How a column's cells show their values.</summary>
    public class BaseEditSettings : DependencyObject
    {
        public static readonly DependencyProperty HorizontalContentAlignmentProperty = DependencyProperty.Register(nameof(HorizontalContentAlignment),
            typeof(EditSettingsHorizontalAlignment), typeof(BaseEditSettings), new PropertyMetadata(EditSettingsHorizontalAlignment.Default));

        public EditSettingsHorizontalAlignment HorizontalContentAlignment
        {
            get => (EditSettingsHorizontalAlignment)GetValue(HorizontalContentAlignmentProperty);
            set => SetValue(HorizontalContentAlignmentProperty, value);
        }
    }

    public class TextEditSettings : BaseEditSettings
    {
    }
}
