/*
 * A custom drop-down whose entries are buttons. Clicking an entry copies its Tag into
 * SelectedValue and closes the list, and clicking the label toggles the list open or shut.
 * DisplayText, ItemSource, SelectedValue and DisplayMemberPath are dependency properties so XAML
 * can bind to them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
namespace AlbeDor.UI.Desktop.WPF.Views.Controls;

public partial class ComboBoxEx
{
    public ComboBoxEx()
    {
        InitializeComponent();
        
    }
    /// <summary>
    /// The property is registered under the name "DisplayText", and bindings use that registered
    /// name rather than the field name.
    /// </summary>
    public static readonly DependencyProperty DisplayTextValueProperty=DependencyProperty.Register(
        nameof(DisplayText),
        typeof(String),
        typeof(ComboBoxEx));

    public String DisplayText
    {
        get => (String)GetValue(DisplayTextValueProperty);

        set => SetValue(DisplayTextValueProperty, value);
    }  
    
    public static readonly DependencyProperty ItemSourceProperty=DependencyProperty.Register(
        nameof(ItemSource),
        typeof(object),
        typeof(ComboBoxEx));

    public object ItemSource
    {
        get => GetValue(ItemSourceProperty);

        set => SetValue(ItemSourceProperty, value);
    }    
    
    public static readonly DependencyProperty SelectedValueProperty=DependencyProperty.Register(
        nameof(SelectedValue),
        typeof(String),
        typeof(ComboBoxEx));

    public String SelectedValue
    {
        get => (String)GetValue(SelectedValueProperty);

        set => SetValue(SelectedValueProperty, value);
    }
    
    public static readonly DependencyProperty DisplayMemberPathProperty=DependencyProperty.Register(
        nameof(DisplayMemberPath),
        typeof(String),
        typeof(ComboBoxEx));

    public String DisplayMemberPath
    {
        get => (String)GetValue(DisplayMemberPathProperty);

        set => SetValue(DisplayMemberPathProperty, value);
    }

    private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        if (!(sender is Button selectedItem))
            return;

        try
        {
            // A null Tag casts to null. A non-string Tag throws, and the exception is swallowed,
            // so SelectedValue keeps its old value while the list still closes.
            SelectedValue = (String)selectedItem.Tag;
        }
        catch (Exception)
        {
        }
        ComboBox.IsDropDownOpen = false;
    }

    private void ComboLabel_OnClick(object sender, RoutedEventArgs e)
    {
        // Flips the current state, so one click opens the list and the next closes it.
        ComboBox.IsDropDownOpen = !ComboBox.IsDropDownOpen;
    }
}
