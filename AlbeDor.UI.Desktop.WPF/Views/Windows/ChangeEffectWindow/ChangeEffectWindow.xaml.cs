/*
 * Modal dialog whose DialogOf attribute names ChangeEffectViewModel as its view model type. Each
 * time the dialog is activated, it scrolls the list box for the view model's selected effect
 * category so that the selected item is in view.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.ViewModel.DialogWindows.ChangeEffect;

namespace AlbeDor.UI.Desktop.WPF.Views.Windows.ChangeEffectWindow;

/// <summary>
/// ChangeEffectDialog.xaml 的交互逻辑
/// </summary>
[DialogOf( ViewModelType = typeof( ChangeEffectViewModel ) )]
public partial class ChangeEffectDialog : ModalWindow
{
    public ChangeEffectDialog() : base( nameof( ChangeEffectDialog ) )
    {
        InitializeComponent();
    }

    protected override void OnActivated( EventArgs e )
    {
        if( DataContext is ChangeEffectViewModel viewModel )
        {
            // Each category has its own list box. A category outside these three cases scrolls
            // nothing, and a DataContext of another type skips the step entirely, but base
            // activation still runs.
            switch (viewModel.SelectedCategory)
            {
                case EffectsCategoryEnum.Classic:
                    ClassicListBox.ScrollIntoView( viewModel.SelectedItem );
                    break;
                case EffectsCategoryEnum.StandardShaders:
                    StandardListBox.ScrollIntoView( viewModel.SelectedItem );
                    break;
                case EffectsCategoryEnum.UsersShaders:
                    UsersListBox.ScrollIntoView( viewModel.SelectedItem );
                    break;
            }
        }
        base.OnActivated( e );
    }
}
