using System.Windows;
using System.Windows.Controls;
using AlbeDor.ViewModel.Controls.TreeViewModel.Columns;

namespace AlbeDor.UI.Desktop.WPF.Helper;

/// <summary>
/// Picks the column template of a tree's ColumnsSource item by the name its ColumnViewModel
/// gives (DataTemplateName), looked up from the tree's resources up to the application's.
/// </summary>
public class ColumnTemplateSelector : DataTemplateSelector
{
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        if (item is ColumnViewModel column && container is FrameworkElement element)
            return element.TryFindResource(column.DataTemplateName) as DataTemplate;
        return base.SelectTemplate(item, container);
    }
}
