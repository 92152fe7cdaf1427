/*
 * Lists recently used luminaires from the RecentLuminaries setting, resolving each id through the
 * application repository cache and then the user repository cache.
 */
using System;
using System.Collections.Generic;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Core.Services.RepositoryManager;
using AlbeDor.Core.Services.RepositoryManager.Manager;
using AlbeDor.Model;
using AlbeDor.Model.Settings;
using AlbeDor.ViewModel.Services;

namespace AlbeDor.ViewModel.DialogWindows.AddEntityWindow.Repositories;

public class RecentRepositoryViewModel : BaseRepositoryViewModel
{
    private readonly ApplicationSettings applicationSettings;
    private readonly IRepositoryDirectoryManager _appRepositoryManager;
    private readonly IRepositoryDirectoryManager _userRepositoryManager;

    public RecentRepositoryViewModel(ISettingsService settingsService, IInteractionService interactionService) : base(interactionService)
    {
        applicationSettings = (ApplicationSettings)settingsService.GetSettings(SettingsType.Application);
        _appRepositoryManager = LCApplication.Instance.AppRepositoryManager;
        _userRepositoryManager = LCApplication.Instance.UserRepositoryManager;
    }

    protected override IEnumerable<RepositoryItem> DoLoad()
    {
        List<RepositoryItem> items = new List<RepositoryItem>();
        
        RepositoryItem item;

        IRepositoryDirectoryManager[] repositoryManagers = [_appRepositoryManager, _userRepositoryManager];
        
        // The order follows the stored list, and empty ids and ids missing from both caches are
        // skipped. An id that is not a GUID makes Guid.Parse throw FormatException.
        foreach (string itemId in applicationSettings.RecentLuminaries.Value)
        {
            if (string.IsNullOrEmpty(itemId))
            {
                continue;
            }

            foreach (var repositoryManager in repositoryManagers)
            {
                item = repositoryManager.GetRepositoryItemByIdFromCache(Guid.Parse(itemId));
                if (item != null)
                {
                    items.Add(item);
                    // Breaking here means the application item wins when both caches hold the id.
                    break;
                }
            }
        }
        
        return items;
    }
}
