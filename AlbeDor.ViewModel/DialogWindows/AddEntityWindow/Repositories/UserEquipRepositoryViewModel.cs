/*
 * Lists the lamps of the user repository, oldest DateAdded first, through the application-wide
 * user repository manager.
 */
using System.Collections.Generic;
using System.Linq;
using AlbeDor.Core.Services.RepositoryManager;
using AlbeDor.Model;
using AlbeDor.Core.Services.RepositoryManager.Manager;
using AlbeDor.ViewModel.Services;

namespace AlbeDor.ViewModel.DialogWindows.AddEntityWindow.Repositories;

public class UserEquipRepositoryViewModel : BaseRepositoryViewModel
{
    private readonly IRepositoryDirectoryManager _userRepositoryManager;
    
    public UserEquipRepositoryViewModel(IInteractionService interactionService) : base(interactionService)
    {
        _userRepositoryManager = LCApplication.Instance.UserRepositoryManager;
    }

    protected override IEnumerable<RepositoryItem> DoLoad()
    {
        // The query is deferred and runs when LoadRepository enumerates it.
        return _userRepositoryManager.GetRepositoryItems<RepositoryLamp>()
            .OrderBy(x => x.DateAdded);
    }
}
