/*
 * Base for the category lists of the add-entity dialog. A subclass supplies repository items
 * through DoLoad, and LoadRepository wraps them as RepositoryItemVM into SourceItems. The
 * selection properties raise events for whatever shows the chosen item. SearchString and
 * FilterCriteria are only stored and announced; nothing here filters SourceItems with them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using NLog;
using AlbeDor.Core.Services.RepositoryManager.Exceptions;
using AlbeDor.Core.Services.RepositoryManager;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Controls;
using AlbeDor.ViewModel.Services;

namespace AlbeDor.ViewModel.DialogWindows.AddEntityWindow.Repositories;

public abstract class BaseRepositoryViewModel : BusyViewModel, ICategoryRepositoryViewModel
{
    private readonly Logger _logger = LogManager.GetCurrentClassLogger();

    private readonly IInteractionService _interactionService;

    private CancellationTokenSource _tokenSource;

    protected BaseRepositoryViewModel(IInteractionService interactionService)
    {
        _interactionService = interactionService;
        SelectedItems = [];
        SelectedItems.CollectionChanged += SelectedItems_CollectionChanged;
    }

    private void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
    }

    /// <summary>
    /// On success, SourceItems is replaced with a new collection. On DatabaseException, both the
    /// exception and its inner exception are logged and the previous SourceItems stay. Other
    /// exception types reach the caller.
    /// </summary>
    public void LoadRepository()
    {
        try
        {
            IEnumerable<RepositoryItemVM> items = DoLoad()
                .Select(x => new RepositoryItemVM(x));

            SourceItems = new ObservableCollection<RepositoryItemVM>(items);
        }
        catch (DatabaseException exception)
        {
            _logger.Error(exception);
            _logger.Error(exception.InnerException);
        }
    }

    protected abstract IEnumerable<RepositoryItem> DoLoad();

    private ObservableCollection<RepositoryItemVM> sourceItems;
    public ObservableCollection<RepositoryItemVM> SourceItems
    {
        get { return sourceItems; }
        set
        {
            if (sourceItems != value)
            {
                sourceItems = value;
                NotifyPropertyChanged(nameof(SourceItems));
            }
        }
    }

    private RepositoryItemVM selectedItem;
    /// <summary>
    /// Only null or an item already in SourceItems is accepted; any other value is dropped without
    /// notification. An accepted value raises SelectionChanged even when it equals the current one.
    /// Before SourceItems is set, a non-null value throws NullReferenceException.
    /// </summary>
    public RepositoryItemVM SelectedItem
    {
        get { return selectedItem; }
        set
        {
            if (value == null || SourceItems.Contains(value))
            {
                selectedItem = value;
                NotifyPropertyChanged(nameof(SelectedItem));
                SelectionChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
    
    private ObservableCollection<RepositoryItemVM> selectedItems;
    /// <summary>
    /// SelectedItemsChanged fires only when the whole collection is replaced, not when items are
    /// added to it or removed from it.
    /// </summary>
    public ObservableCollection<RepositoryItemVM> SelectedItems
    {
        get { return selectedItems; }
        set
        {
            if (selectedItems != value)
            {
                selectedItems = value;
                NotifyPropertyChanged(nameof(SelectedItems));
                SelectedItemsChanged?.Invoke(this, selectedItems);
            }
        }
    }

    public event EventHandler SelectionChanged;
    public event EventHandler<IEnumerable<RepositoryItemVM>> SelectedItemsChanged;

    private string columnNames;
    public string ColumnNames
    {
        get { return columnNames; }
        set
        {
            if (columnNames != value)
            {
                columnNames = value;
                NotifyPropertyChanged(nameof(ColumnNames));
            }
        }
    }

    private string searchString = string.Empty;
    public string SearchString
    {
        get { return searchString; }
        set
        {
            if (value != searchString)
            {
                searchString = value;
                NotifyPropertyChanged();
            }
        }
    }

    private string filterCriteria;
    public string FilterCriteria
    {
        get { return filterCriteria; }
        set
        {
            if (value != filterCriteria)
            {
                filterCriteria = value;
                NotifyPropertyChanged();
            }
        }
    }
}
