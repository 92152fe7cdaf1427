/*
 * Registers the view factories for the confirm dialog and source editor view models, so the
 * locator can build a fresh control for each when asked.
 */
using Avalonia.Controls;
using DialogHostAvalonia;
using AlbeDor.ShaderEditor.Services.Dialogs.ConfirmDialogs;
using AlbeDor.ShaderEditor.ViewModels;
using AlbeDor.ShaderEditor.Views.Controls;

namespace AlbeDor.ShaderEditor.ViewLocator;

public class DefaultViewRegistrator : IViewRegistrator
{
    public void RegisterViews(IStaticViewLocator viewLocator)
    {
        viewLocator.AddView<ConfirmYesNoCancelViewModel>(() => new ConfirmYesNoCancel());
        viewLocator.AddView<SourceCodeViewModel>(() => new SourceEditorControl());
    }
}
