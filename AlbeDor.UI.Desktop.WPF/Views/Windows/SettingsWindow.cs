/*
 * Modal settings dialog whose DialogOf attribute names SettingsDialogVM as its view model type. It
 * can be built with or without a data context supplied by the caller.
 */
using System.Windows;
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.UI.Desktop.WPF.Views.Windows;
using AlbeDor.ViewModel.DialogWindows.Settings;

namespace AlbeDor.UI.Desktop.WPF.Views.Windows
{
    [DialogOf( ViewModelType = typeof( SettingsDialogVM ) )]
    public partial class SettingsWindow : ModalWindow
    {
        private const string blockName = nameof( SettingsWindow );

        public SettingsWindow() : base( blockName )
        {
            InitializeComponent();
        }
        public SettingsWindow( object dataContext ) : base( blockName )
        {
            // The data context is assigned before InitializeComponent, so bindings created while
            // the markup loads already see it.
            this.DataContext = dataContext;
            this.InitializeComponent();
        }
    }
}
