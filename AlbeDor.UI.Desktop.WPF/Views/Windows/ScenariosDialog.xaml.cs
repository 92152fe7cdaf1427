/*
 * Code-behind of the dialog marked with DialogOf for ScenariosDialogVM; both constructors pass
 * windowName to the base window.
 */
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.ViewModel.DialogWindows;
using System.Windows;

namespace AlbeDor.UI.Desktop.WPF.Views.Windows
{
    [DialogOf(typeof(ScenariosDialogVM))]
    public partial class EnableDisableScenarios
    {
        const string windowName = "EnableDisableScenarios";
        public EnableDisableScenarios():base(windowName)
        {
            InitializeComponent();
        }

        /// <summary>
        /// DataContext is assigned before InitializeComponent so bindings see it immediately.
        /// </summary>
        public EnableDisableScenarios(object dataContext):base(windowName)
        {
            DataContext = dataContext;
            InitializeComponent();
        }
    }
}
