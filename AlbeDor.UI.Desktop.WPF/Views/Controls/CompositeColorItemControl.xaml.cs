/*
 * Shows one nullable RGB color with a clickable swatch and an optional add button, and hands both
 * clicks to bound commands. A swatch click passes the current Color, which may be null, as the
 * command parameter. An add click passes null. The add button starts collapsed and is shown only
 * when AddColorVisibility is set.
 */
using AlbeDor.CommonEntities.Color;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls;

public partial class CompositeColorItemControl 
{
    /// <summary>
    /// Defaults to null, meaning no color is assigned.
    /// </summary>
    public static readonly DependencyProperty ColorProperty=DependencyProperty.Register(
        nameof(Color),typeof(RGB?),typeof(CompositeColorItemControl),
        new FrameworkPropertyMetadata(null)
    );

    public RGB? Color
    {
        get => ((RGB?)GetValue(ColorProperty));
        set => SetValue(ColorProperty, value);
    }

    public static readonly DependencyProperty ColorClickedCommandProperty =DependencyProperty.Register(
        nameof(ColorClickedCommand),typeof(ICommand),typeof(CompositeColorItemControl),
        new FrameworkPropertyMetadata(null)
    );  
    
    public ICommand ColorClickedCommand
    {
        get => (ICommand)GetValue(ColorClickedCommandProperty);
        set => SetValue(ColorClickedCommandProperty, value);
    }
    
    public static readonly DependencyProperty AddColorClickedCommandProperty =DependencyProperty.Register(
        nameof(AddColorClickedCommand),typeof(ICommand),typeof(CompositeColorItemControl),
        new FrameworkPropertyMetadata(null)
    );  
        
    public ICommand AddColorClickedCommand
    {
        get => (ICommand)GetValue(AddColorClickedCommandProperty);
        set => SetValue(AddColorClickedCommandProperty, value);
    }
    
    /// <summary>
    /// The add button is hidden unless a caller shows it.
    /// </summary>
    public static readonly DependencyProperty AddColorVisibilityProperty =DependencyProperty.Register(
        nameof(AddColorVisibility),typeof(Visibility),typeof(CompositeColorItemControl),
        new FrameworkPropertyMetadata(Visibility.Collapsed)
    );  
        
    public Visibility AddColorVisibility
    {
        get => (Visibility)GetValue(AddColorVisibilityProperty);
        set => SetValue(AddColorVisibilityProperty, value);
    }
    
    public CompositeColorItemControl()
    {
        InitializeComponent();
    }

    private void AddBtn_OnClick(object sender, RoutedEventArgs e)
    {
        // Executes without a null check, so AddColorClickedCommand must be bound before the add
        // button can be clicked.
        AddColorClickedCommand.Execute(null);
    }

    private void ColorRectangle_OnClick(object sender, RoutedEventArgs e)
    {
        // Same precondition as the add button: ColorClickedCommand must be bound. The parameter is
        // the boxed nullable color.
        ColorClickedCommand.Execute(Color);
    }
}
