/*
 * User control with a WaitMessage dependency property. Every change to WaitMessage is copied into
 * the waitIndicator element's Content, so setting or binding WaitMessage updates the text the
 * indicator shows.
 */
using System.Windows;
using System.Windows.Controls;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls
{
    public partial class BusyIndicator : UserControl
    {
        public BusyIndicator()
        {
            InitializeComponent();    
        }

        public static readonly DependencyProperty WaitMessageProperty = DependencyProperty.
            Register( nameof( WaitMessage ), typeof( string ), typeof( BusyIndicator ),
                new FrameworkPropertyMetadata( OnWaitMessageChanged ) );
        public string WaitMessage { get => (string)GetValue( WaitMessageProperty ); set => SetValue( WaitMessageProperty, value ); }

        private static void OnWaitMessageChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var busyIndicator = (BusyIndicator)d;
            // Content is written only here. The callback runs only when WaitMessage changes away
            // from its null default, so nothing is shown by this code until the property is first
            // set.
            busyIndicator.waitIndicator.Content = (string)e.NewValue;
        }
    }
}
