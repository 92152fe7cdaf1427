/*
 * Hosts the main docking window and turns raw window input into signals for the view model.
 * Keyboard previews feed KeyHandler, which tracks Ctrl and Shift, sends modifier, Cancel and
 * Accept events through ModifierKeyCommand, and runs single-key hot keys; chorded hot keys are
 * installed as KeyBindings whenever the bound HotKeyAccordances change. A 15-second
 * DispatcherTimer pauses the engine after a quiet spell, and any key, or a preprocessed thread
 * message with id 512, resumes it. Dependency properties bound to the data context in
 * DXWindow_DataContextChanged carry dropped file paths, panel-restore requests, window state and
 * mouse capture between the window and the view model.
 */
using DevExpress.Xpf.Grid;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Input;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.CommonEntities.Settings;
using AlbeDor.Global;
using AlbeDor.Model.Services.Providers;
using AlbeDor.Model.Settings;
using AlbeDor.Model.Tools;
using AlbeDor.UI.Desktop.WPF.Views.Controls;
using AlbeDor.ViewModel;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Blocks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;

namespace AlbeDor.UI.Desktop.WPF.Views.Windows;

/// <summary>
///     Логика взаимодействия для MainWindow.xaml
/// </summary>
public partial class MainWindow : IWindow, IMainWindow
{
    private const string windowName = "MainWindow";

    /// <summary>
    /// Last key handed to SingleHotKeysProcessing. A repeat of the same key is ignored until
    /// DXWindow_KeyUp sets it back to Key.None, so holding a key fires its hot key once.
    /// </summary>
    private Key _lastSingleKeyPressed = Key.None;
    /// <summary>
    /// Set by DXWindow_MouseDown and cleared by DXWindow_MouseUp; while it is true,
    /// DXWindow_MouseMove wraps the cursor at the window edges.
    /// </summary>
    private bool _mouseButtonPressed;
    private readonly ILayoutManager _layoutManager;
    private readonly ApplicationSettings _settings;

    /// <summary>
    /// Ctrl and Shift state as last reported through ModifierKeyCommand; KeyHandler compares
    /// against these so that it raises an event only on a change.
    /// </summary>
    private bool _isCtrlHold;
    private bool _isShiftHold;
    /// <summary>
    /// KeyBindings currently in InputBindings, keyed by their hot-key text, so that RegisterHotKeys
    /// can remove them before installing a new set.
    /// </summary>
    private readonly Dictionary<string, KeyBinding> _hotKeys;
    /// <summary>
    /// Hot keys with no '+' separator, or the bare "+" key, which are matched by hand in
    /// SingleHotKeysProcessing instead of through InputBindings.
    /// </summary>
    private List<HotKeyAccordance> _singleHotKeys;

    public MainWindow(ILayoutManager layoutManager, ISettingsService settingsService)
    {
        InitializeComponent();
        _layoutManager = layoutManager;
        // Settings may be null; then idle pausing stays off, because _isIdlePauseEnabled keeps its
        // default false and resetIdleTimer returns early.
        _settings =
            (ApplicationSettings)settingsService.GetSettings(
                SettingsType.Application); //get idle mode settings.
        if (_settings != null)
        {
            _settings.SettingChanged += SettingsOnSettingChanged;
            _isIdlePauseEnabled = _settings.IdleMode.Value;
            EnableAcrylic = _settings.IsAcrylicWindow;
        }

        _hotKeys = new Dictionary<string, KeyBinding>();
        _singleHotKeys = new List<HotKeyAccordance>();


        dockManager.LayoutRoot.LayoutChanged += LayoutRoot_LayoutChanged;
        // Both down and up previews go to KeyHandler, which tells them apart by IsDown.
        Keyboard.AddPreviewKeyDownHandler(this, KeyHandler);
        Keyboard.AddPreviewKeyUpHandler(this, KeyHandler);
        // Sees each message of the UI thread before it is dispatched; the handler uses it to
        // restart the idle countdown.
        ComponentDispatcher.ThreadPreprocessMessage +=
            ComponentDispatcher_ThreadPreprocessMessage;
        // The timer runs only if idle pausing is on; its first tick after 15 quiet seconds pauses
        // the engine through handler.
        _mIdle = new DispatcherTimer {Interval = TimeSpan.FromSeconds(15), IsEnabled = _isIdlePauseEnabled};
        _mIdle.Tick += (a, b) => handler();
    }

    /// <summary>
    /// Acts only when IdleMode actually flips. Turning it on restarts the countdown; turning it off
    /// stops the timer and unpauses the engine so it is not left paused. Requires DataContext to be
    /// a MainWindowViewModel.
    /// </summary>
    private void SettingsOnSettingChanged(object sender, EventArgs e)
    {
        if (_isIdlePauseEnabled == _settings.IdleMode.Value)
            return;
        _isIdlePauseEnabled = _settings.IdleMode.Value;

        if (_isIdlePauseEnabled)
            resetIdleTimer();
        else
        {
            _mIdle.IsEnabled = false;
            ((MainWindowViewModel) DataContext).IsEnginePaused = false;
        }
    }

    private void ComponentDispatcher_ThreadPreprocessMessage(
        ref MSG msg,
        ref bool handled)
    {
        // Only messages with id 512 count as activity; all others leave the countdown running.
        if (msg.message == 512) resetIdleTimer();
    }

    private static DispatcherTimer _mIdle;
    /// <summary>
    /// Whether the timer has already paused the engine since the last activity.
    /// </summary>
    private bool _isIdle;
    private bool _isIdlePauseEnabled;

    /// <summary>
    /// Switching IsEnabled off and then on restarts the DispatcherTimer, so the full 15 seconds
    /// count again from this call. If idleness had paused the engine, it is resumed first.
    /// </summary>
    private void resetIdleTimer()
    {
        if (!_isIdlePauseEnabled)
            return;

        if (_isIdle)
            ((MainWindowViewModel) DataContext).IsEnginePaused = false;

        _mIdle.IsEnabled = false;
        _mIdle.IsEnabled = true;
        _isIdle = false;
    }

    /// <summary>
    /// The timer keeps ticking every 15 seconds while the window is idle; the _isIdle guard makes
    /// the later ticks do nothing until resetIdleTimer clears it.
    /// </summary>
    private void handler()
    {
        // Stop ModelControl_OnRender calculating while CADController is idle.
        // As soon as there is new input event, it will continue calculating.
        if (_isIdle) return;
        ((MainWindowViewModel) DataContext).IsEnginePaused = true;
        _isIdle = true;
    }

    #region Инфо-блоки

    #region Dependency property

    public static readonly DependencyProperty MouseCapturedProperty =
        DependencyProperty.Register("MouseCaptured", typeof(bool), typeof(MainWindow));

    /// <summary>
    /// Bound one-way from the view model; while it is true, single-key hot keys are ignored.
    /// </summary>
    public bool MouseCaptured
    {
        get => (bool)GetValue(MouseCapturedProperty);
        set => SetValue(MouseCapturedProperty, value);
    }

    public static readonly DependencyProperty ModifierKeyCommandProperty =
        DependencyProperty.Register("ModifierKeyCommand", typeof(ICommand), typeof(MainWindow));

    /// <summary>
    /// Receives InputEvent values for Ctrl, Shift, Cancel and Accept from KeyHandler, and modifier
    /// releases from OnDeactivated.
    /// </summary>
    public ICommand ModifierKeyCommand
    {
        get => GetValue(ModifierKeyCommandProperty) as ICommand;
        set => SetValue(ModifierKeyCommandProperty, value);
    }

    public static readonly DependencyProperty DroppedFilePathProperty =
        DependencyProperty.Register("DroppedFilePath", typeof(string), typeof(MainWindow),
            new FrameworkPropertyMetadata(""));

    /// <summary>
    /// Written by DXWindow_Drop and pushed to the view model through a one-way-to-source binding.
    /// </summary>
    public string DroppedFilePath
    {
        get => GetValue(DroppedFilePathProperty) as string;
        set => SetValue(DroppedFilePathProperty, value);
    }

    /// <summary>
    /// Each new value calls RegisterHotKeys through OnHotKeysChanged, which rebuilds both the
    /// KeyBindings and the single-key list.
    /// </summary>
    public static readonly DependencyProperty HotKeyAccordancesProperty =
        DependencyProperty.Register(
            "HotKeyAccordances",
            typeof(IEnumerable<HotKeyAccordance>),
            typeof(MainWindow),
            new FrameworkPropertyMetadata(new List<HotKeyAccordance> { }, OnHotKeysChanged)
        );

    public IEnumerable<HotKeyAccordance> HotKeyAccordances
    {
        get => GetValue(HotKeyAccordancesProperty) as IEnumerable<HotKeyAccordance>;
        set => SetValue(HotKeyAccordancesProperty, value);
    }

    /// <summary>
    /// A request to reopen closed panels; UpdateShowPanels carries it out and then resets the value
    /// to null.
    /// </summary>
    public static readonly DependencyProperty ShowPanelsProperty =
       DependencyProperty.Register(
           "ShowPanels",
           typeof(BlockNames[]),
           typeof(MainWindow),
           new FrameworkPropertyMetadata(null, ShowPanelsChanged)
       );

    public BlockNames[] ShowPanels
    {
        get => GetValue(ShowPanelsProperty) as BlockNames[];
        set => SetValue(ShowPanelsProperty, value);
    }

    public static readonly DependencyProperty IsWorkProperty =
        DependencyProperty.Register("IsWork", typeof(bool), typeof(MainWindow));

    /// <summary>
    /// True unless the window is minimized; set in DXWindow_StateChanged and pushed to the view
    /// model.
    /// </summary>
    public bool IsWork
    {
        get => (bool)GetValue(IsWorkProperty);
        set => SetValue(IsWorkProperty, value);
    }

    #endregion

    #region Change properties callback methods

    private static void OnHotKeysChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is MainWindow mainWindow) mainWindow.RegisterHotKeys();
    }

    private static void ShowPanelsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is MainWindow mainWindow) mainWindow.UpdateShowPanels();
    }

    #endregion

    #endregion

    public string WindowName => windowName;

    public DevExpress.Mvvm.INotificationService GetNotificationService()
    {
        return ServiceWithCustomNotifications;
    }

    /// <summary>
    /// The layout manager is initialised only after the data context is in place, with the window's
    /// dock and bar managers.
    /// </summary>
    public void SetDataContext(object dataContext)
    {
        DataContext = dataContext;
        _layoutManager.Init(dockManager, barManager);
    }

    public void SetOwner(IWindow owner)
    {
    }

    /// <summary>
    /// Runs on every layout change, so panels created or regrouped later also get their per-block
    /// settings.
    /// </summary>
    private void LayoutRoot_LayoutChanged(object sender, EventArgs e)
    {
        var panels = GetChildPanels(dockManager.LayoutRoot); //Получить все Layout панели
        SetLayoutPanelsManipulationFeature(panels); //Установить все параметры
    }

    /// <summary>
    /// Works on copies of the Ctrl and Shift state, commits them only when they differ from the
    /// fields, and then raises one ModifierKeyCommand event. Example: the first Ctrl down gives
    /// true against a stored false, so Ctrl with Down=true is sent; auto-repeated Ctrl downs match
    /// the stored true and send nothing; Ctrl up gives false and sends Ctrl with Down=false.
    /// </summary>
    private void KeyHandler(object sender, KeyEventArgs keyEventArgs)
    {
        resetIdleTimer();

        var isCtrlHoldPrevious = _isCtrlHold;
        var isShiftHoldPrevious = _isShiftHold;

        var isToRaiseModifierEvent = false;
        var inputEvent = InputEvent.Default();

        // Ctrl and Shift take their new hold state from IsDown. Alt first reports the release of
        // any held Ctrl or Shift and then clears both.
        switch (keyEventArgs.Key)
        {
            case Key.LeftCtrl:
            case Key.RightCtrl:
                inputEvent.Type = InputEventType.Ctrl;
                isCtrlHoldPrevious = keyEventArgs.IsDown;
                break;
            case Key.LeftShift:
            case Key.RightShift:
                inputEvent.Type = InputEventType.Shift;
                isShiftHoldPrevious = keyEventArgs.IsDown;
                break;
            case Key.LeftAlt:
            case Key.RightAlt:
                if (isCtrlHoldPrevious)
                {
                    //提前到 _isCtrlHold 前发送ModifierKey事件 
                    var inputEventPreemptive = InputEvent.Default();
                    inputEventPreemptive.Type = InputEventType.Ctrl;
                    inputEventPreemptive.Down = false;
                    ModifierKeyCommand?.Execute(inputEventPreemptive);
                }

                if (isShiftHoldPrevious)
                {
                    //提前到 _isShiftHold 前发送ModifierKey事件 
                    var inputEventPreemptive = InputEvent.Default();
                    inputEventPreemptive.Type = InputEventType.Shift;
                    inputEventPreemptive.Down = false;
                    ModifierKeyCommand?.Execute(inputEventPreemptive);
                }

                // Clearing both locals makes the comparison below store the released state, so a
                // later Ctrl or Shift up does not report a second release.
                isShiftHoldPrevious = false;
                isCtrlHoldPrevious = false;
                break;
        }

        // Escape and Enter are reported only on key down, as Cancel and Accept. Their key up
        // raises nothing unless the modifier state changed.
        if (keyEventArgs.IsDown)
            switch (keyEventArgs.Key)
            {
                case Key.Escape:
                    inputEvent.Type = InputEventType.Cancel;
                    isToRaiseModifierEvent = true;
                    break;
                case Key.Enter:
                    inputEvent.Type = InputEventType.Accept;
                    isToRaiseModifierEvent = true;
                    break;
            }

        inputEvent.Down = keyEventArgs.IsDown;


        if (isCtrlHoldPrevious != _isCtrlHold || isShiftHoldPrevious != _isShiftHold)
        {
            _isCtrlHold = isCtrlHoldPrevious;
            _isShiftHold = isShiftHoldPrevious;
            isToRaiseModifierEvent = true;
        }

        // Single-key hot keys fire only when neither Ctrl nor Shift is held and focus is not in a
        // WPF TextBox or a DevExpress TextEdit, so typing into an editor does not trigger them.
        if (_isCtrlHold is false && _isShiftHold is false)
        {
            var target = keyEventArgs.Device?.Target as IInputElement;
            if (!(target is System.Windows.Controls.TextBox))
                if (!(target is DevExpress.Xpf.Editors.TextEdit))
                    SingleHotKeysProcessing(keyEventArgs);
        }


        if (isToRaiseModifierEvent) ModifierKeyCommand?.Execute(inputEvent);
    }

    /// <summary>
    /// Gets both key downs and key ups. A down runs the first accordance whose HotKey equals the
    /// key name, ignoring case, and passes the window as the command parameter.
    /// </summary>
    private void SingleHotKeysProcessing(KeyEventArgs keyEventArgs)
    {
        if (_lastSingleKeyPressed == keyEventArgs.Key || MouseCaptured) return;
        _lastSingleKeyPressed = keyEventArgs.Key;
        var keyStr = keyEventArgs.Key.ConvertToString().ToUpper();
        // WPF reports F10 as Key.System with the real key in SystemKey, so its name is set
        // explicitly.
        if (keyEventArgs.SystemKey == Key.F10)
            keyStr = "F10";
        if (keyEventArgs.IsDown && !MouseCaptured)
        {
            var hotKey = _singleHotKeys.FirstOrDefault(a => a.HotKey.Equals(keyStr, StringComparison.InvariantCultureIgnoreCase));
            if (hotKey != null)
            {
                var command = hotKey.Command;
                if (command.CanExecute(this)) command.Execute(this);
            }
        }
    }

    /// <summary>
    /// Entries without '+', or equal to "+", go to the single-key list; the others are parsed by
    /// KeyGestureConverter and added as window KeyBindings. Example: "Ctrl+S" becomes a KeyBinding,
    /// while "Delete" and "+" are matched in SingleHotKeysProcessing.
    /// </summary>
    private void RegisterHotKeys()
    {
        // Удалить все подписки HotKeys.
        _hotKeys.Values.ForEach(kb => InputBindings.Remove(kb));
        _hotKeys.Clear();

        _singleHotKeys = new List<HotKeyAccordance>(HotKeyAccordances.Count());

        var converter = new KeyGestureConverter();

        //Зарегистрировать HotKeys.
        foreach (var hotKeyAccordance in HotKeyAccordances)
        {
            if (hotKeyAccordance.HotKey.Contains("+") is false || hotKeyAccordance.HotKey == "+")
            {
                _singleHotKeys.Add(hotKeyAccordance);
                continue;
            }
            var converted = converter.ConvertFromString(hotKeyAccordance.HotKey);
            // Strings that convert to anything other than a KeyGesture are dropped without an
            // error.
            if (converted is KeyGesture kg)
            {
                var hotKey = new KeyBinding(hotKeyAccordance.Command, kg);
                InputBindings.Add(hotKey);
                _hotKeys[hotKeyAccordance.HotKey] = hotKey;
            }
        }
    }

    #region API

    protected override void OnDeactivated(EventArgs e)
    {
        // The release events match what KeyHandler sends on key up, so the view model's modifier
        // state is reset along with the fields.
        base.OnDeactivated(e);
        //Отменить задействованность ctrl-Key, так как во время блокировка экрана не получает keyUp событие
        if (_isCtrlHold)
        {
            _isCtrlHold = false;
            ModifierKeyCommand?.Execute(new InputEvent { Type = InputEventType.Ctrl, Down = false });
        }

        //Отменить задействованность shift-Key, так как во время блокировка экрана не получает keyUp событие
        if (_isShiftHold)
        {
            _isShiftHold = false;
            ModifierKeyCommand?.Execute(new InputEvent { Type = InputEventType.Shift, Down = false });
        }
    }

    #endregion
    #region Help

    //Установить все параметры Layout панелей
    private void SetLayoutPanelsManipulationFeature(List<DevExpress.Xpf.Docking.LayoutPanel> panels)
    {
        // Only panels whose DataContext is a BlockLayoutVM are changed. Floating follows the same
        // AllowDrag flag as dragging, and the panel name comes from the block name.
        foreach (var panel in panels)
            if (panel.DataContext is BlockLayoutVM bVM)
            {
                panel.ShowCloseButton = bVM.Content.ShowCloseButton;
                panel.ShowPinButton = bVM.Content.ShowPinButton;
                panel.AllowDrag = bVM.Content.AllowDrag;
                panel.AllowFloat = bVM.Content.AllowDrag;
                panel.Name = bVM.Content.BlockName.ToString();
            }
    }

    //Получить все Layout панели
    private static List<DevExpress.Xpf.Docking.LayoutPanel> GetChildPanels(DevExpress.Xpf.Docking.LayoutGroup root)
    {
        // Walks the groups depth-first and collects panels in item order at any nesting depth;
        // other item types are ignored.
        var layoutPanels = new List<DevExpress.Xpf.Docking.LayoutPanel>();
        foreach (var item in root.Items)
            if (item is DevExpress.Xpf.Docking.LayoutPanel p)
                layoutPanels.Add(p);
            else if (item is DevExpress.Xpf.Docking.LayoutGroup gr)
                layoutPanels.AddRange(GetChildPanels(gr));

        return layoutPanels;
    }

    //Обновить группу отображаемых панелей
    private void UpdateShowPanels()
    {
        // A requested block is restored only if a closed panel with that block name exists; blocks
        // that are already open are skipped.
        if (ShowPanels == null) return;
        var closedPanels = dockManager.ClosedPanels;

        foreach (var blockName in ShowPanels)
        {
            var panelForRestore = closedPanels.FirstOrDefault(a => (a.Content as BlockLayoutVM).BlockName == blockName);
            if (panelForRestore != null) dockManager.DockController.Restore(panelForRestore);
        }

        // SetCurrentValue clears the request without removing the OneWay binding, so the view
        // model can ask again; the callback this raises returns at the null check.
        SetCurrentValue(ShowPanelsProperty, null);
    }

    #endregion

    #region Получение содержимого DragDrop

    #region Drag & Drop

    /// <summary>
    /// The data is read later on the dispatcher. Only the first dropped path is kept, and a null
    /// file list yields an empty string.
    /// </summary>
    private void DXWindow_Drop(object sender, DragEventArgs e)
    {
        Application.Current.Dispatcher.BeginInvoke(() =>
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                var strings = (string[])e.Data.GetData(DataFormats.FileDrop);
                DroppedFilePath = strings == null ? "" : strings[0];
            }
        });
    }

    #endregion

    #region Получить данные из viewModel

    /// <summary>
    /// Runs on each data-context change; bindings without a source resolve against the new
    /// DataContext. DroppedFilePath and IsWork flow to the view model, ShowPanels and MouseCaptured
    /// come from it, and HotKeyAccordances is two-way.
    /// </summary>
    private void DXWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        SetBinding(DroppedFilePathProperty,
            new Binding { Path = new PropertyPath("DroppedFilePath"), Mode = BindingMode.OneWayToSource });
        SetBinding(ShowPanelsProperty,
            new Binding { Path = new PropertyPath("ShowPanels"), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
        SetBinding(IsWorkProperty,
            new Binding {Path = new PropertyPath("IsWork"), Mode = BindingMode.OneWayToSource, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
        SetBinding(ModifierKeyCommandProperty, new Binding { Path = new PropertyPath("ModifierKeyCommand") });
        SetBinding(HotKeyAccordancesProperty, new Binding { Path = new PropertyPath("HotKeyAccordances"), Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged }); 
        SetBinding(MouseCapturedProperty, new Binding { Path = new PropertyPath("MouseCaptured"), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
    }

    #endregion

    #endregion

    #region OnEvents

    //Вернуть в первоначальное состояние
    private void dockManager_ShowingMenu(object sender, DevExpress.Xpf.Docking.Base.ShowingMenuEventArgs e)
    {
        // The dock manager's context menu is shown only in developing mode.
        if (Global.Helper.IsDevelopingMode is false)
            e.Show = false;
    }

    private void DXWindow_StateChanged(object sender, EventArgs e)
    {
        IsWork = WindowState != WindowState.Minimized;
    }

    /// <summary>
    /// The main window cannot be shown modally through IWindow.
    /// </summary>
    void IWindow.ShowDialog()
    {
        throw new NotSupportedException();
    }

    #endregion

    #region 鼠标移动操作

    private void DXWindow_KeyUp(object sender, KeyEventArgs e)
    {
        _lastSingleKeyPressed = Key.None;
    }

    /// <summary>
    /// While a button is held, a cursor within 10 units of an edge is moved to 20 units inside the
    /// opposite edge, so a drag can continue without stopping. Example: with Left=100 and
    /// Width=800, X of 890 or more jumps to 120, and X of 110 or less jumps to 880; the 10-unit gap
    /// stops it bouncing straight back.
    /// </summary>
    private void DXWindow_MouseMove(object sender, MouseEventArgs e)
    {
        if (_mouseButtonPressed)
        {
            var mousePoint = System.Windows.Forms.Cursor.Position;
            if (mousePoint.X >= Left + (Width - 10))
            {
                var point = mousePoint;
                point.X = (int)(Left + 20);
                System.Windows.Forms.Cursor.Position = point;
            }

            if (mousePoint.X <= Left + 10)
            {
                var point = mousePoint;
                point.X = (int)(Left + Width - 20);
                System.Windows.Forms.Cursor.Position = point;
            }

            if (mousePoint.Y >= Top + (Height - 10))
            {
                System.Windows.Forms.Cursor.Position = new System.Drawing.Point(mousePoint.X, (int)(Top + 20));
            }

            if (mousePoint.Y <= Top + 10)
            {
                System.Windows.Forms.Cursor.Position = new System.Drawing.Point(mousePoint.X, (int)(Top + Height - 20));
            }
        }
    }

    /// <summary>
    /// Capturing the mouse keeps move and up events coming to the window while the cursor is over
    /// other elements or outside it. Handled stays false so other handlers still see the click.
    /// </summary>
    private void DXWindow_MouseDown(object sender, MouseButtonEventArgs e)
    {
        e.Handled = false;
        _mouseButtonPressed = true;
        CaptureMouse();
    }

    private void DXWindow_MouseUp(object sender, MouseButtonEventArgs e)
    {
        e.Handled = false;
        _mouseButtonPressed = false;
        ReleaseMouseCapture();
    }

    #endregion

    protected override async void OnActivated(EventArgs e)
    {
        base.OnActivated(e);
    }
}
