/*
 * Modal window whose DialogOf attribute names UpdateWindowViewModel; the constructor passes its
 * class name to the base and loads the markup.
 */
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.ViewModel.DialogWindows;

namespace AlbeDor.UI.Desktop.WPF.Views.Windows
{
	[DialogOf(ViewModelType = typeof(UpdateWindowViewModel))]
	public partial class UpdateWindow : ModalWindow
	{
		public UpdateWindow() :
			base( nameof( UpdateWindow ) )
        {
			InitializeComponent();
		}
    }
}
