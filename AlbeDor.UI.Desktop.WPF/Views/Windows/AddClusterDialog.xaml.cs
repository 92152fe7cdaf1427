/*
 * Shows a modal dialog for AddClusterDialogVM. When its data context changes, the window's
 * visibility and dialog result are bound to properties of the view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;

using AlbeDor.CommonEntities.Attributes;
using AlbeDor.UI.Desktop.WPF.Views.Controls;
using AlbeDor.ViewModel.DialogWindows;


namespace AlbeDor.UI.Desktop.WPF.Views.Windows
{
    [DialogOf(ViewModelType = typeof(AddClusterDialogVM))]
    public partial class AddClusterDialog : ModalWindow
    {
        const string blockName = nameof(AddClusterDialog);
        public AddClusterDialog() :base(blockName)
        {
            InitializeComponent();
        }
        /// <summary>
        /// Does nothing when the same object is passed again. The context is cleared before the new
        /// one is assigned. nameof yields "IsVisible" and "DialogResult", so the view model must
        /// expose properties with those names. Visibility is two-way and updates on every change;
        /// the dialog result uses the default binding mode.
        /// </summary>
        public override void SetDataContext(object dataContext)
        {
            if (DataContext != dataContext)
            {
                DataContext = null;
                DataContext = dataContext;
                this.SetBinding(ModalWindow.IsVisibilityProperty,
                    new Binding
                    {
                        Source = DataContext,
                        Path = new PropertyPath(nameof(IsVisible)),
                        Mode = BindingMode.TwoWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    });
                this.SetBinding(ModalWindow.LCDialogResultProperty,
                    new Binding
                    {
                        Source = DataContext,
                        Path = new PropertyPath(nameof(DialogResult)),
                    });
            }
        }
    }
}
