using System.Windows;
using System.Windows.Controls;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Utils;
using DevExpress.Xpf.PropertyGrid;

namespace AlbeDor.UI.Desktop.WPF.Views.Blocks
{
    /// <summary>
    /// Picks the editor of a property grid row by the Control of its ControlDescription: the template
    /// named "{Control}Template" in the grid's resources. Rows without a description or without such a
    /// template get the grid's editor for the property's type.
    /// </summary>
    public class PropertyGridTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is RowData { Description: CustomPropertyDescriptor descriptor } && container is FrameworkElement element
                && descriptor.Attributes[typeof(ControlDescription)] is ControlDescription description)
            {
                return element.TryFindResource(description.Control + "Template") as DataTemplate;
            }
            return null;
        }
    }
}
