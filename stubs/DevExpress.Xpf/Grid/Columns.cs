// Plain stand-in for the DevExpress.Xpf.Grid columns (not served by any registry): thin WPF types
// that let the project's code compile and run; no vendor code. A column names a field of the row
// objects; the grids show it as a column of a WPF DataGrid.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.XtraGrid;

namespace DevExpress.Xpf.Grid
{
    public enum GridColumnUnitType
    {
        Auto,
        Pixel,
        Star
    }

    /// <summary>A column width: pixels, a share of the free width (star) or the content's width (auto).</summary>
    [TypeConverter(typeof(GridColumnWidthConverter))]
    public readonly struct GridColumnWidth
    {
        public GridColumnWidth(double value, GridColumnUnitType unitType)
        {
            Value = value;
            UnitType = unitType;
        }

        public GridColumnWidth(double pixels) : this(pixels, GridColumnUnitType.Pixel)
        {
        }

        public double Value { get; }
        public GridColumnUnitType UnitType { get; }

        public static implicit operator GridColumnWidth(double pixels) => new GridColumnWidth(pixels);

        public override string ToString() => UnitType switch
        {
            GridColumnUnitType.Auto => "Auto",
            GridColumnUnitType.Star => Value == 1 ? "*" : Value.ToString(CultureInfo.InvariantCulture) + "*",
            _ => Value.ToString(CultureInfo.InvariantCulture)
        };
    }

    /// <summary>Reads "120", "*", "2*" and "Auto" in XAML.</summary>
    public class GridColumnWidthConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) =>
            sourceType == typeof(string) || sourceType == typeof(double) || base.CanConvertFrom(context, sourceType);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is double d)
                return new GridColumnWidth(d);
            if (value is not string text)
                return base.ConvertFrom(context, culture, value);
            text = text.Trim();
            if (text.Equals("Auto", StringComparison.OrdinalIgnoreCase))
                return new GridColumnWidth(1, GridColumnUnitType.Auto);
            if (text.EndsWith("*", StringComparison.Ordinal))
            {
                var factor = text.Length == 1 ? 1 : double.Parse(text[..^1], CultureInfo.InvariantCulture);
                return new GridColumnWidth(factor, GridColumnUnitType.Star);
            }
            return new GridColumnWidth(double.Parse(text, CultureInfo.InvariantCulture));
        }
    }

    public enum ColumnFilterMode
    {
        Value,
        DisplayText
    }

    /// <summary>
    /// This stub offers only None, Count, Sum, Min, Max and Average, while the DevExpress
    /// SummaryItemType also has Custom.
    /// </summary>
    public enum SummaryItemType
    {
        None,
        Count,
        Sum,
        Min,
        Max,
        Average
    }

    /// <summary>
    /// What a column shows. Its DataContext is set to the column's item when it comes from a
    /// ColumnsSource, so its properties can be bound to a column view model.
    /// </summary>
    public abstract class ColumnBase : FrameworkContentElement
    {
        public static readonly DependencyProperty FieldNameProperty = Register(nameof(FieldName), typeof(string), null);
        public static readonly DependencyProperty HeaderProperty = Register(nameof(Header), typeof(object), null);
        public static readonly DependencyProperty HorizontalHeaderContentAlignmentProperty =
            Register(nameof(HorizontalHeaderContentAlignment), typeof(HorizontalAlignment), HorizontalAlignment.Left);
        public static readonly DependencyProperty WidthProperty =
            Register(nameof(Width), typeof(GridColumnWidth), new GridColumnWidth(1, GridColumnUnitType.Auto));
        public static readonly DependencyProperty VisibleProperty = Register(nameof(Visible), typeof(bool), true);
        public static readonly DependencyProperty ReadOnlyProperty = Register(nameof(ReadOnly), typeof(bool), false);
        public static readonly DependencyProperty AllowEditingProperty = Register(nameof(AllowEditing), typeof(DefaultBoolean), DefaultBoolean.Default);
        public static readonly DependencyProperty AllowSortingProperty = Register(nameof(AllowSorting), typeof(DefaultBoolean), DefaultBoolean.Default);
        public static readonly DependencyProperty ShowInColumnChooserProperty = Register(nameof(ShowInColumnChooser), typeof(bool), true);
        public static readonly DependencyProperty SortModeProperty = Register(nameof(SortMode), typeof(ColumnSortMode), ColumnSortMode.Default);
        public static readonly DependencyProperty SortOrderProperty = Register(nameof(SortOrder), typeof(ColumnSortOrder), ColumnSortOrder.None);
        public static readonly DependencyProperty FilterModeProperty = Register(nameof(FilterMode), typeof(ColumnFilterMode), ColumnFilterMode.Value);
        public static readonly DependencyProperty CellTemplateProperty = Register(nameof(CellTemplate), typeof(DataTemplate), null);
        public static readonly DependencyProperty EditSettingsProperty = Register(nameof(EditSettings), typeof(BaseEditSettings), null);

        private static DependencyProperty Register(string name, Type type, object defaultValue) =>
            DependencyProperty.Register(name, type, typeof(ColumnBase), new PropertyMetadata(defaultValue, OnColumnPropertyChanged));

        private static void OnColumnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) =>
            ((ColumnBase)d).Changed?.Invoke(d, EventArgs.Empty);

        /// <summary>Raised when a property changes, so the owning view rebuilds its columns.</summary>
        internal event EventHandler Changed;

        public string FieldName { get => (string)GetValue(FieldNameProperty); set => SetValue(FieldNameProperty, value); }
        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public HorizontalAlignment HorizontalHeaderContentAlignment
        {
            get => (HorizontalAlignment)GetValue(HorizontalHeaderContentAlignmentProperty);
            set => SetValue(HorizontalHeaderContentAlignmentProperty, value);
        }
        public GridColumnWidth Width { get => (GridColumnWidth)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
        public bool Visible { get => (bool)GetValue(VisibleProperty); set => SetValue(VisibleProperty, value); }
        public bool ReadOnly { get => (bool)GetValue(ReadOnlyProperty); set => SetValue(ReadOnlyProperty, value); }
        public DefaultBoolean AllowEditing { get => (DefaultBoolean)GetValue(AllowEditingProperty); set => SetValue(AllowEditingProperty, value); }
        public DefaultBoolean AllowSorting { get => (DefaultBoolean)GetValue(AllowSortingProperty); set => SetValue(AllowSortingProperty, value); }
        public bool ShowInColumnChooser { get => (bool)GetValue(ShowInColumnChooserProperty); set => SetValue(ShowInColumnChooserProperty, value); }
        public ColumnSortMode SortMode { get => (ColumnSortMode)GetValue(SortModeProperty); set => SetValue(SortModeProperty, value); }
        public ColumnSortOrder SortOrder { get => (ColumnSortOrder)GetValue(SortOrderProperty); set => SetValue(SortOrderProperty, value); }
        public ColumnFilterMode FilterMode { get => (ColumnFilterMode)GetValue(FilterModeProperty); set => SetValue(FilterModeProperty, value); }
        public DataTemplate CellTemplate { get => (DataTemplate)GetValue(CellTemplateProperty); set => SetValue(CellTemplateProperty, value); }
        public BaseEditSettings EditSettings { get => (BaseEditSettings)GetValue(EditSettingsProperty); set => SetValue(EditSettingsProperty, value); }

        private BindingBase _binding;

        /// <summary>The binding of the cell value, relative to the row object; FieldName when null.</summary>
        public BindingBase Binding
        {
            get => _binding;
            set
            {
                _binding = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public class GridColumn : ColumnBase
    {
    }

    public class TreeListColumn : ColumnBase
    {
    }

    public class GridColumnCollection : ObservableCollection<GridColumn>
    {
        public GridColumn this[string fieldName] => FindByField(this, fieldName);

        internal static T FindByField<T>(Collection<T> columns, string fieldName) where T : ColumnBase
        {
            foreach (var column in columns)
                if (column.FieldName == fieldName)
                    return column;
            return null;
        }
    }

    public class TreeListColumnCollection : ObservableCollection<TreeListColumn>
    {
        public TreeListColumn this[string fieldName] => GridColumnCollection.FindByField(this, fieldName);
    }

    /// <summary>A total shown under the rows when the view's ShowTotalSummary is set.</summary>
    public class GridSummaryItem : FrameworkContentElement
    {
        public static readonly DependencyProperty FieldNameProperty =
            DependencyProperty.Register(nameof(FieldName), typeof(string), typeof(GridSummaryItem));
        public static readonly DependencyProperty SummaryTypeProperty =
            DependencyProperty.Register(nameof(SummaryType), typeof(SummaryItemType), typeof(GridSummaryItem), new PropertyMetadata(SummaryItemType.None));
        public static readonly DependencyProperty DisplayFormatProperty =
            DependencyProperty.Register(nameof(DisplayFormat), typeof(string), typeof(GridSummaryItem));

        public string FieldName { get => (string)GetValue(FieldNameProperty); set => SetValue(FieldNameProperty, value); }
        public SummaryItemType SummaryType { get => (SummaryItemType)GetValue(SummaryTypeProperty); set => SetValue(SummaryTypeProperty, value); }
        public string DisplayFormat { get => (string)GetValue(DisplayFormatProperty); set => SetValue(DisplayFormatProperty, value); }
    }

    public class GridSummaryItemCollection : ObservableCollection<GridSummaryItem>
    {
    }
}
