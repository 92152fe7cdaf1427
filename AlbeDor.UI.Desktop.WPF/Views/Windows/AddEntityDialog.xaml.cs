/*
 * Shows a modal dialog for AddEntityDialogVM that limits its own size to the screen it is on
 * whenever its visibility changes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using AlbeDor.CommonEntities.Attributes;
using AlbeDor.ViewModel.DialogWindows;

namespace AlbeDor.UI.Desktop.WPF.Views.Windows
{
    /// <summary>
    /// Логика взаимодействия для AddEntityDialog.xaml
    /// </summary>
    [DialogOf(ViewModelType = typeof(AddEntityDialogVM))]
    public partial class AddEntityDialog : ModalWindow
    {
        const string blockName = nameof(AddEntityDialog);
        public AddEntityDialog() : base(blockName)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Caps each dimension at 80% of the bounds of the screen returned by CurrentScreen; a 1000
        /// px height on a 1080 px screen becomes 864. Smaller sizes are kept.
        /// </summary>
        private void AddEntityDialog_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var curScreen = this.CurrentScreen();
            Height = Math.Min(Height, curScreen.Bounds.Height * 0.8);
            Width = Math.Min(Width, curScreen.Bounds.Width * 0.8);
        }
    }
}
