// Stand-in for ReactiveUI.Avalonia (served only for Avalonia 12): on Avalonia 11 the same control
// comes from Avalonia.ReactiveUI, which does the work (ViewModel property, WhenActivated).
namespace ReactiveUI.Avalonia;

public class ReactiveUserControl<TViewModel> : global::Avalonia.ReactiveUI.ReactiveUserControl<TViewModel>
    where TViewModel : class
{
}
