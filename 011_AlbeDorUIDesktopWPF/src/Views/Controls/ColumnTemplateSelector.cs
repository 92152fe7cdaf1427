using System.Windows;
using System.Windows.Controls;
using AlbeDor.ViewModel.Controls.TreeViewModel.Columns;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls
{
    /// <summary>
    /// Picks the column template of a tree column view model by its DataTemplateName, looked up from
    /// the tree's resources (AddColumnTemplate, DefaultColumnTemplate, VisibleColumnTemplate,
    /// FreezeColumnTemplate).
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
}
