/*
 * Code-behind for a DevExpress grid view of repository items. The constructor localizes the total
 * summary. The grid event handlers trim the filter popup's condition list, suppress the column
 * header menu, and best-fit every visible column when the view loads or its data context changes.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using AlbeDor.UI.Strings;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls;

public partial class RepositoryView
{
    public static readonly DependencyProperty IsSearchInRepositoryProperty =
        DependencyProperty.Register(nameof(IsSearchInRepository), typeof(bool), typeof(RepositoryView), new PropertyMetadata(false));

    public bool IsSearchInRepository
    {
        get => (bool)GetValue(IsSearchInRepositoryProperty);
        set => SetValue(IsSearchInRepositoryProperty, value);
    }

    public static readonly DependencyProperty ColumnsVisibilityProperty =
        DependencyProperty.Register(nameof(ColumnsVisibility), typeof(string), typeof(RepositoryView), new PropertyMetadata(string.Empty));

    public string ColumnsVisibility
    {
        get => (string)GetValue(ColumnsVisibilityProperty);
        set => SetValue(ColumnsVisibilityProperty, value);
    }

    public RepositoryView()
    {
        InitializeComponent();
        // The doubled braces leave a literal {0} placeholder that the grid fills with its count.
        // Index 0 requires at least one total summary defined in the XAML.
        RepoGrid.TotalSummary[0].DisplayFormat = $"{AlbeDor.UI.Strings.Resources.Total}: {{0}}";
    }

    //隐藏单元格编辑弹窗内的公式条件（防止条件中含有图片引起的程序卡死）
    private void DataViewBase_OnShowFilterPopup(object sender, FilterPopupEventArgs e)
    {
        // The list is rebuilt rather than edited, and the cast below requires ItemsSource to be a
        // List<object>.
        var items = new List<object>();

        if (e.ComboBoxEdit is null)
        {
            return;
        }

        foreach (var item in (List<object>)e.ComboBoxEdit.ItemsSource)
        {
            if (item is CustomComboBoxItem customComboBoxItem)
            {
                // Only items whose EditValue is itself a CustomComboBoxItem wrapping a
                // UnaryOperator or FunctionOperator are dropped; all other items are kept in
                // order.
                var editValue = customComboBoxItem.EditValue as CustomComboBoxItem;

                if (editValue is not null)
                {
                    if (editValue.EditValue is UnaryOperator or FunctionOperator)
                    {
                        continue;
                    }
                }
            }

            items.Add(item);
        }

        e.ComboBoxEdit.ItemsSource = items;
        // Marks the popup as handled once the filtered list is in place.
        e.Handled = true;
    }

    private void DataViewBase_OnShowGridMenu(object sender, GridMenuEventArgs e)
    {
        // Suppresses the context menu only for column headers; other grid menus still open.
        if (e.MenuType == GridMenuType.Column)
        {
            e.Handled = true;
        }
    }

    private void FrameworkElement_OnLoaded(object sender, RoutedEventArgs e)
    {
        if (sender is TableView view)
        {
            foreach (var column in view.VisibleColumns)
            {
                // Sizes each visible column to fit its content.
                view.BestFitColumn(column);
            }
        }
    }

    private void TableView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // The load handler does not read its event arguments, so null is passed to rerun the
        // best-fit after new data arrives.
        FrameworkElement_OnLoaded(sender, null);
    }
}
