/*
 * Lists the repository items behind the lamps placed in the main scene, using the RepositoryItemId
 * of each LCLamp in the Default logical tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlbeDor.Core.Services.RepositoryManager;
using AlbeDor.Model;
using AlbeDor.Core.Services.RepositoryManager.Manager;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.LT;
using AlbeDor.ViewModel.Services;

namespace AlbeDor.ViewModel.DialogWindows.AddEntityWindow.Repositories;

public class OnSceneRepositoryViewModel : BaseRepositoryViewModel
{
    private readonly ISceneManager _sceneManager;
    
    private readonly IRepositoryDirectoryManager _appRepositoryManager;
    private readonly IRepositoryDirectoryManager _userRepositoryManager;
    
    public OnSceneRepositoryViewModel(IInteractionService interactionService,
        ILogicalTreeService logicalTreeService) : base(interactionService)
    {
        _sceneManager = logicalTreeService.GetLogicalTree(LogicalTreeType.Default);
        _appRepositoryManager = LCApplication.Instance.AppRepositoryManager;
        _userRepositoryManager = LCApplication.Instance.UserRepositoryManager;
    }

    protected override IEnumerable<RepositoryItem> DoLoad()
    {
        List<RepositoryItem> itemsOnScene = [];
        
        // Distinct keeps first-occurrence order, so each item appears once, in the order its first
        // lamp is returned, however many copies are placed.
        IEnumerable<string> repositoryItemIds = _sceneManager
            .GetPrimitives<LCLamp>()
            .Select(x => x.RepositoryItemId)
            .Distinct();

        IRepositoryDirectoryManager[] repositoryManagers = [_appRepositoryManager, _userRepositoryManager];

        // Lamps without a repository id are skipped, and ids found in neither cache are dropped.
        // The application repository is searched before the user one, and an id that is not a GUID
        // makes Guid.Parse throw FormatException.
        foreach (string itemId in repositoryItemIds.Where(x => !string.IsNullOrEmpty(x)))
        {
            foreach (var repositoryManager in repositoryManagers)
            {
                RepositoryItem item =
                    repositoryManager.GetRepositoryItemByIdFromCache(Guid.Parse(itemId));
                
                if (item != null)
                {
                    itemsOnScene.Add(item);
                    break;
                }
            }
        }

        return itemsOnScene;
    }
}
