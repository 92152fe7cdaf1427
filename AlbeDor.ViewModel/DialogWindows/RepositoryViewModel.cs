/*
 * Lists repository items of one kind for a picker dialog and loads the full scene object for the
 * chosen item in the background. ReloadSourceItems fills the master list from the application or
 * user repository according to Filter. Search derives the visible SourceItems from that list by
 * series or category and by a name substring. Selecting an item shows a wait indicator and starts
 * Load, whose background run publishes the result through FullObject; FullObject raises
 * SelectionChanged with the loaded SaveLoadDto as sender. A cancellation token source and the id
 * of the item being loaded are shared by the setter and the background run so stale results can be
 * discarded.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.Xpf.Core;
using AlbeDor.Core.Services.RepositoryManager;
using AlbeDor.Core.Services.RepositoryManager.Exceptions;
using AlbeDor.Core.Services.RepositoryManager.Manager;
using AlbeDor.Global;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.UI.Strings;
using AlbeDor.Model;
using AlbeDor.Model.Entities.Drawable.SceneEntityData;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.Repository;
using AlbeDor.Model.Settings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Controls;
using AlbeDor.ViewModel.Services;
using NLog;
using Application = System.Windows.Application;
using DevExpress.Mvvm;
using System.Windows;
using Helper = AlbeDor.Global.Helper;

namespace AlbeDor.ViewModel.DialogWindows
{
    public class RepositoryViewModel : BusyViewModel, IRepositoryViewModel
    {
        public event EventHandler SelectionChanged;

        /// <summary>
        /// Raised with a snapshot list each time SelectedItems changes.
        /// </summary>
        public event Action<List<RepositoryItemVM>> SelectedItemsChanged;

        public string ColumnNames { get; set; }

        public ItemType Filter { get; set; }

        private readonly IInteractionService _interactionService;

        private readonly Dictionary<ItemType, Type> _dict;

        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly IRepositoryDirectoryManager _appRepositoryManager;
        private readonly IRepositoryDirectoryManager _userRepositoryManager;
        
        private string searchString = string.Empty;

        /// <summary>
        /// Replaced on each Load, after the previous one has been cancelled.
        /// </summary>
        private CancellationTokenSource _tokenSource;

        //Этот идентификатор нужен для определения, что во время загрузки не был
        //изменен экземпляр в нажатый элемент из списка
        private Guid _previousSelectedItemId;

        /// <summary>
        /// Master list for the current Filter. ReloadSourceItems copies the loaded items into it,
        /// AddItem and AddToStart extend it, and Search builds SourceItems from it.
        /// </summary>
        private List<RepositoryItemVM> _allItems;
        private ObservableCollection<RepositoryItemVM> _sourceItems;

        public ObservableCollection<RepositoryItemVM> SourceItems
        {
            get => _sourceItems;
            set
            {
                _sourceItems = value;
                NotifyPropertyChanged(nameof(SourceItems));
            }
        }

        public ApplicationSettings ApplicationSettings { get; set; }

        public ItemType MyProperty { get; set; }

        private RepositoryItemVM _selectedItem;

        /// <summary>
        /// Entry placed first in Series; when it is selected (compared case-insensitively), Search
        /// applies no series filter.
        /// </summary>
        private readonly string _allString = Resources.All;

        private SaveLoadDto _fullObject;
        private List<string> _series;
        private string _searchFilter;
        private string _seriesFilter;

        private readonly IRepositoryItemLoader _repositoryItemLoader;

        public RepositoryViewModel(IInteractionService interactionService, IRepositoryItemLoader repositoryItemLoader)
        {
            _interactionService = interactionService ?? throw new ArgumentNullException(nameof(interactionService));
            _repositoryItemLoader = repositoryItemLoader ?? throw new ArgumentNullException(nameof(repositoryItemLoader));

            _appRepositoryManager = LCApplication.Instance.AppRepositoryManager;
            _userRepositoryManager = LCApplication.Instance.UserRepositoryManager;
            _tokenSource = new CancellationTokenSource();
            _dict = new Dictionary<ItemType, Type>
            {
                { ItemType.Lamp, typeof(LCLamp) },
                { ItemType.LightSensor, typeof(LCLightSensor) },
                { ItemType.MotionSensor, typeof(LCMotionSensor) },
                { ItemType.SceneEntity, typeof(LCSceneEntity) },
            };
            _allItems = new List<RepositoryItemVM>();
            _series = new List<string>();

            // Changes to this collection are forwarded to SelectedItemsChanged.
            SelectedItems = new ObservableCollection<RepositoryItemVM>();
            SelectedItems.CollectionChanged += SelectedItems_CollectionChanged;
        }

        private void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SelectedItemsChanged?.Invoke(SelectedItems.ToList());
        }

        /// <summary>
        /// Shows a DevExpress wait indicator with the loading status, centered over the view named
        /// AddEntityDialogView and blocking input to that owner.
        /// </summary>
        private void ShowWaitIndicator()
        {
            DXSplashScreenViewModel splashViewModel = null;
            var waitIndicator = SplashScreenManager.CreateWaitIndicator(splashViewModel, false);
            waitIndicator.ViewModel.Status = Resources.Loading;
            var owner = _interactionService.GetView("AddEntityDialogView") as Window;
            waitIndicator.Show(owner, WindowStartupLocation.CenterOwner, true, InputBlockMode.Owner, 700);
        }

        private string filterCriteria;

        public string SearchString
        {
            get => searchString;
            set
            {
                if (value != searchString)
                {
                    searchString = value;
                    NotifyPropertyChanged(nameof(SearchString));
                }
            }
        }

        public string FilterCriteria
        {
            get => filterCriteria;
            set
            {
                if (value != filterCriteria)
                {
                    filterCriteria = value;
                    NotifyPropertyChanged(nameof(FilterCriteria));
                }
            }
        }

        public RepositoryItemVM SelectedItem
        {
            get => _selectedItem;
            set
            {
                // Values not in SourceItems are ignored, but the change notification below is
                // still raised, so a bound control rereads the kept selection.
                if (value == null || SourceItems.Contains(value))
                {
                    _selectedItem = value;
                    if (_selectedItem != null)
                    {
                        ShowWaitIndicator();//отображаем заставку при выборе элемента
                        // The id is recorded before Load so that FullObject can compare it with
                        // the selection when the result arrives.
                        _previousSelectedItemId = value.Id;
                        Load();
                    }
                    else
                    {
                        // Clearing the selection drops the loaded object and raises
                        // SelectionChanged with a null sender.
                        _fullObject = null;
                        SelectionChanged?.Invoke(_fullObject, EventArgs.Empty);
                    }
                }

                NotifyPropertyChanged(nameof(SelectedItem));
            }
        }

        public ObservableCollection<RepositoryItemVM> SelectedItems { get; set; }

        public List<string> Series
        {
            get => _series;
            set
            {
                _series = value;
                NotifyPropertyChanged(nameof(Series));
            }
        }

        public string SearchFilter
        {
            get => _searchFilter;
            set
            {
                _searchFilter = value;
                // Changing either filter rebuilds SourceItems at once.
                SourceItems = Search();
                NotifyPropertyChanged(nameof(SearchFilter));
            }
        }

        public string SeriesFilter
        {
            get => _seriesFilter;
            set
            {
                _seriesFilter = value;
                SourceItems = Search();
                NotifyPropertyChanged(nameof(SearchFilter));
            }
        }

        public SaveLoadDto FullObject
        {
            get => _fullObject; set
            {
                // A null value also clears the selection, which through the SelectedItem setter
                // raises SelectionChanged with null.
                if (value == null)
                {
                    _fullObject = null;
                    SelectedItem = null;
                }
                else
                {
                    if (_selectedItem == null || _previousSelectedItemId != _selectedItem.Id)//если объект изменения ушел пока мы ожидали загрузку
                    {
                        return;
                    }
                    else
                    {
                        // Only a result that arrives while the same item is still selected is
                        // stored and announced.
                        _fullObject = value;
                        SelectionChanged?.Invoke(_fullObject, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds Series from the distinct categories of the current items, in first-seen order.
        /// For categories Chairs, Tables, Chairs the list becomes the all-entry, then Chairs, then
        /// Tables.
        /// </summary>
        public void FullFilterByCategories()
        {
            IEnumerable<string> items = _sourceItems.Select(i => i.Category).Distinct();
            FullFilter(items);
        }

        public void FullFilterBySeries()
        {
            IEnumerable<string> items = _sourceItems.Select(i => i.Serie).Distinct();
            FullFilter(items);
        }

        public void ReloadSourceItems()
        {
            try
            {
                IEnumerable<RepositoryItem> repItems = null;
                // The backing field is replaced before loading. If a DatabaseException is caught
                // below, the visible list is no longer the previous one, while _allItems keeps the
                // previous items.
                _sourceItems = new ObservableCollection<RepositoryItemVM>();

                switch (Filter)
                {
                    case ItemType.Lamp:
                        // Repository items are listed oldest first by DateAdded, while recent
                        // items keep the order stored in settings.
                        repItems = _appRepositoryManager.GetRepositoryItems<RepositoryLamp>().OrderBy(x => x.DateAdded);
                        break;
                    case ItemType.CustomLamps:
                        repItems = _userRepositoryManager.GetRepositoryItems<RepositoryLamp>().OrderBy(x => x.DateAdded);
                        break;
                    case ItemType.RecentLamps:
                        repItems = GetRecentItems();
                        break;
                    case ItemType.MotionSensor:
                        repItems = _appRepositoryManager.GetRepositoryItems<RepositoryMotionSensor>().OrderBy(x => x.DateAdded);
                        break;
                    case ItemType.LightSensor:
                        repItems = _appRepositoryManager.GetRepositoryItems<RepositoryLightSensor>().OrderBy(x => x.DateAdded);
                        break;
                    case ItemType.SceneEntity:
                        repItems = _appRepositoryManager.GetRepositoryItems<RepositorySceneObject>().OrderBy(x => x.DateAdded);
                        break;
                    // Other filters leave the list empty.
                    default: break;
                }

                if (repItems != null)
                    Helper.ForEach(repItems, x => { _sourceItems.Add(new RepositoryItemVM(x)); });

                // The backing field was assigned directly, so the notification is raised by hand.
                _allItems = _sourceItems.ToList();
                NotifyPropertyChanged(nameof(SourceItems));
            }
            catch (DatabaseException e)
            {
                _logger.Error(e);
                _logger.Error(e.InnerException);
            }
        }

        /// <summary>
        /// Resolves each stored id against the application cache first and the user cache second.
        /// Ids found in neither are skipped, and a string that is not a GUID makes Guid.Parse
        /// throw.
        /// </summary>
        private IEnumerable<RepositoryItem> GetRecentItems()
        {
            var recentItems = new List<RepositoryItem>();

            foreach (var item in ApplicationSettings.RecentLuminaries.Value)
            {
                var appRepItem = _appRepositoryManager.GetRepositoryItemByIdFromCache(Guid.Parse(item));
                if (appRepItem != null)
                {
                    recentItems.Add(appRepItem);
                    continue;
                }
                var userRepItem = _userRepositoryManager.GetRepositoryItemByIdFromCache(Guid.Parse(item));
                if (userRepItem != null)
                {
                    recentItems.Add(userRepItem);
                    continue;
                }

            }

            return recentItems;
        }

        /// <summary>
        /// Removes the first stored entry whose GUID matches the item's id. The loop ends right
        /// after the removal, so enumeration does not continue over the changed list.
        /// </summary>
        public void DeleteFromRecent(RepositoryItem repositoryItem)
        {
            foreach (var item in ApplicationSettings.RecentLuminaries.Value)
            {
                if (Guid.Parse(item) == repositoryItem.Id)
                {
                    var index = ApplicationSettings.RecentLuminaries.Value.IndexOf(item);
                    ApplicationSettings.RecentLuminaries.Value.RemoveAt(index);
                    break;
                }
            }

        }

        /// <summary>
        /// Both insertions go into the master list and then rebuild SourceItems through Search, so
        /// the current filters also apply to the new item.
        /// </summary>
        public void AddItem(RepositoryItemVM repositoryItemVM)
        {
            _allItems.Add(repositoryItemVM);
            UpdateSourceItems();
        }

        public void AddToStart(RepositoryItemVM repositoryItemVM)
        {
            _allItems.Insert(0, repositoryItemVM);
            UpdateSourceItems();
        }

        public void UpdateSourceItems()
        {
            SourceItems = Search();
        }

        /// <summary>
        /// Writes the backing fields directly, so neither Series nor SeriesFilter raises a
        /// notification and SourceItems is not re-searched here.
        /// </summary>
        private void FullFilter(IEnumerable<string> strs)
        {
            _series.Clear();
            _series.Add(_allString);
            _series.AddRange(strs);

            _seriesFilter = _series[0];
        }

        /// <summary>
        /// Builds the visible list. With no series filter, or with the all-entry, every item
        /// passes. Otherwise lamps match on Serie and scene entities on Category, custom and recent
        /// lamps ignore the filter, and other kinds yield null.
        /// </summary>
        private ObservableCollection<RepositoryItemVM> Search()
        {
            List<RepositoryItemVM> res = null;

            if (string.IsNullOrEmpty(SeriesFilter) || SeriesFilter.Equals(_allString, StringComparison.InvariantCultureIgnoreCase))
            {
                res = _allItems;
            }
            else
            {
                switch (Filter)
                {
                    case ItemType.Lamp:
                        res = _allItems.Where(ri => ri.Serie.Equals(_seriesFilter, StringComparison.InvariantCultureIgnoreCase)).ToList();
                        break;
                    case ItemType.CustomLamps:
                    case ItemType.RecentLamps:
                        res = _allItems.ToList();
                        break;
                    case ItemType.SceneEntity:
                        res = _allItems.Where(ri => ri.Category.Equals(_seriesFilter, StringComparison.InvariantCultureIgnoreCase)).ToList();
                        break;
                    default:
                        break;
                }
            }

            // The name filter is a case-insensitive substring match through ToLower, so searching
            // "lamp" keeps "Desk Lamp".
            if (!string.IsNullOrEmpty(SearchFilter))
                res = res?.Where(ri => ri.Name.ToLower().Contains(SearchFilter.ToLower())).ToList();

            // The result is wrapped in a new collection, so changes to SourceItems do not touch
            // _allItems.
            return res != null ? new ObservableCollection<RepositoryItemVM>(res) : null;
        }

        /// <summary>
        /// Cancels any earlier load before starting a new one. The continuation clears IsBusy
        /// however the run ends, including when it was cancelled before starting.
        /// </summary>
        private void Load()
        {
            IsBusy = true;
            _tokenSource?.Cancel();
            _tokenSource = new CancellationTokenSource();
            Task.Run(rt, _tokenSource.Token).ContinueWith(_ =>
            {
                IsBusy = false;
            });
        }

        /// <summary>
        /// Runs on a thread-pool thread and reads SelectedItem at run time, not the item that was
        /// selected when Load was called.
        /// </summary>
        private void rt()
        {
            try
            {
                // Cancellation is checked before the load and again after it, just before
                // publishing.
                if (_tokenSource.IsCancellationRequested)
                    return;
                if (SelectedItem == null)
                    return;

                string baseFolderPath = SelectedItem.Model.ResourcesFolderPath;

                var sceneDto = _repositoryItemLoader.GetSceneObject(SelectedItem.Model, baseFolderPath);

                // Only the first scene entity of the loaded DTO is used; without one, nothing is
                // published.
                LCSceneEntity obj = sceneDto.SaveLoadObjects.OfType<LCSceneEntity>().FirstOrDefault();

                if (obj == null)
                    return;

                obj.Name = SelectedItem?.Name;

                if (_tokenSource.IsCancellationRequested)
                    return;
                // The result is published only if it belongs to the item selected now, so a load
                // for item A that finishes after B was selected is dropped.
                if (new Guid(obj.RepositoryItemId) == SelectedItem?.Id)
                    FullObject = sceneDto;
            }

            catch (Exception ex)
            {
                // Any failure is logged and reported in an error box, and FullObject is set to
                // null, which also clears the selection.
                _logger.Error(ex);
                _interactionService.ShowErrorBox(Resources.UnableLoadFile, Resources.Error);
                FullObject = null;
            }

        }
    }
}
