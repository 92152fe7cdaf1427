/*
 * Drives a visualizer room: it builds the room's menus and toolbar and, while the room manager's
 * send-to-devices flag is on, receives Art-Net DMX packets and paints the matching lamps in the
 * colors map. The socket callback runs on the socket's side and fills a shared packet batch under
 * a lock. A background loop started by StartReceive drains that batch whenever it is marked ready
 * and decodes each packet into per-pixel lamp colors. Each project load rebuilds the
 * universe-to-lamps map, with receiving stopped around the rebuild. A 100 ms dispatcher timer
 * turns the time of the last decoded batch into the IsDmxStreamReceived signal.
 */
using Acn.ArtNet;
using Acn.ArtNet.Packets;
using Acn.ArtNet.Sockets;
using Acn.Sockets;
using AlbeDor.CommonEntities.Color;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Enums;
using AlbeDor.Model.Interfaces;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Tools;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Services.Providers;
using AlbeDor.Model.Services.Updating;
using AlbeDor.UI.Strings;
using JetBrains.Annotations;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Blocks;
using AlbeDor.ViewModel.Commands;
using AlbeDor.ViewModel.DialogWindows.Settings;
using AlbeDor.ViewModel.Enums;
using AlbeDor.ViewModel.MenuVM;
using AlbeDor.ViewModel.Rooms;
using AlbeDor.ViewModel.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Numerics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace AlbeDor.Visualizer.ViewModels;

public class VisualizerRoomVM : RoomVM
{
    /// <summary>
    /// The base constructor runs first, so _toolbarTemplatesDict, including its GraphicMode entry,
    /// and the other inherited members are already set when this body adds to them.
    /// </summary>
    public VisualizerRoomVM(Room room, BlockLayoutVM[] blocksLayoutVm, ISelection selObj, Func<bool> isSave, IProjectManager projectManager, 
        ILayerManager layerManager, SceneManager logicalTree, ScenarioManager scenarioManager, IRoomManager roomManager, IScenarioPlayer scenarioPlayer, 
        ISettingsService settingsService, IInteractionService interactionService, IAddressingManager addressingManager, 
        IColorsMap colorsMap, IUpdatingService updatingService) : base(
        room, blocksLayoutVm, selObj, isSave, projectManager, layerManager, logicalTree, roomManager, settingsService, interactionService, 
        scenarioPlayer, updatingService)
    {
        _colorsMap = colorsMap;
        _projectManager.ProjectLoaded += ProjectManagerOnProjectLoaded;
        RoomManager.SendCommandsToDevicesChanged += RoomManagerOnSendCommandsToDevicesChanged;
        _addressingManager = addressingManager;
        // The timer starts at once and ticks for the life of the view model, so the signal flag is
        // kept current even while nothing is received.
        _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };
        _timer.Tick += TimerOnTick;
        _timer.Start();

        _scenarioManager = scenarioManager;
        _playerControl = new ScenarioPlayerMenuItemTemplate(Resources.Player, scenarioPlayer);
        _playerControl.PropertyChanged += OnPlayerChanged;
        _scenariosList = new ComboBoxVM(Resources.Scenarios, new List<object>());
        _toolbarTemplatesDict[ToolbarCmds.Scenarios] = new RootButtonVM(Resources.Scenarios, [_scenariosList], false);
        _toolbarTemplatesDict[ToolbarCmds.ScenarioPlayer] = new RootButtonVM(Resources.Player, [_playerControl], false);
        // In SFX mode the file menu leaves out Open and Export to SFX.
        BarButtonVM fileMenu = ConstructFileMenu(Global.CommandParameters.IsSfx
            ? [Resources.Menu_ProjectInfo, Resources.Menu_Configuration, Resources.Exit]
            : [Resources.Menu_Open, Resources.Menu_ProjectInfo, Resources.Menu_ExportToSfx, Resources.Menu_Configuration, Resources.Exit]);
        LeftMenu = [fileMenu];
        RightMenu = [_helpMenu];
        // In SFX mode the flag is forced off; otherwise its current value is kept.
        RoomManager.SendCommandsToDevices = !Global.CommandParameters.IsSfx && RoomManager.SendCommandsToDevices;
        SendCommandsToDevicesButtonVm sendCommandsToDevice = new SendCommandsToDevicesButtonVm(RoomManager);
        _toolbarTemplatesDict[ToolbarCmds.Device] = new RootButtonVM(Resources.Engineering,
        [
            sendCommandsToDevice,
        ], false);
        _toolbarTemplatesDict[ToolbarCmds.GraphicMode].SubItems.Add(new LightButtonVM(RoomManager));
        _toolbarTemplatesDict[ToolbarCmds.GraphicMode].SubItems.Add(_presetsComboBox);
        _toolbarTemplatesDict[ToolbarCmds.GraphicMode].SubItems.Add(_camerasComboBox);
        _toolbarTemplatesDict[ToolbarCmds.GraphicMode].SubItems.Add(new RtRenderingMenuItemTemplate(Resources.RealtimeRendering, MainToolbarIcons.RealtimeSettings, settingsService));
        _toolbarTemplatesDict[ToolbarCmds.Visualization] = new RootButtonVM(Resources.Visualization, [
            new ButtonVM(Resources.MakeScreenshot, MainToolbarIcons.ScreenshotLC,
                new CaptureSceneEngineCmd(_projectManager, mw, _settingsService))
        ], false);
        // The order of this list is the order the toolbar groups appear in.
        _toolbarTemplate = new RootButtonVM("",
        [
            _toolbarTemplatesDict[ToolbarCmds.Scenarios],
            _toolbarTemplatesDict[ToolbarCmds.ScenarioPlayer],
            _toolbarTemplatesDict[ToolbarCmds.GraphicMode],
            _toolbarTemplatesDict[ToolbarCmds.Device],
            _toolbarTemplatesDict[ToolbarCmds.Visualization],
        ], false);

        _scenarioPlayer.ElapsedTicksChanged += OnElapsedTickChanged;
    }

    /// <summary>
    /// While device output is on, every tick of the scenario player switches the lamps off again,
    /// synchronously on the UI thread.
    /// </summary>
    private void OnElapsedTickChanged([CanBeNull] object sender, EventArgs args)
    {
        if (RoomManager.SendCommandsToDevices)
            Application.Current.Dispatcher.Invoke(() =>
            {
                _scenarioPlayer.SwitchOffLamps();
            });
    }
    
    /// <summary>
    /// Only a change of ItemsSource matters: the new element is disabled while device output is on,
    /// and the lamps are switched off.
    /// </summary>
    private void OnPlayerChanged(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(_playerControl.ItemsSource))
        {
            if (_playerControl.ItemsSource is {} bindingElement)
                bindingElement.Enabled = !RoomManager.SendCommandsToDevices;
            _scenarioPlayer.SwitchOffLamps();
        }
    }
    
    /// <summary>
    /// Turning the flag on restarts receiving and turning it off stops it; the scenario list and
    /// player element are disabled for as long as the flag is on.
    /// </summary>
    private void RoomManagerOnSendCommandsToDevicesChanged()
    {
        if (!RoomManager.SendCommandsToDevices)
            StopReceive();
        else
            StartReceive();
        _scenariosList.IsEnabled = !RoomManager.SendCommandsToDevices;
        if (_playerControl.ItemsSource is {} bindingElement)
            bindingElement.Enabled = !RoomManager.SendCommandsToDevices;
    }

    private void ProjectManagerOnProjectLoaded(object sender, EventArgs e)
    {
        // The universe-to-lamps map is rebuilt from scratch for every loaded project. Receiving is
        // stopped first, so the parse loop and the socket callback don't read the maps meanwhile.
        StopReceive();
        _dmxMap.Clear();
        var addresses = _addressingManager.GetPrimitives<LCObject>();
        var lamps = mv.GetPrimitives<LCLamp>();
        // Maps a universe entity's Id, which lamps refer to, to its UId, which is compared with
        // the universe number in incoming packets.
        var addressToUniverse = new Dictionary<int, int>();
        foreach (var addressDevice in addresses.OfType<LCAddressDevice>())
        {
            // Only ports whose parent is one of the address devices count; TryAdd keeps the first
            // UId when two ports name the same universe.
            foreach (var port in addresses.OfType<LCAddressDevicePort>()
                         .Where(x => x.ParentId == addressDevice.Id))
            {
                if (port.Universe is not null)
                    addressToUniverse.TryAdd(port.Universe.Id, port.Universe.UId);
            }
        }

        foreach (var lamp in lamps)
        {
            // Lamps without address data, or whose parent is not a known universe, are left out
            // and never receive DMX colors.
            if (lamp.AddressData is not null && addressToUniverse.TryGetValue(lamp.AddressData.ParentId, out var universe))
            {
                if (_dmxMap.TryGetValue(universe, out var universeLamps))
                {
                    universeLamps.Add(lamp);
                }
                else
                {
                    _dmxMap.Add(universe, new List<LCLamp> { lamp });
                }
            }
        }

        // The counting and batch state is reset so the new project's universes are counted afresh,
        // and the last project's lamp colors are dropped, as its lamp ids may name other lamps now.
        _lampIdToColor.Clear();
        _universesCounted = false;
        _universes.Clear();
        _batchReady = false;
        lock (_lock)
        {
            _batch.Clear();
        }
        // Like the send-to-devices switch, receiving starts only while that flag is on.
        if (RoomManager.SendCommandsToDevices)
            StartReceive();
    }

    /// <summary>
    /// Does nothing until the socket callback marks the batch ready; the parse loop calls it over
    /// and over.
    /// </summary>
    private void Parse()
    {
        if (_batchReady)
        {
            // Stamped on the parse thread; TimerOnTick compares it with now to decide whether a
            // stream is arriving.
            _lastArtDmxTime = DateTime.Now;
            List<ArtNetDmxPacket> artDmxPackets;
            lock (_lock)
            {
                // The batch is copied and cleared under the lock, so decoding runs outside the
                // lock while the callback is held off only briefly.
                artDmxPackets = new List<ArtNetDmxPacket>(_batch);
                _batch.Clear();
            }

            foreach (var packet in artDmxPackets)
            {
                if (_dmxMap.TryGetValue(packet.Universe, out var lamps))
                {
                    foreach (var lamp in lamps)
                    {
                        var offset = lamp.AddressData.LampAddress;
                        var count = lamp.AddressData.PixelsCount;
                        // Holds one color per pixel, so the list length equals PixelsCount.
                        var colors = new List<Vector4>();
                        // The pixels follow one another from LampAddress, as the addressing lays
                        // them out: each takes one channel per descriptor color, in descriptor
                        // order.
                        var offsetDmx = 0;
                        // offsetDmx is not reset per pixel, so pixels read consecutive channels:
                        // with Red, Green, Blue and LampAddress 10, pixel 0 reads channels 10 to
                        // 12 and pixel 1 reads 13 to 15.
                        for (var i = 0; i < count; i++)
                        {
                            byte r = 0, g = 0, b = 0, ww = 0, w = 0;
                            foreach (var color in lamp.LampDescriptor.Colors)
                            {
                                switch (color.ColorCode)
                                {
                                    case ColorCodes.Red:
                                        r = ReadChannel(packet.DmxData, offset + offsetDmx++);
                                        break;
                                    case ColorCodes.Green:
                                        g = ReadChannel(packet.DmxData, offset + offsetDmx++);
                                        break;
                                    case ColorCodes.Blue:
                                        b = ReadChannel(packet.DmxData, offset + offsetDmx++);
                                        break;
                                    case ColorCodes.White3000:
                                        ww = ReadChannel(packet.DmxData, offset + offsetDmx++);
                                        break;
                                    default:
                                        // Every color code other than the four named ones is read
                                        // into w, so two such codes in a descriptor leave the
                                        // later value.
                                        w = ReadChannel(packet.DmxData, offset + offsetDmx++);
                                        break;
                                }
                            }

                            // The fifth component is always passed as zero.
                            var col = new CompositeColor(r, g, b, ww, 0, w);
                            colors.Add(col.ToVector4());
                        }

                        // Overwrites the lamp's previous pixel colors, so the dictionary keeps
                        // only the latest frame per lamp.
                        _lampIdToColor[lamp.Id] = colors;
                    }

                    // The whole dictionary is handed over after each matching packet, not just
                    // this universe's lamps.
                    _colorsMap.SetColors(_lampIdToColor, false);
                }
            }

            // One refresh per batch, after all its packets are applied.
            _colorsMap.Refresh();
            // Clearing the flag lets the socket callback begin filling the next batch.
            _batchReady = false;
        }
    }

    /// <summary>
    /// Any index outside the packet data, or missing data, reads as zero, so a lamp addressed past
    /// the packet's end shows those channels dark.
    /// </summary>
    private static byte ReadChannel(byte[]? data, int index)
        => data is not null && index >= 0 && index < data.Length ? data[index] : (byte)0;

    private void ArtNetSocketOnNewPacket(object sender, NewPacketEventArgs<ArtNetPacket> e)
    {
        // Packets are ignored while device output is off or no project is open.
        if (!RoomManager.SendCommandsToDevices || _projectManager.CurrentProject == null)
            return;
        if (e.Packet.OpCode != ArtNetOpCodes.Dmx || e.Packet is not ArtNetDmxPacket artDmxPacket)
            return;
        
        // Until counting finishes, only universes in the lamp map are counted; a packet for a
        // universe already in the set marks one full cycle. Universes 1, 2, 3, then 1 again give a
        // count of 3.
        if (!_universesCounted)
        {
            if (!_dmxMap.ContainsKey(artDmxPacket.Universe))
                return;
            _universesCounted = !_universes.Add(artDmxPacket.Universe);
            if (_universesCounted)
                _universeCounter = _universes.Count;
        }

        // A ready batch is not added to until Parse drains it, so packets arriving meanwhile are
        // dropped.
        if (_batchReady) return;

        lock (_lock)
        {
            // The batch fills up to the universe count; the next packet only marks it ready and is
            // itself dropped. While the count is still zero, the first packet marks an empty batch
            // ready.
            if (_batch.Count < _universeCounter)
            {
                _batch.Add(artDmxPacket);
            }
            else _batchReady = true;
        }
    }

    /// <summary>
    /// Acts only once a receive was started. The order is cancel the loop, unsubscribe and close
    /// the socket, then wait for the loop to end.
    /// </summary>
    private void StopReceive()
    {
        if (_receiveCancellation != null)
        {
            _receiveCancellation?.Cancel();
            if (_artNetSocket is not null)
            {
                _artNetSocket.NewPacket -= ArtNetSocketOnNewPacket;
                _artNetSocket.Close();
            }
            // The parse loop is waited for; WaitAny, unlike Wait, does not rethrow its fault.
            Task.WaitAny(_parseTask!);
        }
    }
    private void StartReceive()
    {
        // Stopping first keeps a single socket and a single parse loop alive.
        StopReceive();
        _artNetSocket = new ArtNetSocket();
        _artNetSocket.NewPacket += ArtNetSocketOnNewPacket;
        // Listens on every local address on UDP port 6454, the port Art-Net uses.
        _artNetSocket.Open(IPAddress.Any, IPAddress.Broadcast, 6454, true);
        _receiveCancellation = new CancellationTokenSource();
        // ParsePackets loops synchronously inside the started delegate, so the stored task
        // completes only after the loop sees the cancellation.
        _parseTask = Task.Factory.StartNew(() => ParsePackets(_receiveCancellation.Token));
    }
    /// <summary>
    /// Spins on Parse until the token is cancelled, then returns a completed task.
    /// </summary>
    private Task ParsePackets(CancellationToken cancel)
    {
        while (!cancel.IsCancellationRequested)
        {
            Parse();
        }
        return Task.CompletedTask;
    }

    private readonly DispatcherTimer _timer;
    private readonly ScenarioManager _scenarioManager;
    private readonly ScenarioPlayerMenuItemTemplate _playerControl;
    private readonly ComboBoxVM _scenariosList;
    private ArtNetSocket? _artNetSocket;
    /// <summary>
    /// Guards _batch, which the socket callback and the parse loop both touch.
    /// </summary>
    private Lock _lock = new Lock();
    private readonly IAddressingManager _addressingManager;
    private readonly IColorsMap _colorsMap;
    /// <summary>
    /// Lamp id to per-pixel colors of the latest decoded frame; passed whole to the colors map.
    /// </summary>
    private readonly Dictionary<int, List<Vector4>> _lampIdToColor = new();
    /// <summary>
    /// Universe number from packets to the lamps addressed in that universe; rebuilt on each
    /// project load.
    /// </summary>
    private readonly Dictionary<int, List<LCLamp>> _dmxMap = new();
    private DateTime _lastArtDmxTime = DateTime.MinValue;
    /// <summary>
    /// A gap of a second or more since the last decoded batch counts as no signal.
    /// </summary>
    private readonly TimeSpan _noSignalThreshold = TimeSpan.FromMilliseconds(1000);
    /// <summary>
    /// Universes seen so far while counting how many make up one cycle.
    /// </summary>
    private readonly HashSet<int> _universes = new();
    private readonly List<ArtNetDmxPacket> _batch = new();
    private bool _batchReady;
    private bool _universesCounted;
    /// <summary>
    /// Batch size: how many packets the callback collects before marking the batch ready.
    /// </summary>
    private int _universeCounter;
    private CancellationTokenSource? _receiveCancellation;
    private Task? _parseTask;
    private bool _isDmxStreamReceived;
    private bool IsListening => _receiveCancellation != null;

    #region Overrides
    public bool IsDmxStreamReceived
    {
        get => _isDmxStreamReceived;
        // Notifies only when the value flips, so the 100 ms timer does not raise a change on every
        // tick.
        set { if (_isDmxStreamReceived != value) { _isDmxStreamReceived = value; NotifyPropertyChanged(); } }
    }
    /// <summary>
    /// With a batch decoded 1.2 s ago the flag turns false; with one 0.3 s ago it stays true.
    /// </summary>
    private void TimerOnTick(object sender, EventArgs e)
        => IsDmxStreamReceived = DateTime.Now - _lastArtDmxTime < _noSignalThreshold;

    protected override void LoadHotKeys() => AddNumberHotKeys();
    public override void UpdateOpenMenu()
    {
        // In SFX mode the open menu is not updated, matching the file menu that has no Open.
        if (!Global.CommandParameters.IsSfx)
            base.UpdateOpenMenu();
    }
    public override void Activate()
    {
        base.Activate();

        // Unsubscribed while the list is refilled, so setting the first item does not call
        // UpdatePlayer a second time; removing before adding also keeps repeated activations from
        // subscribing twice.
        _scenariosList.SelectChange -= ScenarioListSelectChange;
        // Lamps are switched off on every activation before the player is pointed at the selected
        // scenario.
        _scenarioPlayer.SwitchOffLamps();
        var scenarios = _scenarioManager.GetPrimitives<Scenario>();
        _scenariosList.ItemsSource = new ObservableCollection<object>(scenarios);
        // An empty scenario list selects null, and the player then gets no entity.
        _scenariosList.SelectItem = scenarios.FirstOrDefault();
        UpdatePlayer();
        _scenariosList.SelectChange += ScenarioListSelectChange;
    }

    private void ScenarioListSelectChange(object? sender, EventArgs e) => UpdatePlayer();

    private void UpdatePlayer()
    {
        // A selection that is not a playable entity is passed on as null.
        IPlayingEntity? item = _scenariosList.SelectItem as IPlayingEntity;
        _playerControl.ChangeEntityToPlay(item);
    }

    public override Visibility HardwareSignalVisibility { get; } = Visibility.Visible;
    public override void OpenSettingDialog()
    {
        SettingsDialogVM settingsDialogVm = new SettingsDialogVM(_settingsService, mw, _selection, Global.CommandParameters.IsSfx, true);
        mw.ShowDialog(settingsDialogVm);
    }
    private void AddNumberHotKeys()
    {
        // The Open hotkey is not offered in SFX mode, as its file menu leaves Open out.
        if (!Global.CommandParameters.IsSfx)
            _hotKeyItems.Add(_baseHotKeys[Operation.OpenProject]);
        _hotKeyItems.Add(_baseHotKeys[Operation.ResetCamera]);
        _hotKeyItems.Add(_baseHotKeys[Operation.Undo]);
        _hotKeyItems.Add(_baseHotKeys[Operation.Redo]);
        // ALT+K runs the same screenshot command as the Visualization toolbar button.
        _hotKeyItems.Add(new HotKeyAccordance("ALT+K", new CaptureSceneEngineCmd(_projectManager, mw, _settingsService), Resources.MakeScreenshot,
            Visibility.Visible));
    }
    /// <summary>
    /// Update checks are turned off in SFX mode.
    /// </summary>
    protected override bool IsWithUpdates => !Global.CommandParameters.IsSfx;
    #endregion
}
