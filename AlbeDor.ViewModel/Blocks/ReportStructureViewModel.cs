/*
 * Shows the documentation structure as a tree with a name column and a visibility column, updated
 * from DocumentationManager notifications. Add and delete page commands are shared by the toolbar
 * and the context menu. The toolbar also moves pages up or down and collapses or expands the tree,
 * while the context menu has a collapse submenu. List changes in the tree's items source are
 * re-raised as ListChanged. A tree selection made by the user is written to the shared ISelection
 * only when it differs from that selection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using DevExpress.Utils;
using DevExpress.Xpf.Grid;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Utils.CustomEventArgs;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Commands;
using AlbeDor.ViewModel.Controls.TreeViewModel;
using AlbeDor.ViewModel.Controls.TreeViewModel.Columns;
using AlbeDor.ViewModel.Controls.TreeViewModel.Items;
using AlbeDor.ViewModel.Enums;
using AlbeDor.ViewModel.MenuVM;
using DevExpress.XtraGrid;

namespace AlbeDor.ViewModel.Blocks
{
    public class ReportStructureViewModel : LCObjectTreeWithToolbarViewModel
    {
        private readonly DocumentationManager _documentationManager;

        /// <summary>
        /// These single instances are reused by the toolbar and the context menu, so both run the
        /// same command objects.
        /// </summary>
        private readonly ICommand _addVisualizationPageCmd;
        private readonly ICommand _removeVisualizationPageCmd;
        /// <summary>
        /// Compared with the tree selection and updated from it in OnTreeViewSelectionChanged.
        /// </summary>
        private readonly ISelection _selection;

        /// <summary>
        /// Raised with the items source as sender and the original ListChangedEventArgs, not with
        /// this view model as sender.
        /// </summary>
        public event EventHandler ListChanged;
        
        public ReportStructureViewModel(DocumentationManager documentationManager, IProjectManager projectManager, ISelection selection) : base(selection)
        {
            _selection = selection;
            _documentationManager = documentationManager ?? throw new ArgumentNullException(nameof(documentationManager));
            Name = nameof(ReportStructureViewModel);

            _documentationManager.ObjectsUpdated += OnUpdateObjects;

            // Adding a page needs the project manager and the documentation manager, while
            // removing a page works on the tree alone.
            _addVisualizationPageCmd = new AddVisualizationPageCmd(TreeViewModel, projectManager, _documentationManager);
            _removeVisualizationPageCmd = new RemoveVisualizationPageCmd(TreeViewModel);

            SetTreeViewSettings();
            InitToolbarMenu();
            InitTreeViewContextMenu();
            
            // Subscribed last, after the tree settings and menus have been built.
            TreeViewModel.ItemsSource.ListChanged += ItemsSourceOnListChanged;
        }

        private void ItemsSourceOnListChanged(object sender, ListChangedEventArgs e)
        {
            ListChanged?.Invoke(sender, e);
        }

        ~ReportStructureViewModel()
        {
            if (_documentationManager != null)
                _documentationManager.ObjectsUpdated -= OnUpdateObjects;
        }

        protected override FilterType[] Filter => null;

        /// <summary>
        /// Double-clicking an item has no effect in this tree.
        /// </summary>
        protected override void OnTreeViewItemDoubleClicked(EntityTreeItem obj)
        {
        }

        private void SetTreeViewSettings()
        {
            // new FilterType[1] is an array whose single element is the enum's default value, not
            // an empty filter.
            EntitiesFilter = new EntitiesTreeFilter(new FilterType[1], true, true, true);
            TreeViewModel.ShowEntityIcons = true;

            // Unlike the raster tree, the name column cannot be sorted. The visibility column can
            // be sorted and uses auto width from a starting value of 24.
            TreeViewModel.Columns = new ()
            {                
                new TextColumnViewModel
                {
                  AllowSorting = DefaultBoolean.False,
                  FieldName = nameof(EntityTreeItem.DisplayName),
                  FilterMode = ColumnFilterMode.Value,
                  Header = Resources.Name,
                  ReadOnly = true,
                  SortMode = ColumnSortMode.Custom,
                  Width = new GridColumnWidth(100, GridColumnUnitType.Pixel)
                },
                new VisibleColumnViewModel
                {
                  AllowSorting = DefaultBoolean.True,
                  FieldName = nameof(EntityTreeItem.Visible),
                  Header = Resources.Visibility,
                  Width = new GridColumnWidth(24, GridColumnUnitType.Auto),
                }
            };
        }

        private void InitToolbarMenu()
        {
            ObservableCollection<BaseButtonVM> toolbarMenu = new ObservableCollection<BaseButtonVM>();

            // Buttons sharing a SeparatorId value form pairs: 0 for add and delete, 1 for down and
            // up, 2 for collapse and expand.
            toolbarMenu.Add(new BarButtonVM(Resources.AddPage, ToolbarIcons.Add, this._addVisualizationPageCmd) { SeparatorId = 0 });
            toolbarMenu.Add(new BarButtonVM(Resources.Delete, ToolbarIcons.Remove, this._removeVisualizationPageCmd) { SeparatorId = 0 });

            // The boolean argument picks the direction: false moves pages down and true moves them
            // up.
            var downCmd = new UpDownVisualizationPageCmd(TreeViewModel, false);
            toolbarMenu.Add(new BarButtonVM(Resources.Down, ToolbarIcons.DownArrow, downCmd) { SeparatorId = 1 });

            var upCmd = new UpDownVisualizationPageCmd(TreeViewModel, true);
            toolbarMenu.Add(new BarButtonVM(Resources.Up, ToolbarIcons.UpArrow, upCmd) { SeparatorId = 1 });

            toolbarMenu.Add(new ButtonVM(Resources.CollapseAll, ToolbarIcons.Collapse, this.TreeViewModel.CollapseAllCmd) { SeparatorId = 2 });
            toolbarMenu.Add(new ButtonVM(Resources.ExpandAll, ToolbarIcons.Expand, this.TreeViewModel.ExpandAllCmd) { SeparatorId = 2 });

            ToolbarMenu = toolbarMenu;
        }

        private void InitTreeViewContextMenu()
        {
            List<BaseButtonVM> menuItems = new List<BaseButtonVM>();

            menuItems.Add(new ButtonVM(Resources.AddPage, _addVisualizationPageCmd));
            menuItems.Add(new ButtonVM(Resources.Delete, _removeVisualizationPageCmd));

            // These three collapse actions are grouped under one root entry of the context menu.
            ButtonVM[] buttons =
            {
              new ButtonVM(Resources.ContextMenu_CollapseAll, this.TreeViewModel.CollapseAllCmd),
              new ButtonVM(Resources.ContextMenu_CollapseToParent, this.TreeViewModel.CollapseToParent),
              new ButtonVM(Resources.ContextMenu_CollapseChildren, this.TreeViewModel.CollapseChildren)
            };

            menuItems.Add(new RootButtonVM(Resources.ContextMenu_Collapse, buttons, true));

            TreeViewModel.ContextMenuVM = new ObservableCollection<BaseButtonVM>(menuItems);
        }

        /// <summary>
        /// Same dispatch as the raster tree: any action other than Add or Remove clears the tree.
        /// Here _isBusy is reset with a plain assignment after the branch, with no try/finally
        /// around it.
        /// </summary>
        private void OnUpdateObjects(object sender, UpdateObjectsEventArgs e)
        {
            _isBusy = true;

            if (e.Action == InformAction.Add)
            {
                Add(e.Objects, false);
            }
            else if (e.Action == InformAction.Remove)
            {
                Remove(e.Objects);
            }
            else
            {
                ClearTreeView();
            }

            _isBusy = false;
        }

        protected override void OnTreeViewSelectionChanged()
        {
            // Skipped while a manager update is running or when reaction to selection is switched
            // off. This override does not call the base handler.
            if (_reactOnChangeSelection && !_isBusy)
            {
                var selection = TreeViewModel.SelectedItems.Select(a => a.Context).ToList();
                // Counts are compared first, then the set difference. Tree [A,B] against selection
                // [B,A] gives equal counts and an empty Except, so nothing changes. Tree [A]
                // against selection [A,B] differs in count, so the selection is updated.
                if (selection.Count != _selection.Objects.Count || selection.Except(_selection.Objects).Any())
                {
                    _selection.Update(selection);
                }
            }
        }
    }
}
