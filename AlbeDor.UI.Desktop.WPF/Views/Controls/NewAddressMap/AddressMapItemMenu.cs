using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using AlbeDor.ViewModel.Controls.AddressMap;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls.NewAddressMap
{
    /// <summary>
    /// The small button on a map cell where several address ranges start. A click opens a menu
    /// with one entry per range (its Title); choosing one reports that range in SelectionChanged.
    /// </summary>
    public class AddressMapItemMenu : Button
    {
        public static readonly DependencyProperty AddressItemsProperty =
            DependencyProperty.Register(nameof(AddressItems), typeof(ObservableCollection<AddressMapData>), typeof(AddressMapItemMenu));

        public event Action<List<AddressMapData>> SelectionChanged;

        public AddressMapItemMenu()
        {
            Focusable = false;
            Padding = new Thickness(0);
            BorderThickness = new Thickness(0);
            Background = Brushes.Transparent;
            Content = new Path
            {
                Data = Geometry.Parse("M0,0 L8,0 L4,6Z"),
                Fill = Brushes.White,
                Stretch = Stretch.Uniform
            };
            ContextMenu = new ContextMenu { PlacementTarget = this };
            Click += OnClick;
        }

        public ObservableCollection<AddressMapData> AddressItems
        {
            get => (ObservableCollection<AddressMapData>)GetValue(AddressItemsProperty);
            set => SetValue(AddressItemsProperty, value);
        }

        private void OnClick(object sender, RoutedEventArgs e)
        {
            // The entries are rebuilt on every open, since the cell hands over a new list each time
            // the button is shown.
            ContextMenu.Items.Clear();
            if (AddressItems != null)
            {
                foreach (var item in AddressItems)
                {
                    var menuItem = new MenuItem { Header = item.Title };
                    menuItem.Click += (_, _) => SelectionChanged?.Invoke(new List<AddressMapData> { item });
                    ContextMenu.Items.Add(menuItem);
                }
            }
            ContextMenu.IsOpen = true;
        }
    }
}
