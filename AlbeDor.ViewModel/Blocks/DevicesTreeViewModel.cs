/*
 * Builds the device tree panel: a tree of address groups, devices and ports that mirrors the
 * addressing manager, with a toolbar and a context menu whose commands act on the manager's
 * current selection. The constructor subscribes to the manager's ObjectsUpdated event, whose
 * handler adds, removes or clears tree items while setting _isBusy so that selection changes
 * caused by the rebuild are not reported. Selections the user makes in the tree go out through the
 * SelectionChanged event as the LCAddressObject contexts of the selected items. Tree items are
 * produced by a factory built over the same addressing manager.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using DevExpress.Utils;
using DevExpress.Xpf.Grid;
using DevExpress.XtraGrid;
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Utils.CustomEventArgs;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Commands;
using AlbeDor.ViewModel.Controls.TreeViewModel;
using AlbeDor.ViewModel.Controls.TreeViewModel.Columns;
using AlbeDor.ViewModel.Controls.TreeViewModel.Items;
using AlbeDor.ViewModel.Enums;
using AlbeDor.ViewModel.MenuVM;
using AlbeDor.ViewModel.Services;

namespace AlbeDor.ViewModel.Blocks;

public class DevicesTreeViewModel : LCObjectTreeWithToolbarViewModel {
    /// <summary>
    /// Turns each LCObject context into its tree item; CreateTreeItem delegates to it.
    /// </summary>
    private readonly FactoryAddressingTreeItem _factory;
    private readonly IAddressingManager _addressingManager;
    private readonly IInteractionService _interactionService;
    private readonly IScenarioPlayer _scenarioPlayer;

    /// <summary>
    /// Carries only the LCAddressObject contexts of the selected items; any other context type is
    /// dropped by OfType before raising.
    /// </summary>
    public event Action<List<LCAddressObject>>? SelectionChanged;

    public DevicesTreeViewModel(IAddressingManager addressingManager, IInteractionService interactionService, IScenarioPlayer scenarioPlayer)
        : base(null) {
        _scenarioPlayer = scenarioPlayer;
        _addressingManager = addressingManager;
        _interactionService = interactionService;
        _factory = new FactoryAddressingTreeItem(addressingManager);
        Name = "DevicesTreeViewModel";
        // Limits the tree to address groups, devices and ports; Filter is a get-only override, so
        // it can be assigned only here in the constructor.
        Filter = [
            FilterType.AddressGroup,
            FilterType.AddressDevice,
            FilterType.AddressDevicePort
        ];

        // From here on the tree follows the manager's updates.
        addressingManager.ObjectsUpdated += OnUpdateObjects;

        SetTreeViewSettings();
        InitToolbarMenu();
        InitContextMenu();
    }

    protected override FilterType[] Filter { get; }

    /// <summary>
    /// Add and Remove apply just the objects in the event; any other action clears the whole tree.
    /// _isBusy is raised for the duration so OnTreeViewSelectionChanged ignores selection churn
    /// caused by the change.
    /// </summary>
    private void OnUpdateObjects(object? sender, UpdateObjectsEventArgs e) {
        _isBusy = true;
        if (e.Action == InformAction.Add) {
            Add(e.Objects, false);
        }
        else if (e.Action == InformAction.Remove) {
            Remove(e.Objects);
        }
        else {
            ClearTreeView();
        }

        _isBusy = false;
    }

    private void SetTreeViewSettings() {
        EntitiesFilter = new EntitiesTreeFilter([FilterType.None], true, true, true);
        TreeViewModel.ShowEntityIcons = false;
        // One read-only name column bound to DisplayName, 100 pixels wide, with custom sorting and
        // value filtering.
        TreeViewModel.Columns = [
            new TextColumnViewModel {
                AllowSorting = DefaultBoolean.True,
                FieldName = nameof(LCObject.DisplayName),
                FilterMode = ColumnFilterMode.Value,
                Header = Resources.Name,
                ReadOnly = true,
                SortMode = ColumnSortMode.Custom,
                Width = new GridColumnWidth(100, GridColumnUnitType.Pixel)
            }
        ];
    }

    private void InitToolbarMenu() {
        // Buttons sharing a SeparatorId form one group. Add is enabled unless the first selected
        // object is a port, and AddObjectByPriority then decides between adding a group and adding
        // a device.
        var buttons = new ObservableCollection<BaseButtonVM>();

        // кнопки операций над объектами
        buttons.Add(new ButtonVM(Resources.Add, ToolbarIcons.Add, _ => { AddObjectByPriority(); },
            _ => _addressingManager.SelectedAddressDevices.FirstOrDefault() is not LCAddressDevicePort) { SeparatorId = 0 });

        // кнопки представления дерева
        buttons.Add(new ButtonVM(Resources.CollapseAll, ToolbarIcons.Collapse, TreeViewModel.CollapseAllCmd) { SeparatorId = 0 });
        buttons.Add(new ButtonVM(Resources.ExpandAll, ToolbarIcons.Expand, TreeViewModel.ExpandAllCmd) { SeparatorId = 0 });
        // Filter popup from the base class, shown as the dropdown of the Filter root button.
        var filter = InitFilterPopup(false, false);
        buttons.Add(new RootButtonVM(Resources.Filter, ToolbarIcons.Filter, filter) { SeparatorId = 1 });
        // Delete is enabled only while the manager has at least one selected object.
        buttons.Add(new ButtonVM(Resources.Delete, ToolbarIcons.Remove, _ => { RemoveDeviceObjects(); },
            _ => _addressingManager.SelectedAddressDevices.Any()) { SeparatorId = 2 });

        // Runs SetColorToDevicesCommand with the interaction service, the manager and the scenario
        // player.
        buttons.Add(new ButtonVM(Resources.TestingLab, ToolbarIcons.TestingLab, new SetColorToDevicesCommand(_interactionService, _addressingManager, _scenarioPlayer)) { SeparatorId = 6 });
        // Refresh asks the manager to ping the devices.
        buttons.Add(new ButtonVM(Resources.Refresh, ToolbarIcons.Check, new Base.Command(() => _addressingManager.PingDevices())) { SeparatorId = 7 });
        ToolbarMenu = buttons;
    }

    private void InitContextMenu() {
        // Adding a group is allowed with nothing selected or when the first selected object is a
        // group; adding a device uses the same port rule as the toolbar button.
        var menu = new ObservableCollection<BaseButtonVM> {
            new ButtonVM(Resources.Cmd_AddDeviceGroup, _ => AddDeviceGroup(),
                _ => !_addressingManager.SelectedAddressDevices.Any() || _addressingManager.SelectedAddressDevices.FirstOrDefault() is LCAddressDeviceGroup),

            new ButtonVM(Resources.Cmd_AddAddressDevice, _ => AddDevice(),
                _ => _addressingManager.SelectedAddressDevices.FirstOrDefault() is not LCAddressDevicePort),

            new RootButtonVM(Resources.ContextMenu_Collapse,
                [
                    new ButtonVM(Resources.ContextMenu_CollapseAll, TreeViewModel.CollapseAllCmd),
                    new ButtonVM(Resources.ContextMenu_CollapseToParent, TreeViewModel.CollapseToParent),
                    new ButtonVM(Resources.ContextMenu_CollapseChildren, TreeViewModel.CollapseChildren)
                ], true),

            new ButtonVM(Resources.Delete, ToolbarIcons.Remove, _ => { RemoveDeviceObjects(); },
                _ => _addressingManager.SelectedAddressDevices.Any())
        };
        TreeViewModel.ContextMenuVM = menu;
    }

    /// <summary>
    /// With an empty selection a group is added, otherwise a device; for example, with one device
    /// selected AddDevice runs with that device.
    /// </summary>
    private void AddObjectByPriority() {
        if (!_addressingManager.SelectedAddressDevices.Any())
            AddDeviceGroup();
        else
            AddDevice();
    }

    private void AddDeviceGroup() {
        // Takes the first selected group and skips devices and ports; when there is none, null
        // goes to the command.
        var selectedObj = _addressingManager.SelectedAddressDevices.FirstOrDefault(x => x is LCAddressDeviceGroup);
        new AddDeviceGroupCmd(_addressingManager).Execute(selectedObj);
    }

    private void AddDevice() {
        // Takes the first selected object of any type, so the callers' port check is what keeps a
        // port from reaching the command.
        var selectedObj = _addressingManager.SelectedAddressDevices.FirstOrDefault();
        new AddAddressDeviceCmd(_addressingManager, _interactionService).Execute(selectedObj);
    }

    private void RemoveDeviceObjects() {
        // Removal of every selected object goes through the shared HistoryCommandBuilder with a
        // caption resource instead of editing the tree directly.
        HistoryCommandBuilder.Current.RemoveAddressObjects(_addressingManager.SelectedAddressDevices, Resources.Cmd_RemoveDeviceObjects);
    }

    /// <summary>
    /// Double-clicking an item has no effect in this tree.
    /// </summary>
    protected override void OnTreeViewItemDoubleClicked(EntityTreeItem obj) {
    }

    #region Tree

    protected override EntityTreeItem CreateTreeItem(LCObject context) {
        return _factory.Get(context);
    }
    protected override void OnTreeViewSelectionChanged() {
        // Nothing is reported while the base flag disables reactions or while an update from the
        // manager is in progress.
        if (!_reactOnChangeSelection || _isBusy) return;
        var selection = TreeViewModel.SelectedItems.Select(a => a.Context).ToList();
        SelectionChanged?.Invoke(selection.OfType<LCAddressObject>().ToList());
    }

    #endregion
}
