/*
 * Base for the add-entity dialog tabs; each tab wraps a category repository view model. The
 * constructor reads the application settings, stores the repository and title, and seeds Commands
 * with add-to-favourites, which subclasses insert before or replace. Init must run when the tab is
 * shown. The first call subscribes to the repository's busy and selection events, passes
 * ColumnNames and loads. Later calls only restore the selection that SaveSelectedItems stored
 * before the tab switch. Selection changes are forwarded through SelectedItemChanged, and busy
 * changes are mirrored into IsBusy.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.Entities.Drawable.SceneEntityData;
using AlbeDor.Model.Settings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Controls;
using AlbeDor.ViewModel.DialogWindows.AddEntityWindow.Repositories;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using AlbeDor.Model;
using AlbeDor.Core.Services.RepositoryManager.Manager;
using AlbeDor.CommonEntities.UniParams;
using Microsoft.Win32;
using AlbeDor.ViewModel.Services;

namespace AlbeDor.ViewModel.DialogWindows.AddEntityWindow.Categories
{
    public abstract class BaseAddCategoryViewModel : BusyViewModel
    {
        /// <summary>
        /// Taken from the settings service and cast to ApplicationSettings in the constructor; the
        /// favourites and recent lists live here.
        /// </summary>
        protected ApplicationSettings _applicationSettings;
        private string title;
        /// <summary>
        /// Holds the last selected item that was also present in SourceItems.
        /// </summary>
        protected RepositoryItemVM repositoryItemVM;
        protected ICategoryRepositoryViewModel categoryRepository;
        public event EventHandler SelectedItemChanged;
        public event EventHandler<SaveLoadDto> FullObjectChanged;
        public ICategoryRepositoryViewModel Repository
        {
            get
            {
                return categoryRepository;
            }
            set
            {
                if (categoryRepository != value)
                {
                    categoryRepository = value;
                    NotifyPropertyChanged(nameof(Repository));
                }
            }
        }
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                if (title != value)
                {
                    title = value;
                    NotifyPropertyChanged(nameof(Title));
                }
            }
        }

        public virtual string ColumnNames
        {
            get
            {
                // Semicolon-separated column keys handed to the repository in Init. The setter
                // ignores every value, so only an override can change them.
                return "ManufactureName;Serie;Type;LightFlux;Size;Shape;EmissionType;ColorScheme;PixelCount";
            }
            set
            {
                
            }
        }
        /// <summary>
        /// Filled by SaveSelectedItems and put back as the selection when Init runs again.
        /// </summary>
        protected List<RepositoryItemVM> savedItems = new List<RepositoryItemVM>();
        
        public BaseAddCategoryViewModel(ICategoryRepositoryViewModel category, ISettingsService settingsService, string _title="")
        {
            _applicationSettings = (ApplicationSettings)settingsService.GetSettings(SettingsType.Application);
            Repository = category;
            Title = _title;

            Commands = new ObservableCollection<CommandAddDialog>
            {
                new CommandAddDialog()
                {
                    Command = AddToFavourites,
                    Caption = UI.Strings.Resources.AddToFavourites,
                    Description = UI.Strings.Resources.AddToFavourites,
                    CommandType = CommandAddDialogType.ToFavourites
                }
            };
        }

        protected void Repository_SelectionChanged(object sender, EventArgs e)
        {
            // The stored item is updated only when the selection is one of the loaded source
            // items, but the event below fires in every case, with the selected item, possibly
            // null, as sender.
            if (Repository.SourceItems.Contains(Repository.SelectedItem))
            {
                repositoryItemVM = Repository.SelectedItem;
            }
            SelectedItemChanged?.Invoke(Repository.SelectedItem, e);

        }
        protected void Repository_BusyChanged(object sender, EventArgs e)
        {
            // Copies the busy state of the sender, which must be a BusyViewModel.
            IsBusy = (sender as BusyViewModel).IsBusy;
        }
        private ObservableCollection<CommandAddDialog> commands;

        /// <summary>
        /// 操作命令
        /// </summary>
        public virtual ObservableCollection<CommandAddDialog> Commands
        {
            get
            {
                return commands;
            }
            set
            {
                if (commands != value)
                {
                    commands = value;
                    NotifyPropertyChanged(nameof(Commands));
                }
            }
        }
        private RelayCommand refresh;
        public virtual RelayCommand Refresh => refresh ??= new RelayCommand(_ =>
        {
            DoRefresh();
        });
        protected virtual void DoRefresh()
        {
            Repository.LoadRepository();
        }

        private RelayCommand addToFavourites;
        public RelayCommand AddToFavourites => addToFavourites ??= new RelayCommand(_ =>
        {
            DoAddToFavourites();
        },
        _ =>
        {
            // Enabled only while an item is selected; only SelectedItem is added, not the whole
            // multi-selection.
            return Repository.SelectedItem != null;
        });
        private void DoAddToFavourites()
        {
            // AddToStart puts the newest favourite first; the Id is stored as a string.
            _applicationSettings.FavouritesLuminaries.AddToStart(Repository.SelectedItem.Id.ToString()); 
        }
        /// <summary>
        /// 进行拆分支持SavedItems保存tab切换之前的选中对象
        /// </summary>
        public virtual void SaveSelectedItems()
        {
            // Replaces any earlier snapshot, so only the latest selection is restored.
            savedItems.Clear();
            savedItems.AddRange(Repository.SelectedItems);
        }
        /// <summary>
        /// Set after the first successful Init so that later calls skip the subscription and
        /// reload.
        /// </summary>
        protected bool isInit;
        public virtual void Init()
        {
            // First call with a repository: handlers are re-attached without duplicates, columns
            // are set and data is loaded once.
            if (Repository != null && !isInit)
            {
                Repository.BusyChanged -= Repository_BusyChanged;
                Repository.SelectionChanged -= Repository_SelectionChanged;

                Repository.BusyChanged += Repository_BusyChanged;
                Repository.SelectionChanged += Repository_SelectionChanged;

                Repository.ColumnNames = ColumnNames;
                Repository.LoadRepository();
                isInit = true;
            }
            else
            {
                // Later calls skip the reload and restore the saved selection, making its first
                // item the current one.
                Repository.SelectedItems.Clear();
                Repository.SelectedItems.AddRange(savedItems);
                if (Repository.SelectedItems.Count > 0)
                {
                    Repository.SelectedItem = Repository.SelectedItems[0];
                }
            }
            // Raised after either path so bindings to Repository refresh.
            NotifyPropertyChanged(nameof(Repository));
        }

    }
}
