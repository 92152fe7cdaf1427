/*
 * Lists the luminaires whose ids are stored in the favourites setting. Each id is looked up in the
 * cached application repository first and in the user repository second.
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

public class FavouritesRepositoryViewModel : BaseRepositoryViewModel
{
    private readonly ApplicationSettings applicationSettings;
    private readonly IRepositoryDirectoryManager _appRepositoryManager;
    private readonly IRepositoryDirectoryManager _userRepositoryManager;
    
    public FavouritesRepositoryViewModel(ISettingsService settingsService, IInteractionService interactionService) : base(interactionService)
    {
        applicationSettings = (ApplicationSettings)settingsService.GetSettings(SettingsType.Application);
        _appRepositoryManager = LCApplication.Instance.AppRepositoryManager;
        _userRepositoryManager = LCApplication.Instance.UserRepositoryManager;
    }

    protected override IEnumerable<RepositoryItem> DoLoad()
    {
        var favouriteItems = new List<RepositoryItem>();

        // Missing settings or a missing favourites list give an empty result rather than an error.
        if (applicationSettings == null || applicationSettings.FavouritesLuminaries == null)
        {
            return favouriteItems;
        }

        var repositoryManagers = new[] { _appRepositoryManager, _userRepositoryManager };

        // The result follows the order of the stored ids. An id found in neither cache is skipped,
        // and a repeated id appears twice. An id that is not a GUID makes Guid.Parse throw
        // FormatException.
        foreach (var itemId in applicationSettings.FavouritesLuminaries.Value)
        {
            if (string.IsNullOrEmpty(itemId))
            {
                continue;
            }

            foreach (var repositoryManager in repositoryManagers)
            {
                var item = repositoryManager.GetRepositoryItemByIdFromCache(Guid.Parse(itemId));
                if (item != null)
                {
                    favouriteItems.Add(item);
                    // The first match wins, so an id present in both caches yields the application
                    // item.
                    break;
                }
            }
        }

        return favouriteItems;
    }
}
