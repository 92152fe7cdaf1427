/*
 * Luminary selector with three repository view models (general, custom and recent) and a selected
 * tab index. It also has a busy state and AddToRecent, which takes an item id.
 */
using System;

namespace AlbeDor.ViewModel.DialogWindows;
public interface ILuminaryWindowViewModel: ISelectObject
{
    int SelectedTabIndex { get; set; }
    IRepositoryViewModel RepositoryVM { get; set; }
    IRepositoryViewModel CustomLuminariesRepositoryVM { get; set; } 
    IRepositoryViewModel RecentRepositoryVM { get; set; }


    event EventHandler BusyChanged;

    bool IsBusy { get; }

    void AddToRecent(string id);
}
