/*
 * Contract for a repository browser view model. It holds source items, a full object, single and
 * multiple selection, an ItemType filter, busy state and column names. It also has methods to
 * filter by category or series, reload or update the list, add items at the end or the start, and
 * remove a recent entry.
 */
using AlbeDor.Core.Services.RepositoryManager;
using AlbeDor.Model.Entities.Drawable.SceneEntityData;
using AlbeDor.Model.Settings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Controls;
using AlbeDor.ViewModel.DialogWindows.AddEntityWindow.Repositories;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace AlbeDor.ViewModel.DialogWindows;

public interface IRepositoryViewModel
{
    event EventHandler BusyChanged;
    ApplicationSettings ApplicationSettings { get; set; }
    ObservableCollection<RepositoryItemVM> SourceItems { get; set; }
    SaveLoadDto FullObject { get; set; }
    RepositoryItemVM SelectedItem { get; set; }
    ObservableCollection<RepositoryItemVM> SelectedItems { get; set; }
    ItemType Filter { get; set; }
    bool IsBusy { get; set; }
    string ColumnNames { get; set; }
    event EventHandler SelectionChanged;
    /// <summary>
    /// Unlike the category repository contract, selection changes here arrive as a plain Action
    /// carrying a List, not as an EventHandler.
    /// </summary>
    event Action<List<RepositoryItemVM>> SelectedItemsChanged;
    void FullFilterByCategories();
    void FullFilterBySeries();
    void ReloadSourceItems();
    void AddItem(RepositoryItemVM repositoryItemVM);
    void AddToStart(RepositoryItemVM repositoryItemVM);
    void UpdateSourceItems();

    void DeleteFromRecent(RepositoryItem repositoryItem);
}
