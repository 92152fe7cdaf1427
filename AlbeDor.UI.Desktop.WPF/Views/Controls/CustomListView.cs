/*
 * Provides a list view that two-way binds each item container's selection to the data item's
 * IsSelected property and selects an item as soon as the mouse enters it. Hovering therefore
 * changes the selection and writes it back to the bound item.
 */
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls
{
    public class CustomListView:ListView
    {
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var listItem = element as ListViewItem;

            Binding b = new Binding()
            {
                Mode = BindingMode.TwoWay,
                Source = item,
                Path = new PropertyPath("IsSelected")
            };

            // Because the binding is two-way, selection changes made through the container flow
            // back to the item's IsSelected property.
            listItem.SetBinding(ListBoxItem.IsSelectedProperty, b);

            listItem.MouseEnter += ListItem_MouseEnter;
        }

        private void ListItem_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var listItem = sender as ListViewItem;
            if (listItem == null) return;

            // Selection changed here passes through the two-way binding to the data item.
            listItem.IsSelected = true;
        }
    }
}
