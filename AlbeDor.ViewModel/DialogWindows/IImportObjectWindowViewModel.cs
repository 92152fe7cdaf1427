/*
 * Object-import selector. It adds a busy state, the current file, unselecting, and a file-tree
 * selection handler that returns a flag.
 */
using System;

namespace AlbeDor.ViewModel.DialogWindows;
public interface IImportObjectWindowViewModel : ISelectObject
{
    event EventHandler BusyChanged;

    bool IsBusy { get; }

    string CurrentFile { get; set; }

    void UnselectItem();

    bool NewFileTreeOnSelectedChanged(string fullName);
}
