/*
 * Turns a sequence of BaseButtonVM view models into real menu content for a ContextMenu or
 * MenuItem through the MenuItems attached property. Setting the property raises MenuItemsChanged,
 * which calls ConvertViewModelsToFrameworkElements and assigns the resulting Separator and
 * MenuItem list as ItemsSource. Each generated MenuItem gets the same attached property set to its
 * SubItems, so the conversion repeats down the whole submenu tree.
 */
using AlbeDor.ViewModel.MenuVM;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace AlbeDor.UI.Desktop.WPF.Behaviors
{
    class ContextMenuBehavior
    {
        /// <summary>
        /// MenuItemsChanged is the change callback; it acts only on ContextMenu and MenuItem
        /// targets, and any other element just stores the value.
        /// </summary>
        public static readonly DependencyProperty MenuItemsProperty =
            DependencyProperty.RegisterAttached(
                "MenuItems",
                typeof(IEnumerable<BaseButtonVM>),
                typeof(ContextMenuBehavior),
                new FrameworkPropertyMetadata(MenuItemsChanged)
            );
        public static IEnumerable<BaseButtonVM> GetMenuItems(DependencyObject element)
        {
            if (element is null)
                throw new ArgumentNullException(nameof(element));
            return element.GetValue(MenuItemsProperty) as IEnumerable<BaseButtonVM>;
        }
        public static void SetMenuItems(DependencyObject element, IEnumerable<BaseButtonVM> value)
        {
            if (element is null)
                throw new ArgumentNullException(nameof(element));
            element.SetValue(MenuItemsProperty, value);
        }

        private static void MenuItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var menu = d as ContextMenu;
            if (menu != null)
            {
                // The comparison is by reference, so a different collection instance holding the
                // same items still rebuilds the menu.
                if (e.OldValue != e.NewValue)
                    menu.ItemsSource = ConvertViewModelsToFrameworkElements(e.NewValue as IEnumerable<BaseButtonVM>);

                return;
            }

            var item = d as MenuItem;
            if (item != null)
            {
                if (e.OldValue != e.NewValue)
                    item.ItemsSource = ConvertViewModelsToFrameworkElements(e.NewValue as IEnumerable<BaseButtonVM>);
            }
        }

        private static IEnumerable<FrameworkElement> ConvertViewModelsToFrameworkElements(IEnumerable<BaseButtonVM> viewModels)
        {
            // A null sequence clears ItemsSource on the target instead of leaving the old items in
            // place.
            if (viewModels is null)
                return null;

            var items = new List<FrameworkElement>();
            // viewModels is non-null here; it is enumerated directly.
            foreach (var vm in viewModels)
            {
                // Separator view models become plain separators with no caption, command or
                // children.
                if (vm is SeparatorBaseButtonVM)
                {
                    items.Add(new System.Windows.Controls.Separator());
                    continue;
                }

                // ItemsSource first gets the raw SubItems. The SetMenuItems call that follows
                // fires MenuItemsChanged for this item, which replaces them with converted
                // elements. Null SubItems fires no change and leaves ItemsSource null.
                var item = new MenuItem
                {
                    Header = vm.Caption,
                    Command = vm.Command,
                    ItemsSource = vm.SubItems
                };

                //set the attached property so we can do this again for child menu items
                SetMenuItems(item, vm.SubItems);

                items.Add(item);
            }

            return items;
        }

    }
}
