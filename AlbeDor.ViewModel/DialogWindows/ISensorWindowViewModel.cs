/*
 * Sensor selector that also exposes a busy flag and its change event.
 */
using AlbeDor.ViewModel.Base;
using System;

namespace AlbeDor.ViewModel.DialogWindows;
public interface ISensorWindowViewModel : ISelectObject
{
    event EventHandler BusyChanged;

    bool IsBusy { get; }
}
