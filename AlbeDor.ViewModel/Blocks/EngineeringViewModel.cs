/*
 * Keeps an address map in step with the lamp selection and the addressing manager's selected
 * universes. Activate attaches two handlers and Deactivate detaches them. A lamp selection change
 * finds the universes holding the selected lamps' addresses and passes them to the addressing
 * manager. A change of selected universe objects rebuilds the address map and announces it to the
 * view.
 */
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.LT;
using AlbeDor.Model.Tools;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Controls.AddressMap;
using AlbeDor.ViewModel.MenuVM;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using AlbeDor.ViewModel.Services;

namespace AlbeDor.ViewModel.Blocks;

public class EngineeringViewModel : BlockVM
{
    private readonly IAddressingManager _addressingManager;
    private readonly ISelection _selection;

    public bool ReactOnUniverseSelection { get; private set; } = true;

    public EngineeringViewModel(SceneManager sceneManager, IAddressingManager addressingManager, ISelection selection, ITreeVMFactory treeVmFactory,
        IInteractionService interactionService)
    {
        _addressingManager = addressingManager ?? throw new ArgumentNullException(nameof(IAddressingManager));
        _selection = selection ?? throw new ArgumentNullException(nameof(_selection));

        if (interactionService == null)
        {
            throw new ArgumentNullException(nameof(interactionService));
        }

        AddressesViewModel = new AddressingCreationViewModel(selection, sceneManager, _addressingManager, treeVmFactory, interactionService);
    }

    public AddressingCreationViewModel AddressesViewModel { get; }
    /// <summary>
    /// Stays null until the first SelectedUniverseObjectsChanged event, hence the null-conditional
    /// calls below.
    /// </summary>
    public AddressMapViewModel AddressMapViewModel { get; set; }
    /// <summary>
    /// Empty when no universe is selected; otherwise the localized Selected text, a dash and the
    /// universe's display name.
    /// </summary>
    public string SelectedUniverseName => _addressingManager.SelectedUniverse != null ? AlbeDor.UI.Strings.Resources.Selected + " - " + _addressingManager.SelectedUniverse.DisplayName : string.Empty;
    public ObservableCollection<BaseButtonVM> MenuVm { get; }

    protected override void Activate()
    {
        base.Activate();

        // Подписываемся на изменения
        _selection.Changed += SelectionChanged;
        _addressingManager.SelectedUniverseObjectsChanged += SelectedUniverseObjectsChanged;
    }

    protected override void Deactivate()
    {
        base.Deactivate();

        // Отписываемся от изменения
        _selection.Changed -= SelectionChanged;
        // Removes the same two handlers Activate added; left attached, they would keep reaching
        // this instance after deactivation.
        _addressingManager.SelectedUniverseObjectsChanged -= SelectedUniverseObjectsChanged;
    }

    private void SelectedUniverseObjectsChanged()
    {
        var selectedUniverse = _addressingManager.SelectedUniverse;

        // The old map is dropped here, so it is unsubscribed before the new one is built from the
        // current universe and lamps.
        AddressMapViewModel?.Unsubscribe();
        AddressMapViewModel = new AddressMapViewModel(_addressingManager, selectedUniverse, _selection.Lamps);
        NotifyPropertyChanged(nameof(AddressMapViewModel));
        NotifyPropertyChanged(nameof(SelectedUniverseName));
    }

    private void SelectionChanged(object sender, EventArgs e)
    {
        // With no lamps selected, highlighted address items are cleared only while
        // ReactOnUniverseSelection is false; otherwise the map is left as is.
        if (_selection.Lamps.Count == 0)
        {
            if (!ReactOnUniverseSelection)
                AddressMapViewModel?.UnselectAddressItems();

            return;
        }

        var addressesForSelectedLamps = _selection.Lamps
            .Select(x => x.AddressData)
            .Where(x => x != null)
            .ToList();

        if (!addressesForSelectedLamps.Any())
        {
            AddressMapViewModel?.UnselectAddressItems();

            return;
        }

        // The set merges lamps sharing a universe, e.g. addresses in universes 1, 1 and 2 give {1,
        // 2}.
        var universeIds = addressesForSelectedLamps
            .Select(x => x.ParentId)
            .ToHashSet();

        var addressUniversesForSelectedAddresses = _addressingManager.GetLcObjectsById(universeIds.ToList())
            .OfType<LCAddressUniverse>()
            .ToList();

        // If no id resolves to a universe, the map keeps its current selection.
        if (!addressUniversesForSelectedAddresses.Any())
            return;

        try
        {
            // The flag reads false only while the two calls below run, and the finally restores it
            // even if either throws.
            ReactOnUniverseSelection = false;
            _addressingManager.SelectedUniverseObjects = addressUniversesForSelectedAddresses.Cast<LCAddressObject>().ToList();
            AddressMapViewModel?.TryToSelectLampsOnMap(_selection.Lamps);
        }
        finally
        {
            ReactOnUniverseSelection = true;
        }
    }
}
