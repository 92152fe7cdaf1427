/*
 * Keeps a tree of raster entities in step with RasterManager and lets the user rename or delete
 * them. The constructor subscribes to the manager's ObjectsUpdated event, then builds the column
 * layout, the toolbar and the context menu. Manager notifications add items to the tree, remove
 * them, or clear it while _isBusy is set. A selection change in the tree raises
 * FilterLampsByRaster before the base handling runs. SelectRasterTreeViewItems pushes an outside
 * selection into the tree with _reactOnChangeSelection cleared, and finally blocks restore both
 * flags even when an exception is thrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using DevExpress.Xpf.Grid;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.LT;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Utils.CustomEventArgs;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Commands;
using AlbeDor.ViewModel.Controls.TreeViewModel;
using AlbeDor.ViewModel.Controls.TreeViewModel.Columns;
using AlbeDor.ViewModel.Controls.TreeViewModel.Items;
using AlbeDor.ViewModel.MenuVM;
using DevExpress.XtraGrid;
using AlbeDor.ViewModel.Enums;
using AlbeDor.ViewModel.Services;
using NLog;

namespace AlbeDor.ViewModel.Blocks
{
    public class RastersTreeViewModel : LCObjectTreeWithToolbarViewModel
    {
        private readonly RasterManager _rasterManager;
        private readonly IInteractionService _interactionService;

        public EventHandler FilterLampsByRaster;

        public RastersTreeViewModel(ISelection selection, IInteractionService interactionService, RasterManager rasterManager) : base(selection)
        {
            // A null manager is rejected here, but a null interactionService is stored as given
            // and only reaches RenameCmd later.
            _rasterManager = rasterManager ?? throw new ArgumentNullException(nameof(rasterManager));
            // This handler is detached in the finalizer, and only there.
            _rasterManager.ObjectsUpdated += OnUpdateObjects;

            _interactionService = interactionService;

            Name = nameof(RastersTreeViewModel);

            SetTreeViewSettings();
            InitToolbarMenu();
            InitContextMenu();
        }

        ~RastersTreeViewModel()
        {
            if (_rasterManager != null)
                _rasterManager.ObjectsUpdated -= OnUpdateObjects;
        }

        /// <summary>
        /// Restricts the base tree filter to raster entities.
        /// </summary>
        protected override FilterType[] Filter => new[] { FilterType.Raster };

        /// <summary>
        /// The clicked item is ignored; the rename acts on the first raster in the current
        /// selection.
        /// </summary>
        protected override void OnTreeViewItemDoubleClicked(EntityTreeItem obj)
        {
            RenameRaster();
        }

        private void SetTreeViewSettings()
        {
            EntitiesFilter = new EntitiesTreeFilter(new[] { FilterType.Raster }, true, true, true);

            TreeViewModel.ShowEntityIcons = true;

            // A single read-only name column, 100 pixels wide, sorted by custom comparison.
            TreeViewModel.Columns = new()
            {
                new TextColumnViewModel
                {
                    AllowSorting = DevExpress.Utils.DefaultBoolean.True,
                    FieldName = nameof(EntityTreeItem.DisplayName),
                    FilterMode = ColumnFilterMode.Value,
                    Header = Resources.Name,
                    ReadOnly = true,
                    SortMode = ColumnSortMode.Custom,
                    Width = new GridColumnWidth(100, GridColumnUnitType.Pixel),
                },
            };
        }

        private void InitToolbarMenu()
        {
            ObservableCollection<BaseButtonVM> toolbarMenu = new ObservableCollection<BaseButtonVM>();

            var deleteItemsCmd = new RemoveSelectedTreeViewItemCmd(TreeViewModel);
            toolbarMenu.Add(new ButtonVM(Resources.Delete, ToolbarIcons.Remove, deleteItemsCmd) { SeparatorId = 3 });

            ToolbarMenu = toolbarMenu;
        }

        private void InitContextMenu()
        {
            ObservableCollection<BaseButtonVM> contextMenu = new ObservableCollection<BaseButtonVM>();

            // The rename entry is enabled only while exactly one raster is selected and is greyed
            // out otherwise.
            contextMenu.Add(new ButtonVM(Resources.Rename,
                ToolbarIcons.Rename,
                _ => RenameRaster(),
                _ => IsSingleRasterSelected()));

            // A separate command instance from the toolbar's, bound to the same TreeViewModel, so
            // both menus delete the same tree selection.
            var deleteItemsCmd = new RemoveSelectedTreeViewItemCmd(TreeViewModel);
            contextMenu.Add(new ButtonVM(Resources.Delete, ToolbarIcons.Remove, deleteItemsCmd));

            TreeViewModel.ContextMenuVM = contextMenu;
        }

        private bool IsSingleRasterSelected()
        {
            // Only Raster objects are counted, so one raster selected together with other kinds of
            // objects still counts as a single raster.
            return Selection.Objects.Count(x => x is Raster) == 1;
        }

        private void RenameRaster()
        {
            // Does nothing when the selection holds no raster; with several rasters selected, only
            // the first is renamed.
            var raster = Selection.Objects.FirstOrDefault(x => x is Raster);
            if (raster != null)
            {
                var renameCmd = new RenameCmd(Selection, _interactionService, null);
                renameCmd.Execute(raster);
            }
        }

        /// <summary>
        /// Any action other than Add or Remove, such as a full reset, clears the whole tree rather
        /// than updating single items.
        /// </summary>
        private void OnUpdateObjects(object sender, UpdateObjectsEventArgs e)
        {
            // The flag marks that the tree is changed by a notification rather than by the user,
            // and the finally block clears it even if Add or Remove throws.
            _isBusy = true;

            try
            {
                switch (e.Action)
                {
                    case InformAction.Add:
                        Add(e.Objects, false);
                        break;
                    case InformAction.Remove:
                        Remove(e.Objects);
                        break;
                    default:
                        ClearTreeView();
                        break;
                }
            }
            finally
            {
                _isBusy = false;
            }
        }

        protected override void OnTreeViewSelectionChanged()
        {
            // The event carries empty arguments, so subscribers must read the selection
            // themselves; it fires before the base handler.
            FilterLampsByRaster?.Invoke(this, EventArgs.Empty);

            base.OnTreeViewSelectionChanged();
        }

        /// <summary>
        /// Uses the last raster in the list, so [lamp, raster1, raster2] selects raster2. It
        /// returns early when the list holds no raster or when that raster is already the only
        /// selected item. Otherwise every tree item whose Id matches is selected and the first one
        /// is scrolled into view. Exceptions are logged by message only and are not rethrown.
        /// </summary>
        public void SelectRasterTreeViewItems(List<LCObject> lcObjects)
        {
            // Cleared so that handlers which check this flag can ignore the selection set here.
            _reactOnChangeSelection = false;

            try
            {
                var raster = lcObjects.OfType<Raster>().LastOrDefault();
                if (raster is null) return;
                if (TreeViewModel.SelectedItems.Count == 1 && TreeViewModel.SelectedItems[0].Id == raster.Id) return;

                var list = new BindingList<EntityTreeItem>();
                foreach (var item in TreeViewModel.ItemsSource)
                {
                    if (raster.Id == item.Id) list.Add(item);
                }

                TreeViewModel.SelectedItems = list;
                TreeViewModel.ScrollToItem = TreeViewModel.SelectedItems.FirstOrDefault();
            }
            catch (Exception e)
            {
                LogManager.GetCurrentClassLogger().Error(e.Message);
            }
            finally
            {
                _reactOnChangeSelection = true;
            }
        }
    }
}
