/*
 * Describes columns for a DevExpress grid, one class per kind of column. Each concrete subclass
 * differs only in the data template name it returns. The abstract base holds the column settings.
 * Layout values are plain auto-properties, while the sort, filter and read-only settings are
 * stored through BindableBase's GetValue and SetValue. Those setters raise PropertyChanged when
 * the value changes, so a bound column follows later edits to them.
 */
using DevExpress.Mvvm;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using System.Windows;

namespace AlbeDor.ViewModel.Controls.TreeViewModel.Columns
{
    public class AddColumnViewModel : ColumnViewModel
    {
        public override string DataTemplateName => "AddColumnTemplate";
    }

    public class TextColumnViewModel : ColumnViewModel
    {
        public override string DataTemplateName => "DefaultColumnTemplate";
    }

    public class VisibleColumnViewModel : ColumnViewModel
    {
        public override string DataTemplateName => "VisibleColumnTemplate";
    }

    public class FreezeColumnViewModel : ColumnViewModel
    {
        public override string DataTemplateName => "FreezeColumnTemplate";
    }

    /// <summary>
    /// Concrete column kinds only supply DataTemplateName. All other settings live here.
    /// </summary>
    public abstract class ColumnViewModel : BindableBase
    {
        public abstract string DataTemplateName { get;}


        public string FieldName { get; set; }
        public string Header { get; set; }

        /// <summary>
        /// These three are plain auto-properties that raise no change notification. A change made
        /// after the column is bound is therefore not reported to the grid.
        /// </summary>
        public GridColumnWidth Width { get; set; }
        public HorizontalAlignment HeaderHorizontalAlignment { get; set; }
        public EditSettingsHorizontalAlignment CellContentHorizontalAlignment { get; set; }

        /// <summary>
        /// The value is stored by property name in BindableBase, which notifies only when the
        /// stored value actually changes.
        /// </summary>
        public bool ReadOnly { get => GetValue<bool>(nameof(ReadOnly)); set => SetValue<bool>(value, nameof(ReadOnly)); }

        public DevExpress.Utils.DefaultBoolean AllowSorting { get => GetValue<DevExpress.Utils.DefaultBoolean>(nameof(AllowSorting)); set => SetValue<DevExpress.Utils.DefaultBoolean>(value, nameof(AllowSorting)); }
        public bool ShowInColumnChooser { get => GetValue<bool>(nameof(ShowInColumnChooser)); set => SetValue<bool>(value, nameof(ShowInColumnChooser)); }
        public DevExpress.Data.ColumnSortOrder SortOrder { get => GetValue<DevExpress.Data.ColumnSortOrder>(nameof(SortOrder)); set => SetValue<DevExpress.Data.ColumnSortOrder>(value, nameof(SortOrder)); }
        public DevExpress.XtraGrid.ColumnSortMode SortMode { get => GetValue<DevExpress.XtraGrid.ColumnSortMode>(nameof(SortMode)); set => SetValue<DevExpress.XtraGrid.ColumnSortMode>(value, nameof(SortMode)); }
        public ColumnFilterMode FilterMode { get => GetValue<ColumnFilterMode>(nameof(FilterMode)); set => SetValue<ColumnFilterMode>(value, nameof(FilterMode)); }


    }
}
