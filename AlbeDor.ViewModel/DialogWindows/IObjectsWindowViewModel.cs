/*
 * Object selector that also exposes a busy flag and its change event.
 */
using System;

namespace AlbeDor.ViewModel.DialogWindows;
public interface IObjectsWindowViewModel : ISelectObject
{
    event EventHandler BusyChanged;

    bool IsBusy { get; }
}
