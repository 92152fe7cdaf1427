/*
 * User control that shows either an OK button or a start/stop button, chosen by its
 * ResultButtonState dependency property. It also commits the hex text field's binding when Enter
 * is pressed. The property's change callback and the constructor both call one static helper that
 * sets the visibility of the two buttons, so exactly one of them is visible at a time.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Editors;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls;
/// <summary>
/// ColorPickerWindow.xaml 的交互逻辑
/// </summary>
public partial class ColorPickerControl : UserControl
{
    #region Enum

    public enum ResultButtonStates
    {
        Ok,
        Start
    };

    #endregion

    #region Fields

    public static readonly DependencyProperty ResultButtonStateProperty = DependencyProperty.Register(
        nameof( ResultButtonState ), typeof( ResultButtonStates ), typeof( ColorPickerControl ),
        new FrameworkPropertyMetadata( OnResultButtonStateChanged ) );

    #endregion

    #region Constructors

    public ColorPickerControl()
    {
        InitializeComponent();
        ResultButtonState = ResultButtonStates.Ok;
        // Ok is the first enum member and so already the property's default, which means setting
        // it raises no change callback. This explicit call is what sets the buttons' visibility at
        // startup.
        ResultButtonStatesChanged( ResultButtonState, this );
    }

    #endregion

    #region Properties

    public ResultButtonStates ResultButtonState
    {
        get => (ResultButtonStates)GetValue( ResultButtonStateProperty );
        set => SetValue( ResultButtonStateProperty, value );
    }

    #endregion

    #region Methodes

    private static void OnResultButtonStateChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
        var resultButtonState = (ResultButtonStates)e.NewValue;
        var control = ( (ColorPickerControl) d );
        ResultButtonStatesChanged( resultButtonState, control );
    }

    /// <summary>
    /// Any state other than Start, including Ok, shows the OK button and collapses the start/stop
    /// button.
    /// </summary>
    private static void ResultButtonStatesChanged( ResultButtonStates resultButtonState, ColorPickerControl control )
    {
        if( resultButtonState == ResultButtonStates.Start )
        {
            control.StartStopButton.Visibility = Visibility.Visible;
            control.OkButton.Visibility = Visibility.Collapsed;
        }
        else
        {
            control.StartStopButton.Visibility = Visibility.Collapsed;
            control.OkButton.Visibility = Visibility.Visible;
        }
    }

    private void HexTextEditOnKeyDown( object sender, KeyEventArgs e )
    {
        if( e.Key == Key.Enter )
        {
            var bindingExpression = HexTextEdit.GetBindingExpression( System.Windows.Controls.TextBox.TextProperty );
            // Enter pushes the typed text to the bound source at once instead of waiting for the
            // binding's normal update trigger. SelectAll then lets the next entry overwrite the
            // text.
            bindingExpression?.UpdateSource();
            HexTextEdit.SelectAll();
        }
    }
#endregion
}
