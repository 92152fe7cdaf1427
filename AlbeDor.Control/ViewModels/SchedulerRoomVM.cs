/*
 * Runs the scheduler room. A 100 ms dispatcher timer walks every schedule group and, while the
 * scheduler is running, hands each group's current scenario, start time and combined dimming to
 * the multi-group player, or turns disabled groups off. Start and stop, group enable, schedule
 * choice and dimming can come from hotkeys, REST events, Modbus holding registers and Modbus
 * coils; the REST and Modbus paths that change a group also save the schedules. The holding
 * registers mirror that state in five-register blocks per group from address 100, so changes made
 * here are written back for Modbus clients to read. Sunrise and sunset times come from the
 * project's coordinates and time zone, are cached per date and are reset on each start. Activate
 * wires the settings, REST and play events and starts the Modbus receiver, and Deactivate stops
 * the scheduler and removes that wiring.
 */
using AlbeDor.ViewModel.Blocks;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Linq;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Services.Providers;
using AlbeDor.Model.Services.Updating;
using AlbeDor.Model.Settings;
using AlbeDor.Model.Tools;
using AlbeDor.ViewModel.Controls.NewSchedulerControls;

using AlbeDor.Model;
using AlbeDor.Model.Entities;
using AlbeDor.Model.Entities.Base;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.DialogWindows;
using AlbeDor.ViewModel.DialogWindows.Settings;
using AlbeDor.ViewModel.MenuVM;
using AlbeDor.ViewModel.Rooms;
using AlbeDor.ViewModel.Services;
using System.IO;
using AlbeDor.Control.ViewModels;
using Velopack;
using AlbeDor.Global;
using AlbeDor.Hardware.Equipment.Models.Modbus;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services;
using AlbeDor.Model.Utils;
using AlbeDor.Serialization;
using AlbeDor.CommonEntities.Settings;
using AlbeDor.Control.Services;
using AlbeDor.ViewModel.Commands;
using AlbeDor.Mathematics;
using AlbeDor.UI.Strings;
using CoordinateSharp;
using System.Text.Json;
using Keys = System.Windows.Forms.Keys;

namespace AlbeDor.Control.ViewModels {
    public class SchedulerRoomVM : BasePlayerRoomVM {
        #region Properties

        /// <summary>
        /// Receives the running flag through IsRunning, saves the schedules to the project path and
        /// answers group lookups for coil requests.
        /// </summary>
        private readonly ScheduleManager _scheduleManager;
        private readonly ScheduleGroupViewModel _schedulerBlock;
        private readonly MultiPlayer _multiPlayer;
        /// <summary>
        /// Holds the registers and coils that Modbus clients read and write; the handlers below
        /// both read client writes from it and write the room's state back into it.
        /// </summary>
        private readonly ModbusTcpSlaveReceiver _modbusReceiver;
        private readonly AlbeDor.Model.RestApi.RestRequestReceiver _restRequestReceiver;
        /// <summary>
        /// Created and started in the constructor, so it ticks for the life of this object whether
        /// or not the room is active; while stopped, a tick only refreshes the clock.
        /// </summary>
        private readonly DispatcherTimer _timer;
        /// <summary>
        /// Divisor that splits a coil offset into a group number and a schedule number in
        /// OnModbusCoilRequestReceived.
        /// </summary>
        private int _coilPerGroup;

        private bool _isRunning;
        /// <summary>
        /// The setter copies the value into the schedule manager, so both always agree; only
        /// SchedulerBlock_IsPlayChanged sets it.
        /// </summary>
        public bool IsRunning {
            get => _isRunning;
            set {
                _isRunning = value;
                _scheduleManager.IsSchedulerRunning = value;
            }
        }

        #endregion

        #region Init

        public SchedulerRoomVM(Room room, BlockLayoutVM[] blocksLayoutVm, ISelection selObj,
            Func<bool> isSave, IProjectManager projectManager, ILayerManager layerManager, SceneManager logicalTree, ScenarioManager scenarioManager, 
            ScheduleManager scheduleManager, IRoomManager roomManager, ScheduleGroupViewModel schedulerBlock,
            IScenarioPlayer scenarioPlayer, MultiPlayer multiPlayer, ISettingsService settingsService,
            IInteractionService interactionService, ModbusTcpSlaveReceiver modbusReceiver, AlbeDor.Model.RestApi.RestRequestReceiver restRequestReceiver, IUpdatingService updatingService) 
            : base(room, blocksLayoutVm, selObj, isSave, projectManager, layerManager, logicalTree, scenarioManager, roomManager, scenarioPlayer, settingsService, interactionService, updatingService) {
            _scheduleManager = scheduleManager;
            _schedulerBlock = schedulerBlock;
            // A group edit both marks the project as changed and refreshes the Modbus registers,
            // while a change of current schedule only refreshes the registers.
            _schedulerBlock.GroupChanged += SchedulerBlockOnGroupChanged;
            _schedulerBlock.CurrentScheduleChanged += SchedulerBlockOnCurrentScheduleChanged;

            _modbusReceiver = modbusReceiver;
            _restRequestReceiver = restRequestReceiver;
            _multiPlayer = multiPlayer;

            // A DispatcherTimer raises Tick on the dispatcher of the thread that created it, so
            // TimerOnTick runs on the UI thread and can touch the view models directly.
            _timer = new DispatcherTimer {
			    Interval = TimeSpan.FromMilliseconds(100)
		    };
            _timer.Tick += TimerOnTick;
            _timer.Start();

            RoomsMenu = GetRoomsMenu(Resources.RoomScheduler);

            FileMenu = ConstructFileMenu(new[] {
                Resources.Menu_Open, Resources.Save, Resources.SaveAs, Resources.Menu_ProjectInfo, 
                Resources.Menu_Configuration, Resources.Exit
            });
            
            // The left menu holds the file menu followed by the room buttons; both are disabled
            // while the scheduler runs.
            LeftMenu = new List<BaseButtonVM> { FileMenu };
            LeftMenu.AddRange(RoomsMenu);
            RightMenu = new List<BaseButtonVM> { _itemTemplatesDict[Resources.View], _helpMenu };
            MakeVideoButton.Visible = Visibility.Hidden;
            // Five coils per group is the default until the Modbus settings are read and set their
            // own value.
            _coilPerGroup = 5;
        }

        private void SchedulerBlockOnCurrentScheduleChanged() {
            UpdateModbusRegisters();
        }

        private void SchedulerBlockOnGroupChanged() {
            _projectManager.IsProjectChanged = true;
            UpdateModbusRegisters();
        }

        /// <summary>
        /// Set per group and used only to decide whether to log a scenario change for that group.
        /// </summary>
        private bool _scenarioChanged;
        private void TimerOnTick(object sender, EventArgs e) {
            // The clock shown by the scheduler block is updated on every tick, even when the
            // scheduler is stopped or no project is open.
            _schedulerBlock.SystemTime = DateTime.Now.TimeOfDay;
            if(!IsRunning || _projectManager.CurrentProject == null) { return;}
            try {
                // One exception ends the whole pass, so the groups after the failing one wait for
                // the next tick.
                foreach (var groupVM in _schedulerBlock.ListVms) {
                    _scenarioChanged = false;
                    // A disabled group is turned off in the player and its current/next text is
                    // cleared on every tick until it is enabled again.
                    if (!groupVM.IsEnabled) {
                        _multiPlayer.TurnOffGroup(groupVM.Id);
                        groupVM.GroupSchedulesVM.PlayingItem.ClearCurrentNextText();
                        continue;
                    }
                    // Only the first schedule flagged current is played; a group without one is
                    // skipped.
                    var schedule = groupVM.Model.Schedules.Find(a => a.IsCurrent);
                    if (schedule == null) {continue;}
                    // GetCelestialTime is passed in so the schedule can turn a sunrise or sunset
                    // setting into a time of day for a given date.
                    schedule.SortItems(GetCelestialTime);
                    
                    groupVM.GroupSchedulesVM.PlayingItem.UpdateCurrentNextText();
                    groupVM.UpdateCurrentNextItems();
                    if (schedule.CurrentScheduleItem == null) {continue;}
                    // The start time goes to the player as Unix milliseconds.
                    DateTimeOffset startOffsetTime = schedule.CurrentScheduleItem.RealStartTime;
                    var scenario = schedule.CurrentScheduleItem?.Scenario;
                    if (scenario == null) {continue;}
                    // Item and group dimming are both percentages, so the product times 0.0001
                    // gives a fraction: item 50 and group 80 give 50 * 80 * 0.0001 = 0.4, and 100
                    // and 100 give 1.0. AddScenario reports whether the group's scenario changed,
                    // which only drives the debug log.
                    _scenarioChanged |= _multiPlayer.AddScenario(groupVM.Id, scenario, startOffsetTime.ToUnixTimeMilliseconds(), schedule.CurrentScheduleItem.DimmingLevel * groupVM.DimmingLevel * 0.0001f);
                    if(_scenarioChanged)
                        NLog.LogManager.GetCurrentClassLogger().Debug($"GROUP{groupVM.Index} Changed scenario to {scenario.Name} at {schedule.CurrentScheduleItem.RealStartTime:hh:mm:ss dd:MM:yyyy}");
                }
            }
            catch (Exception exception) {
                // Errors are logged and swallowed, so the timer keeps ticking.
                NLog.LogManager.GetCurrentClassLogger().Error($"Error on sheduler timer tick {exception}");
            }
        }

        #region CelestialTimes

        /// <summary>
        /// Filled by UpdateCelestial from the project's coordinates; the time zone stays UTC until
        /// the first start.
        /// </summary>
        private Double _latitude;
        private Double _longitude;
        private TimeZoneInfo _timeZone = TimeZoneInfo.Utc;
        /// <summary>
        /// Each cache maps a date at midnight to a local time of day, so the sun is computed at
        /// most once per date and kind until UpdateCelestial clears them.
        /// </summary>
        private readonly Dictionary<DateTime,TimeSpan> _lastSunriseCache = new ();
        private readonly Dictionary<DateTime,TimeSpan> _nextSunriseCache = new ();
        private readonly Dictionary<DateTime,TimeSpan> _lastSunsetCache = new ();
        private readonly Dictionary<DateTime,TimeSpan> _nextSunsetCache = new ();

        /// <summary>
        /// Called on each start, so edited project coordinates take effect at the next start and no
        /// cached time from the old place survives.
        /// </summary>
        private void UpdateCelestial() {
            (_latitude, _longitude) = _projectManager.CurrentProject.ProjectInfo.GetCoordinates();
            // The coordinates are looked up to a time zone id, which is then turned into a
            // TimeZoneInfo so that summer time rules apply.
            var timeZoneResult = GeoTimeZone.TimeZoneLookup.GetTimeZone(_latitude, _longitude);
            _timeZone = TimeZoneConverter.TZConvert.GetTimeZoneInfo(timeZoneResult.Result);
            
            _nextSunriseCache.Clear();
            _lastSunriseCache.Clear();
            _nextSunsetCache.Clear();
            _lastSunsetCache.Clear();
        }

        /// <summary>
        /// Uses the next sunrise or sunset for the date unless that moment is already past, in
        /// which case it uses the value from Celestial's last-event method. Example: for today with
        /// a next sunset of 20:30, a call at 19:00 returns 20:30, while a call at 21:10 finds now
        /// later than today 20:30 and returns the last-sunset value.
        /// </summary>
        private TimeSpan GetCelestialTime(DateTime dateTime, bool isSunset) {
            var now = DateTime.Now;
            TimeSpan nextCelestialTime;
            if (isSunset) {
                nextCelestialTime = GetNextSunset(dateTime);
                if (now > dateTime.Date + nextCelestialTime)
                    nextCelestialTime = GetLastSunset(dateTime);
            }
            else {
                nextCelestialTime = GetNextSunrise(dateTime);
                if (now > dateTime.Date + nextCelestialTime)
                    nextCelestialTime = GetLastSunrise(dateTime);
            }

            return nextCelestialTime;
        }

        /// <summary>
        /// The sun time found from the start of the date's day in the project's time zone (the
        /// Celestial methods count in UTC), as the time of day in that zone, summer time included.
        /// </summary>
        private TimeSpan GetLocalTime(Func<double, double, DateTime, DateTime> getSunTime, DateTime dateTime) =>
            TimeZoneInfo.ConvertTimeFromUtc(getSunTime(_latitude, _longitude, dateTime.Date - _timeZone.GetUtcOffset(dateTime.Date)), _timeZone).TimeOfDay;

        /// <summary>
        /// All four getters follow the same pattern: look up the date, compute through GetLocalTime
        /// on a miss and store the result, so a date is computed once per cache.
        /// </summary>
        private TimeSpan GetLastSunrise(DateTime dateTime) {
            var key = dateTime.Date;
            if (!_lastSunriseCache.TryGetValue(key, out var timeSpan)) {
                timeSpan = GetLocalTime(Celestial.Get_Last_SunRise, dateTime);
                _lastSunriseCache.Add(key, timeSpan);
            }
            return timeSpan;
        }

        private TimeSpan GetNextSunrise(DateTime dateTime) {
            var key = dateTime.Date;
            if (!_nextSunriseCache.TryGetValue(key, out var timeSpan)) {
                timeSpan = GetLocalTime(Celestial.Get_Next_SunRise, dateTime);
                _nextSunriseCache.Add(key, timeSpan);
            }
            return timeSpan;
        }

        private TimeSpan GetLastSunset(DateTime dateTime) {
            var key = dateTime.Date;
            if (!_lastSunsetCache.TryGetValue(key, out var timeSpan)) {
                timeSpan = GetLocalTime(Celestial.Get_Last_SunSet, dateTime);
                _lastSunsetCache.Add(key, timeSpan);
            }
            return timeSpan;
        }

        private TimeSpan GetNextSunset(DateTime dateTime) {
            var key = dateTime.Date;
            if (!_nextSunsetCache.TryGetValue(key, out var timeSpan)) {
                timeSpan = GetLocalTime(Celestial.Get_Next_SunSet, dateTime);
                _nextSunsetCache.Add(key, timeSpan);
            }
            return timeSpan;
        }

        #endregion

        /// <summary>
        /// The base hotkeys are loaded first, then the digit keys are added for this room.
        /// </summary>
        protected override void LoadHotKeys() {
            base.LoadHotKeys();
            AddNumberHotKeys();
        }

        /// <summary>
        /// Restores the scheduler after the base activation: the Modbus settings give the coil
        /// count and start the receiver, and the scheduler starts when the saved Started flag or
        /// the RunScheduler command parameter is set.
        /// </summary>
        public override void Activate() {
            base.Activate();
            if(_settingsService.GetSettings(SettingsType.Modbus) is ModbusSettings modbusSettings) {
                _coilPerGroup = modbusSettings.CoilPerGroup.Value;
                // Removed again in Deactivate, so a settings change only restarts the receiver
                // while this room is active.
                modbusSettings.SettingChanged += OnModbusSettingsChanged;
                StartModbusReceiver(modbusSettings);
            }
            if(_settingsService.GetSettings(SettingsType.Scheduler) is SchedulerSettings schedulerSettings) {
                // Runs before the IsPlayChanged handlers below are attached.
                SchedulerBlock_IsPlayChanged(schedulerSettings.Started || Global.CommandParameters.RunScheduler);
            }

            // Each handler added here is removed in Deactivate, so they fire only while the room
            // is active.
            _restRequestReceiver.StartRequestReceived += _restRequestReceiverOnStart;
            _restRequestReceiver.StopRequestReceived += _restRequestReceiverOnStop;
            _restRequestReceiver.SetEnabledReceived += RestRequestReceiverOnSetEnabledReceived;
            _restRequestReceiver.SwitchScheduleReceived += RestRequestReceiverOnSwitchScheduleReceived;
            _restRequestReceiver.SetDimmingLevelReceived += RestRequestReceiverOnSetDimmingLevelReceived;
            
            PlayerControl.ItemsSource.IsPlayChanged += ScenarioPlayerBlock_IsPlayChanged;
            _schedulerBlock.IsPlayChanged += SchedulerBlock_IsPlayChanged;
        }

        /// <summary>
        /// Stopping the scheduler here also saves Started as false, so a later Activate starts it
        /// again only when the RunScheduler command parameter is set.
        /// </summary>
        public override void Deactivate() {
            base.Deactivate();
            SchedulerBlock_IsPlayChanged(false);
            if(_settingsService.GetSettings(SettingsType.Modbus) is ModbusSettings modbusSettings) {
                modbusSettings.SettingChanged -= OnModbusSettingsChanged;
            }
            
            _restRequestReceiver.StartRequestReceived -= _restRequestReceiverOnStart;
            _restRequestReceiver.StopRequestReceived -= _restRequestReceiverOnStop;
            _restRequestReceiver.SetEnabledReceived -= RestRequestReceiverOnSetEnabledReceived;
            _restRequestReceiver.SwitchScheduleReceived -= RestRequestReceiverOnSwitchScheduleReceived;
            _restRequestReceiver.SetDimmingLevelReceived -= RestRequestReceiverOnSetDimmingLevelReceived;
            
            StopModbusReceiver();
            PlayerControl.ItemsSource.IsPlayChanged -= ScenarioPlayerBlock_IsPlayChanged;
            _schedulerBlock.IsPlayChanged -= SchedulerBlock_IsPlayChanged;
        }

        /// <summary>
        /// Invoke runs the start on the UI dispatcher and blocks the caller until it finishes, so
        /// the player and view models are changed on the UI thread.
        /// </summary>
        private void _restRequestReceiverOnStart() {
            Application.Current.Dispatcher.Invoke(() => SchedulerBlock_IsPlayChanged(true));
            NLog.LogManager.GetCurrentClassLogger().Debug("REST: Starting scheduler");
        }

        private void _restRequestReceiverOnStop() {
            Application.Current.Dispatcher.Invoke(() => SchedulerBlock_IsPlayChanged(false));
            NLog.LogManager.GetCurrentClassLogger().Debug("REST: Stoping scheduler");
        }

        /// <summary>
        /// gid is 1-based and is matched against Index + 1. The enable register of group gid is 100
        /// + 5 * (gid - 1), so gid 3 writes register 110; the received value is written as given,
        /// and any value above zero enables. The schedules are saved even when no group matches.
        /// </summary>
        private void RestRequestReceiverOnSetEnabledReceived(int gid, int enabled) {
            foreach (var groupVM in _schedulerBlock.ListVms) {
                if (groupVM.Index + 1 == gid) {
                    groupVM.IsEnabled = enabled > 0;
                    _modbusReceiver.SetHoldingRegister((ushort)(100 + 5 * (gid-1)), (ushort)(enabled));
                    break;
                }
            }
            NLog.LogManager.GetCurrentClassLogger().Debug($"REST: group {gid}' set enabled {enabled}");
            
            _scheduleManager.Save(_projectManager.CurrentProject.Path);
        }
        
        /// <summary>
        /// Switches the schedule through ChangeSchedulerTask, which also writes the schedule
        /// register, then saves even if gid matched no group.
        /// </summary>
        private void RestRequestReceiverOnSwitchScheduleReceived(int gid, int sid) {
            foreach (var groupVM in _schedulerBlock.ListVms) {
                if (groupVM.Index + 1 == gid) {
                    ChangeSchedulerTask((ushort)gid, (ushort)sid);
                    break;
                }
            }
            NLog.LogManager.GetCurrentClassLogger().Debug($"REST: group {gid}' set schedule {sid}");
            
            _scheduleManager.Save(_projectManager.CurrentProject.Path);
        }

        /// <summary>
        /// The dimming register is the third in the group's block: gid 2 writes 100 + 5 + 2 = 107.
        /// </summary>
        private void RestRequestReceiverOnSetDimmingLevelReceived(int gid, int dimming) {
            foreach (var groupVM in _schedulerBlock.ListVms) {
                if (groupVM.Index + 1 == gid) {
                    groupVM.DimmingLevel = dimming;
                    _modbusReceiver.SetHoldingRegister((ushort)(100 + 5 * (gid-1) + 2), (ushort)(dimming));
                    break;
                }
            }
            NLog.LogManager.GetCurrentClassLogger().Debug($"REST: group {gid}' set level {dimming}");
            
            _scheduleManager.Save(_projectManager.CurrentProject.Path);
        }

        public override void OpenSettingDialog() {
            var vm = new SettingsDialogVM(_settingsService, mw, _selection,
                Global.CommandParameters.IsSfx, true);
            mw.ShowDialog(vm);
        }

        /// <summary>
        /// Register 1 holds the running flag. The groups in ScheduleGroups order then fill
        /// five-register blocks from 100: block start + 0 is enabled (0 or 1), + 1 the current
        /// schedule's 1-based number (0 when none is current), + 2 the dimming level, and + 3 and +
        /// 4 are skipped. The second group therefore uses 105 to 107.
        /// </summary>
        private void UpdateModbusRegisters() {
            _modbusReceiver.SetHoldingRegister(1, (ushort)(IsRunning ? 1 : 0));
            var address = (ushort)100;
            foreach (var group in _schedulerBlock.ScheduleGroups) {
                _modbusReceiver.SetHoldingRegister(address++, (ushort)(group.IsEnabled ? 1 : 0));
                var schedule = group.Schedules.FirstOrDefault(s => s.IsCurrent);
                ushort index = 0;
                if (schedule != null) { index = (ushort)(schedule.Index + 1); }
                _modbusReceiver.SetHoldingRegister(address++, index);
                _modbusReceiver.SetHoldingRegister(address++, (ushort)group.DimmingLevel);
                address++;
                address++;
            }
        }
        
        /// <summary>
        /// Does nothing when Modbus is off in the settings; otherwise it applies address, port and
        /// unit id, attaches the request handlers, starts the receiver and pushes the current state
        /// into the registers.
        /// </summary>
        private void StartModbusReceiver(ModbusSettings modbusSettings) {
            if(modbusSettings == null || !modbusSettings.Enabled) { return;}
            if (_modbusReceiver != null) {
                _modbusReceiver.IpAddress = modbusSettings.IpAddress.Value;
                _modbusReceiver.Port = modbusSettings.Port.Value;
                _modbusReceiver.UnitId = modbusSettings.UnitId.Value;
                _modbusReceiver.HoldingRegisterRequestReceived += OnModbusHoldingRegisterRequestReceived;
                _modbusReceiver.CoilRequestReceived += OnModbusCoilRequestReceived;
                _modbusReceiver.Start();
                UpdateModbusRegisters();
            }
        }
        
        /// <summary>
        /// Detaches the handlers that StartModbusReceiver attached, so a later start does not
        /// attach them twice.
        /// </summary>
        private void StopModbusReceiver() {
            if (_modbusReceiver != null) {
                _modbusReceiver.HoldingRegisterRequestReceived -= OnModbusHoldingRegisterRequestReceived;
                _modbusReceiver.CoilRequestReceived -= OnModbusCoilRequestReceived;
                _modbusReceiver.Stop();
            }
        }

        #endregion

        #region Modbus

        /// <summary>
        /// Stopping before starting keeps each request handler attached once; without the stop,
        /// every settings change would add another pair of handlers.
        /// </summary>
        private void OnModbusSettingsChanged(object sender, EventArgs e) {
            if(_settingsService.GetSettings(SettingsType.Modbus) is ModbusSettings modbusSettings) {
                _coilPerGroup = modbusSettings.CoilPerGroup.Value;
                StopModbusReceiver();
                StartModbusReceiver(modbusSettings);
            }
        }

        /// <summary>
        /// Shared with ChangeSchedulerTask, which ORs its switch result into it, so a schedule
        /// switch made while handling a register write also triggers the save below. It is reset at
        /// the start of each holding register request.
        /// </summary>
        private bool _changed;
        /// <summary>
        /// Register 0 starts or stops the scheduler; registers from 100 set group state in
        /// five-register blocks, the same layout UpdateModbusRegisters writes.
        /// </summary>
        private void OnModbusHoldingRegisterRequestReceived(ushort startAddress, ushort numberOfPoints) {
            var values = _modbusReceiver.GetHoldingRegister(startAddress, numberOfPoints);
            _changed = false;
            // A write that starts at 0 only starts or stops the scheduler; any other values in
            // that write are not applied.
            if (startAddress == 0) {
                if (values[0] == 0) {
                    Application.Current.Dispatcher.Invoke(() => SchedulerBlock_IsPlayChanged(false));
                    NLog.LogManager.GetCurrentClassLogger().Debug($"MODBUS: Stoping scheduler");
                }
                else {
                    Application.Current.Dispatcher.Invoke(() => SchedulerBlock_IsPlayChanged(true));
                    NLog.LogManager.GetCurrentClassLogger().Debug($"MODBUS: Starting scheduler");
                }

                return;
            }

            for (int i = 0; i < values.Length; i++) {
                var value = values[i];
                // Addresses below 100 go negative and, cast to ushort, wrap to large values that
                // give large group numbers.
                var address = (ushort)(startAddress + i - 100);
                // Example: register 112 gives offset 12, group 12 / 5 + 1 = 3 and field 12 % 5 =
                // 2, the dimming of the group whose Index is 2. Fields 3 and 4 of a block are
                // ignored.
                var groupIndex = (ushort)(address / 5 + 1);
                var index = address % 5;
                if (groupIndex == 0 || index > 2) continue;
                var group = _schedulerBlock.ListVms.FirstOrDefault(g => g.Index == groupIndex - 1);
                if (group == null) continue;
                switch (index) {
                    case 0: {
                        // Writing the value a group already has is skipped, so it neither updates
                        // the group nor marks anything changed.
                        if (group.IsEnabled == (value != 0)) continue;
                        group.IsEnabled = value != 0;
                        group.Update();
                        NLog.LogManager.GetCurrentClassLogger().Debug($"MODBUS: group {groupIndex} set enabled {group.IsEnabled}");
                        _changed = true;
                        break;
                    }
                    case 1: {
                        try {
                            // updateModbus is false because the client has just written this
                            // register; a failed switch is ignored and the loop goes on.
                            ChangeSchedulerTask(groupIndex, value, false);
                        }
                        catch (Exception) {
                            // ignored
                        }
                    
                        break;
                    }
                    case 2: {
                        // Values above 100 are clamped, so a write of 250 sets dimming 100.
                        var dimmingLevel = LCMath.Clamped(value, (ushort)0, (ushort)100);
                        if (group.DimmingLevel == dimmingLevel) continue;
                        group.DimmingLevel = dimmingLevel;
                        group.Update();
                        NLog.LogManager.GetCurrentClassLogger().Debug($"MODBUS: group {groupIndex} set dimming level {dimmingLevel}");
                        _changed = true;
                        break;
                    }
                }
            }

            // After a save, one timer tick runs at once on the UI thread, so the change reaches
            // the player without waiting for the next tick.
            if (_changed) {
                _scheduleManager.Save(_projectManager.CurrentProject.Path);
                Application.Current.Dispatcher.Invoke(() => TimerOnTick(null, null));
            }
        }
        
        /// <summary>
        /// Only the first set coil of the written range counts. Its offset from 100 is split by
        /// _coilPerGroup into a 1-based group and a 1-based schedule number: with 5 coils per
        /// group, coil 107 gives offset 7, group 7 / 5 + 1 = 2 and schedule 7 % 5 + 1 = 3.
        /// </summary>
        private void OnModbusCoilRequestReceived(ushort startAddress, ushort numberOfPoints) {
            var values = _modbusReceiver.GetCoils(startAddress, numberOfPoints);
            var activeIndex = -1;
            for (int i = 0; i < values.Length; i++) {
                if (values[i]) {
                    activeIndex = i;
                    break;
                }
            }
            if(activeIndex == -1) {return;}
            var groupIndex = (ushort)((startAddress - 100 + activeIndex) / _coilPerGroup + 1);
            var number = (ushort)((startAddress - 100 + activeIndex) % _coilPerGroup + 1);
            // Offsets that land on group 0 stop here, as does a group number the schedule manager
            // does not know.
            if(groupIndex == 0) {return;}
            if(_scheduleManager.GetGroup(groupIndex-1) == null) {return;}
            ChangeSchedulerTask(groupIndex, number);
            // The coils of the whole range are cleared after the switch, so a client can set the
            // same coil again to repeat the request.
            _modbusReceiver.ResetCoils(startAddress, numberOfPoints);
            _scheduleManager.Save(_projectManager.CurrentProject.Path);
        }

        /// <summary>
        /// Key 0 on the top row or the numpad toggles the scheduler; keys 1 to 9 switch group 1 to
        /// schedules 1 to 9.
        /// </summary>
        private void AddNumberHotKeys() {
            _hotKeyItems.Add(new HotKeyAccordance(Keys.D0.ToString(), new Command(() => SchedulerBlock_IsPlayChanged(!IsRunning)), Resources.Select, Visibility.Hidden));
            _hotKeyItems.Add(new HotKeyAccordance(Keys.NumPad0.ToString(), new Command(() => SchedulerBlock_IsPlayChanged(!IsRunning)), Resources.Select, Visibility.Hidden));
            
            _hotKeyItems.Add(new HotKeyAccordance(Keys.D1.ToString(), new Command(() => ChangeSchedulerTask(1, 1)), Resources.Select, Visibility.Hidden));
            _hotKeyItems.Add(new HotKeyAccordance(Keys.NumPad1.ToString(), new Command(() => ChangeSchedulerTask(1, 1)), Resources.Select, Visibility.Hidden));
            _hotKeyItems.Add(new HotKeyAccordance(Keys.D2.ToString(), new Command(() => ChangeSchedulerTask(1, 2)), Resources.Select, Visibility.Hidden));
            _hotKeyItems.Add(new HotKeyAccordance(Keys.NumPad2.ToString(), new Command(() => ChangeSchedulerTask(1, 2)), Resources.Select, Visibility.Hidden));
            _hotKeyItems.Add(new HotKeyAccordance(Keys.D3.ToString(), new Command(() => ChangeSchedulerTask(1,3)), Resources.Select, Visibility.Hidden));
            _hotKeyItems.Add(new HotKeyAccordance(Keys.NumPad3.ToString(), new Command(() => ChangeSchedulerTask(1, 3)), Resources.Select, Visibility.Hidden));
            _hotKeyItems.Add(new HotKeyAccordance(Keys.D4.ToString(), new Command(() => ChangeSchedulerTask(1, 4)), Resources.Select, Visibility.Hidden));
            _hotKeyItems.Add(new HotKeyAccordance(Keys.NumPad4.ToString(), new Command(() => ChangeSchedulerTask(1, 4)), Resources.Select, Visibility.Hidden));
            _hotKeyItems.Add(new HotKeyAccordance(Keys.D5.ToString(), new Command(() => ChangeSchedulerTask(1, 5)), Resources.Select, Visibility.Hidden));
            _hotKeyItems.Add(new HotKeyAccordance(Keys.NumPad5.ToString(), new Command(() => ChangeSchedulerTask(1, 5)), Resources.Select, Visibility.Hidden));
            _hotKeyItems.Add(new HotKeyAccordance(Keys.D6.ToString(), new Command(() => ChangeSchedulerTask(1, 6)), Resources.Select, Visibility.Hidden));
            _hotKeyItems.Add(new HotKeyAccordance(Keys.NumPad6.ToString(), new Command(() => ChangeSchedulerTask(1, 6)), Resources.Select, Visibility.Hidden));
            _hotKeyItems.Add(new HotKeyAccordance(Keys.D7.ToString(), new Command(() => ChangeSchedulerTask(1, 7)), Resources.Select, Visibility.Hidden));
            _hotKeyItems.Add(new HotKeyAccordance(Keys.NumPad7.ToString(), new Command(() => ChangeSchedulerTask(1, 7)), Resources.Select, Visibility.Hidden));
            _hotKeyItems.Add(new HotKeyAccordance(Keys.D8.ToString(), new Command(() => ChangeSchedulerTask(1, 8)), Resources.Select, Visibility.Hidden));
            _hotKeyItems.Add(new HotKeyAccordance(Keys.NumPad8.ToString(), new Command(() => ChangeSchedulerTask(1, 8)), Resources.Select, Visibility.Hidden));
            _hotKeyItems.Add(new HotKeyAccordance(Keys.D9.ToString(), new Command(() => ChangeSchedulerTask(1, 9)), Resources.Select, Visibility.Hidden));
            _hotKeyItems.Add(new HotKeyAccordance(Keys.NumPad9.ToString(), new Command(() => ChangeSchedulerTask(1, 9)), Resources.Select, Visibility.Hidden));
        }

        /// <summary>
        /// groupIndex and number are both 1-based: group 2, schedule 4 asks the group with Index 1
        /// for item 3. When the group really switches, the number is written to the group's
        /// schedule register, 100 + 5 * (2 - 1) + 1 = 106 here. updateModbus is false only when a
        /// Modbus register write is being applied.
        /// </summary>
        private void ChangeSchedulerTask(ushort groupIndex, ushort number, bool updateModbus = true) {
            var group = _schedulerBlock.ListVms.FirstOrDefault(g => g.Index == groupIndex - 1);
            if(group == null) return;
            var switched = group.GroupSchedulesVM.ChangePlayingItem(number - 1);
            _changed |= switched;
            if (switched) {
                NLog.LogManager.GetCurrentClassLogger().Debug($"group {groupIndex}, switch to schedule={number}");
                if (updateModbus) {
                    _modbusReceiver.SetHoldingRegister((ushort)(100 + 5 * (groupIndex-1) + 1),  number);
                }
            }
        }

        #endregion

        /// <summary>
        /// Only a start of the scenario player is handled: it clears the scheduler block's IsPlay,
        /// while a stop of the player leaves the scheduler as it is.
        /// </summary>
        private void ScenarioPlayerBlock_IsPlayChanged(bool isPlay) {
            if (isPlay) {
                _schedulerBlock.IsPlay = false;
            }
        }

        private void SchedulerBlock_IsPlayChanged(bool isPlay) {
            // A start while running or a stop while stopped does nothing, so the program's own write
            // of register 0 and change of IsPlay below, which both come back here, end at once.
            if (IsRunning == isPlay) return;
            // Sun data is reloaded before the player starts, so the first ticks use the current
            // project's coordinates and empty caches.
            if (isPlay) {
                UpdateCelestial();
                _multiPlayer.Start();
            }
            else {
                _multiPlayer.Stop(true);
            }

            // The Started setting is saved on every change, so the next Activate can restart a
            // running scheduler.
            if (_settingsService.GetSettings(SettingsType.Scheduler) is SchedulerSettings schedulerSettings) {
                schedulerSettings.Started.Value = isPlay;
                _settingsService.Save(SettingsType.Scheduler);
            }
            
            // While running, the scheduler block, the scenario player, the scenario list and the
            // file and room menus are disabled, and they are enabled again on stop.
            IsRunning = isPlay;
            _schedulerBlock.IsPlay = isPlay;
            _schedulerBlock.Enabled = !isPlay;
	        PlayerControl.ItemsSource.Enabled = !isPlay;
            
            ScenariosList.IsEnabled = !isPlay;
            // Register 0 mirrors the running state for Modbus clients; a client's write to
            // register 0 starts or stops the scheduler.
            _modbusReceiver.SetHoldingRegister(0, (ushort)(isPlay ? 1 : 0));
            // OnCanExecuteChanged is raised so that controls bound to these commands re-query
            // whether they can run.
            if(FileMenu != null) {
                FileMenu.IsEnabled = !isPlay;
                (FileMenu.Command as Command)?.OnCanExecuteChanged();
            }
            if(RoomsMenu != null) { 
                foreach (var button in RoomsMenu) {
                    button.IsEnabled = !isPlay;
                    (button.Command as Command)?.OnCanExecuteChanged();
                }
            }
        }
    }
}
