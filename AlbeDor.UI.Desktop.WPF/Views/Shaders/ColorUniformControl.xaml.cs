/*
 * User control with a Color dependency property, which defaults to white, and an
 * InteractionService dependency property. A click handler opens the service's color dialog, seeded
 * with the current red, green and blue values, and writes the chosen color back into Color.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using AlbeDor.CommonEntities.Color;
using AlbeDor.ViewModel.Services;

namespace AlbeDor.UI.Desktop.WPF.Views.Shaders;
/// <summary>
/// ColorUniformControl.xaml 的交互逻辑
/// </summary>
public partial class ColorUniformControl : UserControl
{
    public static readonly DependencyProperty InteractionServiceProperty = DependencyProperty.Register
    (
        nameof( InteractionService ), typeof( IInteractionService ), typeof( ColorUniformControl )
    );
    public static readonly DependencyProperty ColorProperty = DependencyProperty.Register
    (
        nameof( Color ), typeof( System.Windows.Media.Color ), typeof( ColorUniformControl ), new PropertyMetadata( System.Windows.Media.Colors.White )
    );

    public IInteractionService InteractionService 
    { 
        get => (IInteractionService)GetValue( InteractionServiceProperty );
        set => SetValue( InteractionServiceProperty, value );
    }

    public System.Windows.Media.Color Color 
    { 
        get => (System.Windows.Media.Color)GetValue( ColorProperty );
        set => SetValue( ColorProperty, value );
    }

    public ColorUniformControl()
    {
        InitializeComponent();
    }

    private void OnColorChangeClick( object sender, RoutedEventArgs e )
    {
        // Nothing happens when no InteractionService is set. Alpha is not passed to the dialog,
        // and FromRgb always produces a fully opaque color, so any transparency in Color is
        // replaced after a pick.
        InteractionService?.ShowSetColorDialog( new CompositeColor( Color.R, Color.G, Color.B ), false, false , 
            color =>
            {
                Color = System.Windows.Media.Color.FromRgb( color.Red, color.Green, color.Blue );
            } );
    }
}
