/*
 * Lists the lamps of the application repository, oldest DateAdded first.
 */
using System.Collections.Generic;
using System.Linq;
using AlbeDor.Core.Services.RepositoryManager;
using AlbeDor.Core.Services.RepositoryManager.Manager;
using AlbeDor.Model;
using AlbeDor.ViewModel.Services;

namespace AlbeDor.ViewModel.DialogWindows.AddEntityWindow.Repositories;

public class EquipRepositoryViewModel : BaseRepositoryViewModel
{
    private readonly IRepositoryDirectoryManager _appRepositoryManager;
    
    public EquipRepositoryViewModel(IInteractionService interactionService) : base(interactionService)
    {
        // Takes the application-wide repository manager rather than an injected one.
        _appRepositoryManager = LCApplication.Instance.AppRepositoryManager;
    }

    protected override IEnumerable<RepositoryItem> DoLoad()
    {
        // The query is deferred and runs when LoadRepository enumerates it.
        return _appRepositoryManager.GetRepositoryItems<RepositoryLamp>()
            .OrderBy(x => x.DateAdded);
    }
}
