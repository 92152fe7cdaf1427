/*
 * Drives the address map of one DMX universe: each address lamp in the universe becomes an
 * AddressMapData block on a 32-column grid. Items are built from the addressing manager on
 * construction. After that they are kept in step by the manager's ObjectsUpdated event and by each
 * lamp's address and reverse events. Map selection is pushed to the scene through
 * HistoryCommandBuilder, and the delete, magnify and start-address commands record their changes
 * the same way. Unsubscribe detaches every handler this class attached and is meant to be called
 * when the view model is discarded.
 */
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Utils.CustomEventArgs;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Enums;
using AlbeDor.ViewModel.MenuVM;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace AlbeDor.ViewModel.Controls.AddressMap
{
    public class AddressMapViewModel : Notifier
    {
        private readonly IAddressingManager _addressingManager;
        private ObservableCollection<BaseButtonVM> _menuVM;
        private HashSet<LCAddressLamp> _addressLamps;

        /// <summary>
        /// A null universe leaves the map empty with zero rows. In that case Visible reports
        /// Collapsed and HasSelection keeps the commands disabled.
        /// </summary>
        public AddressMapViewModel(IAddressingManager addressingManager, LCAddressUniverse universe, List<LCLamp> selectedLamps)
        {
            // The lamp set and the selection list must exist before CreateAddressItems runs,
            // because it records subscriptions in the set and appends preselected items to the
            // list.
            _addressLamps = new HashSet<LCAddressLamp>();
            _addressingManager = addressingManager;
            _addressingManager.ObjectsUpdated += AddressingManager_ObjectsUpdated;
            AddressItems = new ObservableCollection<AddressMapData>();
            SelectedAddressItems = new List<AddressMapData>();
            Universe = universe;
            ColumnsCount = 32;
            if (Universe != null)
            {
                // ColumnsCount has to be set first. A 512-address universe gives 512 / 32 = 16
                // rows, and integer division drops any remainder.
                RowsCount = (int)Universe.DmxSize / ColumnsCount;
                CreateAddressItems(selectedLamps);
            }

            DeleteCommand = new RelayCommand((_) => { DeleteSelectedAddressLamps(); }, (_) => HasSelection());
            AddressMapSelectionChanged = new Command(OnAddressMapSelectionChanged);
            MagnifyOnSceneCommand = new RelayCommand((_) => { MagnifyOnScene(); }, (_) => HasSelection());
            ChangeStartAddressCommand = new RelayCommand((o) => ChangeStartAddress(o as AddressMapData));

            CreateCommands();
        }

        public RelayCommand DeleteCommand { get; }
        public Command AddressMapSelectionChanged { get; }
        public RelayCommand MagnifyOnSceneCommand { get; }
        public RelayCommand ChangeStartAddressCommand { get; }

        private void MagnifyOnScene()
        {
            // Only items whose Data is an address lamp contribute, and each one maps to its scene
            // lamp through LampId.
            IEnumerable<int> selectedIds = SelectedAddressItems.Select(x => x.Data).OfType<LCAddressLamp>().Select(x => x.LampId);
            HistoryCommandBuilder.Current.SelectAndMagnifyToSceneObjects(selectedIds.ToList());
        }

        /// <summary>
        /// Reads SelectedAddressItems as it stands at the moment of the call and selects the
        /// matching scene objects.
        /// </summary>
        public void OnAddressMapSelectionChanged()
        {
            IEnumerable<int> selectedIds = SelectedAddressItems.Select(x => x.Data).OfType<LCAddressLamp>().Select(x => x.LampId);
            HistoryCommandBuilder.Current.SelectObjects(selectedIds.ToList());
        }

        private void DeleteSelectedAddressLamps()
        {
            // Item ids are address lamp ids (see CreateAddressItems), so the manager can resolve
            // them back to the lamps to remove.
            List<LCAddressLamp> selectedLamps = _addressingManager.GetLcObjectsById(SelectedAddressItems.Select(x => x.Id).ToList()).OfType<LCAddressLamp>().ToList();
            HistoryCommandBuilder.Current.RemoveAddressLamps(selectedLamps);
        }


        /// <summary>
        /// Records the item's current StartAddress as the lamp's address in this universe. A null
        /// item is ignored.
        /// </summary>
        private void ChangeStartAddress(AddressMapData addressMapData)
        {
            if (addressMapData != null)
            {
                LCAddressLamp addressLamp = addressMapData.Data as LCAddressLamp;
                HistoryCommandBuilder.Current.ChangeLampAddress(Universe, addressMapData.StartAddress, addressLamp);
            }
        }

        /// <summary>
        /// Commands are disabled without a universe. Otherwise they need at least one selected
        /// item, and a null selection list counts as none.
        /// </summary>
        private bool HasSelection()
        {
            if (Visible != Visibility.Visible)
            {
                return false;
            }

            return SelectedAddressItems?.Count > 0;
        }

        private void AddressingManager_ObjectsUpdated(object sender, UpdateObjectsEventArgs e)
        {
            // Events are ignored while no universe is shown, because the filters below read
            // Universe.Id.
            if (Visible != Visibility.Visible) return;
            switch (e.Action)
            {
                case InformAction.Add:
                    {
                        // Only lamps parented to this universe are added, and the new items are
                        // never preselected.
                        List<LCAddressLamp> filteredObjects = e.Objects.OfType<LCAddressLamp>().Where(x => x.ParentId == Universe.Id).ToList();
                        List<AddressMapData> newItems = CreateAddressItems(filteredObjects, null);
                        AddressItems.AddRange(newItems);
                        break;
                    }
                case InformAction.Remove:
                    {
                        List<LCAddressLamp> filteredObjects = e.Objects.OfType<LCAddressLamp>().Where(x => x.ParentId == Universe.Id).ToList();
                        RemoveFromMap(filteredObjects.Select(x => x.Id).ToArray());
                        break;
                    }
                case InformAction.RemoveAll:
                    {
                        // RemoveAll swaps in a new empty collection, which notifies bindings. The
                        // lamps recorded in _addressLamps keep their subscriptions.
                        AddressItems = new ObservableCollection<AddressMapData>();
                        break;
                    }
            }
        }

        /// <summary>
        /// Visible is derived from Universe and raises no change notification. Universe is
        /// get-only, so its value is fixed after construction.
        /// </summary>
        public Visibility Visible => Universe != null ? Visibility.Visible : Visibility.Collapsed;
        public LCAddressUniverse Universe { get; }

        private ObservableCollection<AddressMapData> _addressItems;
        public ObservableCollection<AddressMapData> AddressItems
        {
            get => _addressItems;
            set
            {
                if (_addressItems != value)
                {
                    _addressItems = value;
                    NotifyPropertyChanged("AddressItems");
                }
            }
        }

        private List<AddressMapData> _selectedAddressItems;
        /// <summary>
        /// Assigning a new list notifies bindings. Adding to the existing list, as
        /// CreateAddressItems does, raises no notification.
        /// </summary>
        public List<AddressMapData> SelectedAddressItems
        {
            get => _selectedAddressItems;
            set
            {
                _selectedAddressItems = value;
                NotifyPropertyChanged(nameof(SelectedAddressItems));
            }
        }

        public int RowsCount { get; private set; }
        public int ColumnsCount { get; }

        public ObservableCollection<BaseButtonVM> MenuVM
        {
            get => _menuVM;
            set
            {
                _menuVM = value;
                NotifyPropertyChanged(nameof(MenuVM));
            }
        }

        private void CreateCommands()
        {
            // Fills the backing field directly, so no MenuVM notification is raised.
            _menuVM = new ObservableCollection<BaseButtonVM>();

            _menuVM.Add(new ButtonVM(Resources.Delete, ToolbarIcons.Remove, DeleteCommand)
            { SeparatorId = 0 });

            _menuVM.Add(new ButtonVM(Resources.Select, ToolbarIcons.Selection, MagnifyOnSceneCommand)
            { SeparatorId = 1 });
        }

        public void UnselectAddressItems()
        {
            SelectedAddressItems = new List<AddressMapData>();
        }

        /// <summary>
        /// Replaces the selection with the items whose Data is the same object as each lamp's
        /// AddressData. Lamps with no item on this map are skipped, so an empty result clears the
        /// selection.
        /// </summary>
        public void TryToSelectLampsOnMap(List<LCLamp> lamps)
        {
            var selectedAddressData = new List<AddressMapData>();
            foreach (var lcLamp in lamps)
            {
                AddressMapData addressMapData = AddressItems.FirstOrDefault(x => x.Data == lcLamp.AddressData);
                if (addressMapData == null) { continue; }
                selectedAddressData.Add(addressMapData);
            }

            SelectedAddressItems = selectedAddressData;
        }

        /// <summary>
        /// Builds one item per address lamp, keyed by the lamp's Id and sized by its footprint. The
        /// hash set ensures each lamp's events are subscribed to only once, even when a later Add
        /// passes the same lamp again. Items whose scene lamp id matches a selected lamp are
        /// appended to SelectedAddressItems.
        /// </summary>
        private List<AddressMapData> CreateAddressItems(List<LCAddressLamp> addressLamps, List<LCLamp> selectedLamps)
        {
            List<AddressMapData> addressItems = new List<AddressMapData>();
            foreach (var addressLamp in addressLamps)
            {
                var item = new AddressMapData(addressLamp.Id)
                {
                    CellsCount = addressLamp.GetFootprint(),
                    StartAddress = addressLamp.LampAddress,
                    IsReverse = addressLamp.IsReverse,
                    Data = addressLamp
                };

                addressItems.Add(item);

                if (_addressLamps.Add(addressLamp))
                {
                    addressLamp.IsReverseChanged += AddressLamp_IsReverseChanged;
                    addressLamp.IsAddressChanged += AddressLamp_IsAddressChanged;
                }

                if (selectedLamps != null && selectedLamps.Any(x => x.Id == addressLamp.LampId))
                {
                    SelectedAddressItems.Add(item);
                }
            }

            return addressItems;
        }

        private AddressMapData GetAddressMapData(LCAddressLamp addressLamp)
        {
            // Compares by reference, so only the item built for this exact lamp object is found.
            return AddressItems.FirstOrDefault(x => ReferenceEquals(x.Data, addressLamp));
        }

        private void AddressLamp_IsAddressChanged(LCAddressLamp addressLamp)
        {
            AddressMapData addressMapData = GetAddressMapData(addressLamp);

            if (addressMapData != null)
            {
                // Setting StartAddress raises the item's StartAddressChanged event and its
                // property notifications. An unchanged address does nothing.
                addressMapData.StartAddress = addressLamp.LampAddress;
            }
        }


        private void AddressLamp_IsReverseChanged(LCAddressLamp addressLamp)
        {
            AddressMapData addressMapData = GetAddressMapData(addressLamp);

            if (addressMapData != null)
            {
                addressMapData.IsReverse = addressLamp.IsReverse;
            }
        }

        /// <summary>
        /// Loads every lamp parented to the universe and replaces AddressItems with a fresh
        /// collection.
        /// </summary>
        private void CreateAddressItems(List<LCLamp> selectedLamps)
        {
            IReadOnlyCollection<LCAddressLamp> addressLamps = _addressingManager.GetPrimitives<LCAddressLamp>(x => x.ParentId == Universe.Id);
            var items = CreateAddressItems(addressLamps.ToList(), selectedLamps);
            AddressItems = new ObservableCollection<AddressMapData>(items);
        }

        /// <summary>
        /// Collects the matching indices in ascending order and removes them all in one
        /// RemoveMultiple call.
        /// </summary>
        private void RemoveFromMap(int[] addressLampIds)
        {
            List<int> removeIndexes = new List<int>();
            for (int i = 0; i < AddressItems.Count; i++)
            {
                if (addressLampIds.Contains(AddressItems[i].Id))
                {
                    removeIndexes.Add(i);
                }
            }

            AddressItems.RemoveMultiple(removeIndexes.ToArray());
        }

        /// <summary>
        /// Detaches the manager handler and every lamp handler recorded in _addressLamps, then
        /// drops the set. CreateAddressItems relies on that set, so the instance is not meant to
        /// build items after this call.
        /// </summary>
        public void Unsubscribe()
        {
            _addressingManager.ObjectsUpdated -= AddressingManager_ObjectsUpdated;
            foreach (var addressLamp in _addressLamps)
            {
                addressLamp.IsReverseChanged -= AddressLamp_IsReverseChanged;
                addressLamp.IsAddressChanged -= AddressLamp_IsAddressChanged;
            }
            _addressLamps = null;
        }
    }
}
