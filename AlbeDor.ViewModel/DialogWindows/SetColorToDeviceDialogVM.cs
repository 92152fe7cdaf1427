/*
 * Drives a dialog that lights a chosen set of addressed lamps with the colour picked in an
 * embedded colour picker. Each public constructor gathers devices, ports, universes and lamps from
 * one kind of selection through the addressing manager, records each lamp's pixel count, keeps the
 * manager's registered map and LC map, and rebuilds the LC map from the gathered objects. Starting
 * the picker switches all lamps off and runs a 100 ms timer that paints every pixel of each
 * gathered lamp with the current colour; stopping disposes the timer. Unsubscribe must be called
 * when the dialog closes: it writes the kept maps back to the manager, stops the timer and
 * detaches from the picker.
 */
using AlbeDor.CommonEntities.Color;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Hardware.Data.LCContainers;
using AlbeDor.Model;
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.LT;
using AlbeDor.Model.Tools;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Controls;
using AlbeDor.ViewModel.Services;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace AlbeDor.ViewModel.DialogWindows
{
    public class SetColorToDeviceDialogVM: BaseDialogViewModel
    {
        /// <summary>
        /// Created on each start and disposed on stop or Unsubscribe; its callback runs on a
        /// thread-pool thread.
        /// </summary>
        private Timer? _timer;
        /// <summary>
        /// Lamp id to pixel count, filled by the FillAddressObjects overloads; sets the length of
        /// each lamp's colour array in OnTimerTick.
        /// </summary>
        private readonly Dictionary<int, int> _lampsIdPixelsCount;
        private readonly IColorsMap _colorsMap;
        /// <summary>
        /// Colour for which _lampsColor was last built, so a tick rebuilds the arrays only after
        /// the picker's colour changes.
        /// </summary>
        private CompositeColor _selectedColor;
        /// <summary>
        /// Stays null until the first tick that sees a colour different from _selectedColor; while
        /// null, ticks send nothing.
        /// </summary>
        private Dictionary<int, CompositeColor[]>? _lampsColor;

        private readonly IAddressingManager? _addressingManager;
        /// <summary>
        /// Everything gathered from the selection; handed to RebuildLcMap as the objects the LC map
        /// is built from.
        /// </summary>
        private readonly List<LCAddressObject> _addressObjects;
        /// <summary>
        /// This map and _lcMap are read from the manager after gathering and before RebuildLcMap,
        /// then written back in Unsubscribe.
        /// </summary>
        private readonly LCAddressRegisteredMap _addressRegisteredMap;
        private readonly LCMap _lcMap;

        /// <summary>
        /// Shared setup for every public constructor: creates the collections that the
        /// FillAddressObjects overloads fill afterwards, builds the picker, and subscribes to its
        /// events, which Unsubscribe detaches.
        /// </summary>
        private SetColorToDeviceDialogVM(CompositeColor compositeColor,
                                        List<LCLamp>? lamps,
                                        bool displayWhiteComponent,
                                        bool displayAmberComponent,
                                        ISettingsService settingsService,
                                        IInteractionService interactionService,
                                        IColorsMap colorsMap)
        {
            _colorsMap = colorsMap;

            _addressObjects = new List<LCAddressObject>();
            _lampsIdPixelsCount = new Dictionary<int, int>();

            ColorPickerViewModel = new ColorPickerControlViewModel(compositeColor, lamps,
                                                                   displayWhiteComponent, displayAmberComponent,
                                                                   settingsService, interactionService);

            ColorPickerViewModel.CancelClicked += ColorPickerViewModel_CancelClicked;
            ColorPickerViewModel.StartStopClicked += ColorPickerViewModel_StartStopClicked;
        }

        public SetColorToDeviceDialogVM(CompositeColor compositeColor,
                                        List<LCLamp>? lamps,
                                        bool displayWhiteComponent,
                                        bool displayAmberComponent,
                                        ISettingsService settingsService,
                                        IInteractionService interactionService,
                                        IColorsMap colorsMap,
                                        IAddressingManager addressingManager)
            : this(compositeColor, lamps,
                   displayWhiteComponent, displayAmberComponent,
                   settingsService, interactionService,
                   colorsMap)
        {
            _addressingManager = addressingManager;

            // Only lamps that carry address data are gathered; with none, the LC map is rebuilt
            // from an empty set.
            List<LCAddressLamp> addressLamps = [.. lamps.Select(x => x.AddressData)
                                            .Where(x => x != null)];

            if (addressLamps.Count > 0)
            {
                FillAddressObjects(addressLamps);
            }

            // Read before RebuildLcMap so the references held by the manager before the rebuild
            // are the ones Unsubscribe writes back.
            _addressRegisteredMap = _addressingManager.LCAddressRegisteredMap;
            _lcMap = _addressingManager.LcMap;

            _addressingManager.RebuildLcMap([.. _addressObjects.Cast<LCObject>()]);
        }

        public SetColorToDeviceDialogVM(CompositeColor compositeColor,
                                        List<LCAddressDeviceGroup> addressGroups,
                                        bool displayWhiteComponent,
                                        bool displayAmberComponent,
                                        ISettingsService settingsService,
                                        IInteractionService interactionService,
                                        IColorsMap colorsMap,
                                        IAddressingManager addressingManager)
            : this(compositeColor, null,
                   displayWhiteComponent, displayAmberComponent,
                   settingsService, interactionService,
                   colorsMap)
        {
            _addressingManager = addressingManager;
            // Walks down through nested groups; the groups themselves are not added, only the
            // devices under them and their contents.
            FillAddressObjects(addressGroups);

            _addressRegisteredMap = _addressingManager.LCAddressRegisteredMap;
            _lcMap = _addressingManager.LcMap;

            _addressingManager.RebuildLcMap([.. _addressObjects.Cast<LCObject>()]);
        }

        public SetColorToDeviceDialogVM(CompositeColor compositeColor,
                                        List<LCAddressDevice> addressDevices,
                                        bool displayWhiteComponent,
                                        bool displayAmberComponent,
                                        ISettingsService settingsService,
                                        IInteractionService interactionService,
                                        IColorsMap colorsMap,
                                        IAddressingManager addressingManager)
            : this(compositeColor, null,
                   displayWhiteComponent, displayAmberComponent,
                   settingsService, interactionService,
                   colorsMap)
        {
            _addressingManager = addressingManager;
            FillAddressObjects(addressDevices);

            _addressRegisteredMap = _addressingManager.LCAddressRegisteredMap;
            _lcMap = _addressingManager.LcMap;

            _addressingManager.RebuildLcMap([.. _addressObjects.Cast<LCObject>()]);
        }

        public SetColorToDeviceDialogVM(CompositeColor compositeColor,
                                        List<LCAddressDevicePort> addressPorts,
                                        bool displayWhiteComponent,
                                        bool displayAmberComponent,
                                        ISettingsService settingsService,
                                        IInteractionService interactionService,
                                        IColorsMap colorsMap,
                                        IAddressingManager addressingManager)
            : this(compositeColor, null,
                   displayWhiteComponent, displayAmberComponent,
                   settingsService, interactionService,
                   colorsMap)
        {
            _addressingManager = addressingManager;
            FillAddressObjects(addressPorts);

            _addressRegisteredMap = _addressingManager.LCAddressRegisteredMap;
            _lcMap = _addressingManager.LcMap;

            _addressingManager.RebuildLcMap([.. _addressObjects.Cast<LCObject>()]);
        }

        /// <summary>
        /// Its SelectedColor is read on each timer tick, and its Cancel and Start/Stop events drive
        /// this dialog.
        /// </summary>
        public ColorPickerControlViewModel ColorPickerViewModel { get;}

        private void FillAddressObjects(List<LCAddressDeviceGroup> addressDeviceGroups)
        {
            // Breadth-first descent: each pass gathers devices whose parent is one of the current
            // groups, then the child groups of those groups, until a level has no child groups.
            // Example: group 1 with child group 2 gathers devices under 1, then under 2, then
            // stops.
            while (true)
            {
                var devicesId = addressDeviceGroups.Select(x => x.Id).ToList();
                List<LCAddressDevice> addressDevices = [.. _addressingManager.GetPrimitives<LCAddressDevice>(x => devicesId.Contains(x.ParentId))];

                FillAddressObjects(addressDevices);

                List<LCAddressDeviceGroup> nextLevelGroups = [.. _addressingManager.GetPrimitives<LCAddressDeviceGroup>(x => devicesId.Contains(x.ParentId))];

                if (!nextLevelGroups.Any())
                {
                    break;
                }

                addressDeviceGroups = nextLevelGroups;
            }
        }

        /// <summary>
        /// Adds each device, each of its ports and each port's universe, then the lamps whose
        /// parent is that universe.
        /// </summary>
        private void FillAddressObjects(List<LCAddressDevice> addressDevices)
        {
            foreach (var device in addressDevices)
            {
                _addressObjects.Add(device);

                foreach (var devicePort in device.Ports)
                {
                    _addressObjects.Add(devicePort);
                    _addressObjects.Add(devicePort.Universe);

                    if (devicePort.Universe != null)
                    {
                        List<LCAddressLamp> lamps = [.. _addressingManager.GetPrimitives<LCAddressLamp>(x => x.ParentId == devicePort.Universe.Id)];

                        foreach (var lamp in lamps)
                        {
                            // Indexer assignment, so a lamp id met twice keeps the later pixel
                            // count instead of throwing.
                            _lampsIdPixelsCount[lamp.LampId] = lamp.PixelsCount;
                            _addressObjects.Add(lamp);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A port whose parent device is not found is skipped together with its universe and lamps.
        /// </summary>
        private void FillAddressObjects(List<LCAddressDevicePort> devicePorts)
        {
            foreach (var devicePort in devicePorts)
            {
                LCAddressDevice? device = _addressingManager.GetPrimitives<LCAddressDevice>(x => x.Id == devicePort.ParentId).FirstOrDefault();

                if (device != null)
                {
                    _addressObjects.Add(device);
                    _addressObjects.Add(devicePort);
                    _addressObjects.Add(devicePort.Universe);

                    if (devicePort.Universe != null)
                    {
                        List<LCAddressLamp> lamps = [.. _addressingManager.GetPrimitives<LCAddressLamp>(x => x.ParentId == devicePort.Universe.Id)];

                        foreach (var lamp in lamps)
                        {
                            // Dictionary.Add throws if the same lamp id is met twice.
                            _lampsIdPixelsCount.Add(lamp.LampId, lamp.PixelsCount);
                            _addressObjects.Add(lamp);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works upward from lamps: for each lamp's universe it adds the ports using that universe
        /// and the devices holding those ports. handledAddressObjects is keyed by Id so shared
        /// parents are added once; e.g. lamps 5 and 6 in universe 10 look up universe 10 only for
        /// lamp 5.
        /// </summary>
        private void FillAddressObjects(List<LCAddressLamp> addressLamps)
        {
            Dictionary<int, LCAddressObject> handledAddressObjects = new Dictionary<int, LCAddressObject>();

            foreach (var addressLamp in addressLamps)
            {
                // Add throws if two lamps share a LampId.
                _lampsIdPixelsCount.Add(addressLamp.LampId, addressLamp.PixelsCount);
                handledAddressObjects.Add(addressLamp.Id, addressLamp);

                // A lamp's parent is its universe, so a universe already handled for an earlier
                // lamp skips the whole upward lookup.
                if(!handledAddressObjects.ContainsKey(addressLamp.ParentId))
                {
                    LCAddressUniverse? universe = _addressingManager.GetPrimitives<LCAddressUniverse>(x => x.Id == addressLamp.ParentId).FirstOrDefault();

                    if (universe != null)
                    {
                        handledAddressObjects.Add(universe.Id, universe);

                        var ports = _addressingManager.GetPrimitives<LCAddressDevicePort>(x => x.Universe == universe).ToList();

                        foreach (var port in ports)
                        {
                            // The device lookup runs only the first time a port is seen; a device
                            // already present is overwritten with the same key.
                            if (handledAddressObjects.TryAdd(port.Id, port))
                            {
                                LCAddressDevice? device = _addressingManager.GetPrimitives<LCAddressDevice>(x => x.Ports.Contains(port)).FirstOrDefault();

                                if (device != null)
                                {
                                    handledAddressObjects[device.Id] = device;
                                }
                            }
                        }
                    }
                }
            }

            // Added only after every lamp is handled, so each object appears once in
            // _addressObjects.
            _addressObjects.AddRange(handledAddressObjects.Values);
        }

        private void ColorPickerViewModel_StartStopClicked(bool isStarted)
        {
            // Disposes any running timer first, so repeated starts never leave two timers painting
            // at once.
            _timer?.Dispose();

            if (!isStarted)
            {
                return;
            }

            // Clears everything on devices and on screen so only the gathered lamps show the
            // picked colour.
            _colorsMap.SwitchOffAllLampsDevices();
            _colorsMap.SwitchOffAllLampsOnScreen();

            // First tick after 100 ms, then every 100 ms until disposed.
            _timer = new Timer(_ => OnTimerTick(), null, 100, 100);
        }

        /// <summary>
        /// Runs on the timer thread. Rebuilds per-pixel arrays only on a colour change, but resends
        /// the whole map and refreshes on every tick. Example: lamp 3 with 4 pixels gets [c, c, c,
        /// c].
        /// </summary>
        private void OnTimerTick()
        {
            // The cache survives a stop, so restarting with an unchanged colour reuses the arrays
            // already built.
            if (_selectedColor != SelectedColor)
            {
                _selectedColor = SelectedColor;
                _lampsColor = new Dictionary<int, CompositeColor[]>();

                foreach (var lampId in _lampsIdPixelsCount)
                {
                    _lampsColor.Add(lampId.Key, [.. Enumerable.Repeat(SelectedColor, lampId.Value)]);
                }
            }

            if (_lampsColor != null)
            {
                _colorsMap.SetColors(_lampsColor, true);
                _colorsMap.Refresh();
            }
        }

        /// <summary>
        /// Picker's cancel closes the dialog through the base class's CancelCommand.
        /// </summary>
        private void ColorPickerViewModel_CancelClicked()
        {
            CancelCommand.Execute();
        }

        /// <summary>
        /// Called when the dialog closes; gives the manager back the maps read in the constructor,
        /// then stops the timer and detaches from the picker.
        /// </summary>
        public void Unsubscribe()
        {
            // Registers the kept maps first, then assigns them back to the manager's properties.
            _addressingManager.RegisterDeviceMap(_addressRegisteredMap, _lcMap);
            _addressingManager.LcMap = _lcMap;
            _addressingManager.LCAddressRegisteredMap = _addressRegisteredMap;

            _timer?.Dispose();

            ColorPickerViewModel.Unsubscribe();
            ColorPickerViewModel.CancelClicked -= ColorPickerViewModel_CancelClicked;
            ColorPickerViewModel.StartStopClicked -= ColorPickerViewModel_StartStopClicked;
        }

        /// <summary>
        /// Read live from the picker, so each tick sees the current choice without any change
        /// event.
        /// </summary>
        public CompositeColor SelectedColor => ColorPickerViewModel.SelectedColor;
    }
}
