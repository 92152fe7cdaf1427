/*
 * Hosts the device tree and a property grid and keeps three selections in step: the tree's, the
 * addressing manager's and the grid's. While the block is active, a tree selection refreshes the
 * grid, is written to the manager and is reapplied to the tree, and a manager selection change
 * refreshes the grid and the tree. The handlers are attached in Activate and detached in
 * Deactivate, so none of this syncing happens while the block is inactive.
 */
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.LT;
using AlbeDor.Model.Tools;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Services;

namespace AlbeDor.ViewModel.Blocks;

public class DevicesViewModel : BlockVM {
    private readonly IAddressingManager _addressingManager;
    private readonly IInteractionService _interactionService;
    private readonly ITreeVMFactory _treeVMFactory;

    public DevicesViewModel(IAddressingManager addressingManager, IInteractionService interactionService, IScenarioPlayer scenarioPlayer, ITreeVMFactory treeVMFactory) {
        _addressingManager = addressingManager;
        _interactionService = interactionService;
        _treeVMFactory = treeVMFactory;
        // The tree and the grid are created once and live as long as this block.
        DevicesTreeViewModel = new DevicesTreeViewModel(_addressingManager, _interactionService, scenarioPlayer);
        PropertyGridViewModel = new PropertyGridViewModel();
    }
    public DevicesTreeViewModel DevicesTreeViewModel { get; }
    public PropertyGridViewModel PropertyGridViewModel { get; }

    #region BlockVM
    protected override void Activate() {
        base.Activate();

        // Tree-to-manager and manager-to-tree syncing both start only here.
        DevicesTreeViewModel.SelectionChanged += AddressingTreeSelectionChanged;
        _addressingManager.SelectedDeviceObjectsChanged += SelectedDeviceObjectsChanged;
    }

    protected override void Deactivate() {
        base.Deactivate();
        DevicesTreeViewModel.SelectionChanged -= AddressingTreeSelectionChanged;
        _addressingManager.SelectedDeviceObjectsChanged -= SelectedDeviceObjectsChanged;
    }

    #endregion
    #region Управление свойствами объекта

    /// <summary>
    /// The grid is refreshed first, then the selection is stored in the manager, then the tree
    /// items are selected to match the same list.
    /// </summary>
    private void AddressingTreeSelectionChanged(List<LCAddressObject> addressObjects) {
        var selected = addressObjects.Cast<LCObject>().ToList();
        UpdatePropertyGrid(selected);
        _addressingManager.SelectedAddressDevices = addressObjects;
        DevicesTreeViewModel.SelectTreeViewItems(selected);
    }

    /// <summary>
    /// Reads the selection back from the manager so the grid and the tree reflect changes made
    /// outside the tree.
    /// </summary>
    private void SelectedDeviceObjectsChanged() {
        var selected = _addressingManager.SelectedAddressDevices
            .Cast<LCObject>().ToList();

        UpdatePropertyGrid(selected);
        DevicesTreeViewModel.SelectTreeViewItems(selected);
    }
    
    /// <summary>
    /// The factory builds a single view model from the whole list, which the grid shows with the
    /// standard appearance.
    /// </summary>
    private void UpdatePropertyGrid(List<LCObject> objects) {
        var vm = _treeVMFactory.GetViewModel(objects);
        PropertyGridViewModel.SetSelection(vm, VisualAppearenceTypes.Standart);
    }
    
    #endregion
}
