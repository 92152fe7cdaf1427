using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Hardware.Data.LCContainers;
using AlbeDor.Hardware.Equipment;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.Entities.Addressing.CreationParams;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Exceptions;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Utils.CustomEventArgs;
using AlbeDor.UI.Strings;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace AlbeDor.Model.LT
{
    /// <summary>
    /// Registry of the addressing objects: device groups, devices and their ports, universe groups,
    /// universes and the lamps addressed in them. It builds the map the hardware sends by (which
    /// universe goes out of which device, which channels each lamp fills) from these objects,
    /// addresses projected lamps automatically, and saves them to Addressing.lcez in the project
    /// folder.
    /// </summary>
    public class AddressingManager : BaseLCObjectsManager, IAddressingManager
    {
        private const string AddressingFileName = "Addressing.lcez";
        /// <summary>
        /// The Art-Net UDP port.
        /// </summary>
        private const int ArtNetPort = 6454;
        private const int PingTimeout = 1000;

        private readonly HardwareManager _hardwareManager;
        private readonly IColorsMap _colorsMap;
        private readonly IVersionControlManagerEx _versionControlManagerEx;

        private List<LCAddressObject> _selectedAddressDevices = new();
        private List<LCAddressObject> _selectedUniverseObjects = new();

        public event EventHandler<UpdateObjectsEventArgs> ObjectsUpdated;
        public event Action SelectedUniverseObjectsChanged;
        public event Action SelectedDeviceObjectsChanged;
        public event Action LicenseChanged;

        /// <summary>
        /// The colours the players write for the lamps go out to the devices through the hardware
        /// manager, laid out by the registered map.
        /// </summary>
        public AddressingManager(HardwareManager hardwareManager, IColorsMap colorsMap, IVersionControlManagerEx versionControlManagerEx)
        {
            _hardwareManager = hardwareManager;
            _colorsMap = colorsMap;
            _versionControlManagerEx = versionControlManagerEx;
            LcMap = new LCMap();
            LCAddressRegisteredMap = new LCAddressRegisteredMap { RegisteredLamps = new List<LCAddressRegisteredLamp>() };
            _hardwareManager.LicenseChanged += () => LicenseChanged?.Invoke();
            _colorsMap.OnColorsInBytesChange += _hardwareManager.SendFrame;
        }

        #region Properties
        public LCMap LcMap { get; set; }

        public LCAddressRegisteredMap LCAddressRegisteredMap { get; set; }

        public List<LCAddressObject> SelectedAddressDevices
        {
            get => _selectedAddressDevices;
            set
            {
                _selectedAddressDevices = value ?? new List<LCAddressObject>();
                SelectedDeviceObjectsChanged?.Invoke();
            }
        }

        public List<LCAddressObject> SelectedUniverseObjects
        {
            get => _selectedUniverseObjects;
            set
            {
                _selectedUniverseObjects = value ?? new List<LCAddressObject>();
                SelectedUniverseObjectsChanged?.Invoke();
            }
        }

        /// <summary>
        /// The first selected universe or, without one, the universe of the first selected lamp.
        /// </summary>
        public LCAddressUniverse SelectedUniverse =>
            _selectedUniverseObjects.OfType<LCAddressUniverse>().FirstOrDefault()
            ?? _selectedUniverseObjects.OfType<LCAddressLamp>()
                .Select(x => GetLCObjectById(x.ParentId))
                .OfType<LCAddressUniverse>()
                .FirstOrDefault();

        public AddressingCreationParams AddressingCreationParams { get; set; }

        public uint LicensedDmxCount => _hardwareManager.GetLicensedDmxCount;

        public bool LicenseKeyChanged => _hardwareManager.LicenseKeyChanged;

        public bool IsDemoModeFinished => _hardwareManager.IsDemoModeFinished;

        public bool IsDemoModeStarted => _hardwareManager.IsDemoModeStarted;
        #endregion

        #region BaseLCObjectsManager
        public override void AddObjects(params LCObject[] objects)
        {
            var addedItems = AddRangeToLcObjectsList(objects);
            ObjectsUpdated?.Invoke(this, new UpdateObjectsEventArgs(addedItems, InformAction.Add));
            RaiseUniversesChanged(addedItems);
        }

        public override void RemoveObjects(params LCObject[] objects)
        {
            var removedItems = RemoveRangeFromLcObjectsList(objects);
            ObjectsUpdated?.Invoke(this, new UpdateObjectsEventArgs(removedItems, InformAction.Remove));
            RaiseUniversesChanged(removedItems);
        }

        public override void RemoveAllObjects()
        {
            ClearLcObjectsList();
            _selectedAddressDevices = new List<LCAddressObject>();
            _selectedUniverseObjects = new List<LCAddressObject>();
            ObjectsUpdated?.Invoke(this, new UpdateObjectsEventArgs(null, InformAction.RemoveAll));
            SelectedDeviceObjectsChanged?.Invoke();
            SelectedUniverseObjectsChanged?.Invoke();
        }
        #endregion

        #region Addressing
        public bool AreAllLampsNotAddressed(IEnumerable<LCLamp> lamps)
        {
            var lampIds = lamps.Select(x => x.Id).ToHashSet();
            return !GetPrimitives<LCAddressLamp>(x => lampIds.Contains(x.LampId)).Any();
        }

        /// <summary>
        /// Gives every lamp of the projection an address: the lamps are taken in the order the
        /// creation params ask for, over the projection as shown (turned and flipped), each lamp's
        /// row and column being those of its first pixel. They fill the selected universe and then
        /// the universes numbered after it, which are created when missing. A lamp is never split
        /// between universes. The new objects are added as one undoable step.
        /// Continuous addressing starts at StartDmxAddress in the selected universe and at 0 in the
        /// next ones, and uses no channel past EndDmxAddress. Row addressing starts every universe
        /// at 0 and puts whole rows into it, at most MaxRowsCount of them.
        /// </summary>
        public void AutoAddressing(LCAddressUniverse selectedUniverse, AddressingCreationParams creationParams)
        {
            if (selectedUniverse == null)
            {
                throw new AutoAddressingException("No universe is selected.");
            }
            if (creationParams?.LampProjection == null)
            {
                throw new AutoAddressingException("There is no projection to address.");
            }

            var rows = GetOrderedRows(creationParams.LampProjection.RotatedProjectionMapping, creationParams.OrderType);
            if (rows.Count == 0)
            {
                throw new AutoAddressingException("There are no lamps in the projection.");
            }

            var newObjects = new List<LCObject>();
            switch (creationParams.CreationOption)
            {
                case MaxRowsAddressingOption maxRows:
                    AddressByRows(selectedUniverse, rows, maxRows.MaxRowsCount, newObjects);
                    break;
                case ContinuousAddressingOption continuous:
                    AddressContinuously(selectedUniverse, rows.SelectMany(x => x).ToList(),
                        continuous.StartDmxAddress, continuous.EndDmxAddress, newObjects);
                    break;
                default:
                    AddressContinuously(selectedUniverse, rows.SelectMany(x => x).ToList(),
                        0, int.MaxValue, newObjects);
                    break;
            }

            HistoryCommandBuilder.Current.AddAddressingObjects(newObjects, Resources.Addressing);
        }

        /// <summary>
        /// Shows the universe the lamp is addressed in; a lamp without an address changes nothing.
        /// </summary>
        public void FindLampAddress(LCLamp lamp)
        {
            if (lamp?.AddressData == null)
            {
                return;
            }
            if (GetLCObjectById(lamp.AddressData.ParentId) is LCAddressUniverse universe)
            {
                SelectedUniverseObjects = new List<LCAddressObject> { universe };
            }
        }

        /// <summary>
        /// Builds the maps from the given objects only and hands them to the hardware: every
        /// addressed lamp of a given universe gets its place in the colour buffer, in the order
        /// given, and every given Art-Net device sends the given universes of its ports. Null
        /// entries are skipped.
        /// </summary>
        public void RebuildLcMap(List<LCObject> addressObjects)
        {
            var objects = addressObjects.Where(x => x != null).Distinct().ToList();
            var universes = objects.OfType<LCAddressUniverse>().ToHashSet();
            var universeIds = universes.Select(x => x.Id).ToHashSet();

            var registeredLamps = new List<LCAddressRegisteredLamp>();
            var registeredLampIds = new HashSet<int>();
            var lampsByUniverse = new Dictionary<int, List<(LCAddressLamp Lamp, LCAddressRegisteredLamp Registered)>>();
            int arrayIndex = 0;
            foreach (var addressLamp in objects.OfType<LCAddressLamp>())
            {
                if (!universeIds.Contains(addressLamp.ParentId) || !registeredLampIds.Add(addressLamp.LampId))
                {
                    continue;
                }
                var registered = new LCAddressRegisteredLamp
                {
                    LampId = addressLamp.LampId,
                    ArrayIndex = arrayIndex,
                    IsReverse = addressLamp.IsReverse,
                    ArraySize = addressLamp.GetFootprint()
                };
                arrayIndex += registered.ArraySize;
                registeredLamps.Add(registered);
                if (!lampsByUniverse.TryGetValue(addressLamp.ParentId, out var lamps))
                {
                    lampsByUniverse[addressLamp.ParentId] = lamps = new();
                }
                lamps.Add((addressLamp, registered));
            }

            var lcMap = new LCMap();
            foreach (var device in objects.OfType<LCArtNetAddressDevice>())
            {
                if (!IPAddress.TryParse(device.IpAddress?.Trim(), out var ipAddress))
                {
                    LogManager.GetCurrentClassLogger().Warn($"Device '{device.Name}' has no valid IP address '{device.IpAddress}'.");
                    continue;
                }
                var lcDevice = new LCArtNetDevice(new IPEndPoint(ipAddress, ArtNetPort));
                foreach (var port in device.Ports.Where(x => x.Universe != null && universes.Contains(x.Universe)))
                {
                    var lcUniverse = new LCUniverse(port.Universe.UId, (int)port.Universe.DmxSize);
                    if (lampsByUniverse.TryGetValue(port.Universe.Id, out var lamps))
                    {
                        foreach (var (lamp, registered) in lamps)
                        {
                            lcUniverse.Add(lamp.LampAddress, registered.ArraySize, registered.ArrayIndex);
                        }
                    }
                    // The universe number on the wire is the universe's UId.
                    lcDevice.AddUniverse(lcUniverse, port.Universe.UId);
                }
                lcMap.Add(lcDevice);
            }

            LCAddressRegisteredMap = new LCAddressRegisteredMap { RegisteredLamps = registeredLamps };
            LcMap = lcMap;
            RegisterDeviceMap(LCAddressRegisteredMap, LcMap);
        }

        /// <summary>
        /// The colours map lays its byte buffer out by the registered map, and the hardware sends
        /// that buffer by the device map.
        /// </summary>
        public virtual void RegisterDeviceMap(LCAddressRegisteredMap lcAddressRegisteredMap, LCMap lcMap)
        {
            var registeredMap = lcAddressRegisteredMap ?? new LCAddressRegisteredMap { RegisteredLamps = new List<LCAddressRegisteredLamp>() };
            _colorsMap.RegisteredMap = registeredMap;
            _hardwareManager.SetMap(lcMap ?? new LCMap(), registeredMap.ByteArraySize);
        }

        /// <summary>
        /// One above the highest universe number in use, 1 when there is no universe.
        /// </summary>
        public int GetNextUniverse()
        {
            var universes = GetPrimitives<LCAddressUniverse>();
            return universes.Count == 0 ? 1 : universes.Max(x => x.UId) + 1;
        }

        public bool UniverseUidExists(int uid)
        {
            return GetPrimitives<LCAddressUniverse>(x => x.UId == uid).Any();
        }

        /// <summary>
        /// The licence covers the map when no more universes carry addressed lamps than it allows.
        /// </summary>
        public bool IsCurrentAddressMapLicensed()
        {
            var usedUniverseIds = GetPrimitives<LCAddressLamp>().Select(x => x.ParentId).ToHashSet();
            var usedUniverses = GetPrimitives<LCAddressUniverse>(x => usedUniverseIds.Contains(x.Id)).Count;
            return usedUniverses <= LicensedDmxCount;
        }

        public void ActivateDemoMode()
        {
            _hardwareManager.ActivateDemoMode();
        }

        /// <summary>
        /// Pings every Art-Net device in the background; each device keeps whether it answered.
        /// </summary>
        public void PingDevices()
        {
            foreach (var device in GetPrimitives<LCArtNetAddressDevice>())
            {
                if (!IPAddress.TryParse(device.IpAddress?.Trim(), out var ipAddress))
                {
                    device.SetAvailable(false);
                    continue;
                }
                Task.Run(async () =>
                {
                    try
                    {
                        using var ping = new Ping();
                        var reply = await ping.SendPingAsync(ipAddress, PingTimeout);
                        device.SetAvailable(reply.Status == IPStatus.Success);
                    }
                    catch (Exception ex)
                    {
                        LogManager.GetCurrentClassLogger().Warn(ex, $"Ping of {ipAddress} failed.");
                        device.SetAvailable(false);
                    }
                });
            }
        }
        #endregion

        #region Save, Load
        /// <summary>
        /// Writes every addressing object to Addressing.lcez in the project folder.
        /// </summary>
        public void Save(string projectPath, string projectName, bool autoSave = false)
        {
            var objects = GetPrimitives<LCObject>().OfType<ISaveLoad>().ToList();
            _versionControlManagerEx.ConvertToVCAndSave(objects, projectPath, Path.Combine(projectPath, AddressingFileName), true);
        }

        /// <summary>
        /// Reads the addressing saved with the project, links ports to their universes and devices
        /// to their ports again, and gives each lamp its address. A project without addressing
        /// loads as empty. False when the file could not be read.
        /// </summary>
        public bool Load(string projectPath, List<LCLamp> lamps, bool isNewFormat)
        {
            var filePath = Path.Combine(projectPath, AddressingFileName);
            if (!File.Exists(filePath))
            {
                return true;
            }
            bool withErrors;
            try
            {
                var loaded = _versionControlManagerEx.LoadAndConvertFromVC(filePath, true, out withErrors);
                for (int i = 0; i < loaded.Count; i++)
                {
                    loaded[i].Load(loaded, i, projectPath);
                }
                var lampsById = (lamps ?? new List<LCLamp>()).GroupBy(x => x.Id).ToDictionary(x => x.Key, x => x.First());
                foreach (var addressLamp in loaded.OfType<LCAddressLamp>())
                {
                    if (lampsById.TryGetValue(addressLamp.LampId, out var lamp))
                    {
                        lamp.AddressData = addressLamp;
                    }
                }
                AddObjects(loaded.OfType<LCObject>().ToArray());
            }
            catch (Exception ex)
            {
                LogManager.GetCurrentClassLogger().Error(ex);
                return false;
            }
            return !withErrors;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// The lamps in rows, each lamp placed by its first point. LeftToRight and Snake sort the
        /// rows from the top and the lamps of a row by column (Snake every second row backwards);
        /// Spatial keeps the projection order and starts a new row where the row number changes.
        /// Projections without points are left out.
        /// </summary>
        private static List<List<LampProjection>> GetOrderedRows(List<LampProjection> projections, AddressingCreationParams.OrderTypes orderType)
        {
            var placed = projections.Where(x => x.Points.Count > 0).ToList();
            var rows = new List<List<LampProjection>>();
            if (orderType == AddressingCreationParams.OrderTypes.Spatial)
            {
                foreach (var projection in placed)
                {
                    if (rows.Count == 0 || rows[^1][0].Points[0].Y != projection.Points[0].Y)
                    {
                        rows.Add(new List<LampProjection>());
                    }
                    rows[^1].Add(projection);
                }
                return rows;
            }

            foreach (var row in placed.GroupBy(x => x.Points[0].Y).OrderBy(x => x.Key))
            {
                var ordered = row.OrderBy(x => x.Points[0].X).ToList();
                if (orderType == AddressingCreationParams.OrderTypes.Snake && rows.Count % 2 == 1)
                {
                    ordered.Reverse();
                }
                rows.Add(ordered);
            }
            return rows;
        }

        private void AddressContinuously(LCAddressUniverse universe, List<LampProjection> lamps, int startAddress, int endAddress,
            List<LCObject> newObjects)
        {
            int address = startAddress;
            int lastAddress = Math.Min(endAddress, (int)universe.DmxSize - 1);
            if (startAddress < 0 || startAddress > lastAddress)
            {
                throw new AutoAddressingException($"The start address {startAddress + 1} is outside the addresses 1..{lastAddress + 1} of universe {universe.UId}.");
            }

            foreach (var lamp in lamps)
            {
                int footprint = lamp.PixelsCount * lamp.ColorsCount;
                if (address + footprint - 1 > lastAddress)
                {
                    universe = GetNextUniverse(universe, newObjects);
                    address = 0;
                    lastAddress = Math.Min(endAddress, (int)universe.DmxSize - 1);
                    if (footprint - 1 > lastAddress)
                    {
                        throw new AutoAddressingException($"Lamp {lamp.LampId} needs {footprint} channels, universe {universe.UId} has {lastAddress + 1}.");
                    }
                }
                newObjects.Add(CreateAddressLamp(lamp, universe, address));
                address += footprint;
            }
        }

        private void AddressByRows(LCAddressUniverse universe, List<List<LampProjection>> rows, int maxRowsCount, List<LCObject> newObjects)
        {
            int address = 0;
            int rowsInUniverse = 0;
            foreach (var row in rows)
            {
                int rowFootprint = row.Sum(x => x.PixelsCount * x.ColorsCount);
                if (rowsInUniverse >= maxRowsCount || address + rowFootprint > (int)universe.DmxSize)
                {
                    if (rowsInUniverse == 0)
                    {
                        throw new AutoAddressingException($"A row needs {rowFootprint} channels, universe {universe.UId} has {(int)universe.DmxSize}.");
                    }
                    universe = GetNextUniverse(universe, newObjects);
                    address = 0;
                    rowsInUniverse = 0;
                    if (rowFootprint > (int)universe.DmxSize)
                    {
                        throw new AutoAddressingException($"A row needs {rowFootprint} channels, universe {universe.UId} has {(int)universe.DmxSize}.");
                    }
                }
                foreach (var lamp in row)
                {
                    newObjects.Add(CreateAddressLamp(lamp, universe, address));
                    address += lamp.PixelsCount * lamp.ColorsCount;
                }
                rowsInUniverse++;
            }
        }

        /// <summary>
        /// The universe numbered one above the given one: a registered or just created one, or else
        /// a new one beside the given one with its DMX size.
        /// </summary>
        private LCAddressUniverse GetNextUniverse(LCAddressUniverse universe, List<LCObject> newObjects)
        {
            int uid = universe.UId + 1;
            var next = GetPrimitives<LCAddressUniverse>(x => x.UId == uid).FirstOrDefault()
                       ?? newObjects.OfType<LCAddressUniverse>().FirstOrDefault(x => x.UId == uid);
            if (next != null)
            {
                return next;
            }

            next = new LCAddressUniverse(universe.ParentId, uid)
            {
                Id = GetNewCurrentId(),
                DmxSize = universe.DmxSize,
            };
            next.Name = GetNewName("Universe", next.ParentId, newObjects.OfType<LCAddressUniverse>().Select(x => x.Name));
            newObjects.Add(next);
            return next;
        }

        private LCAddressLamp CreateAddressLamp(LampProjection lamp, LCAddressUniverse universe, int address)
        {
            return new LCAddressLamp(lamp.LampId, universe.Id, address, lamp.PixelsCount, lamp.ColorsCount)
            {
                Id = GetNewCurrentId()
            };
        }

        /// <summary>
        /// Universes whose lamps changed tell their views.
        /// </summary>
        private void RaiseUniversesChanged(List<LCObject> changedObjects)
        {
            if (changedObjects == null)
            {
                return;
            }
            var universeIds = changedObjects.OfType<LCAddressLamp>().Select(x => x.ParentId).ToHashSet();
            foreach (var universe in GetPrimitives<LCAddressUniverse>(x => universeIds.Contains(x.Id)))
            {
                universe.RaiseUniverseChanged();
            }
        }
        #endregion
    }
}
