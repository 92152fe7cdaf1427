/*
 * Common ReactiveObject base giving view models property-change notification.
 */
using ReactiveUI;

namespace AlbeDor.ShaderEditor.ViewModels;

public class ViewModelBase : ReactiveObject
{
}
