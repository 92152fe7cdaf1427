/*
 * Hosts a Windows Forms drawing control (GraphicControl inside WfControl) in a WPF block and turns
 * its mouse, wheel and key events into MouseEventParameters passed to the bound MouseEventCommand.
 * The constructor binds the commands, the special mouse mode and the cursor to whatever data
 * context is set later. Each non-null data context also gets two-way bindings for the native
 * handle, size and loaded flag, plus a one-way binding for the context menu items, and the current
 * size and handle are pushed to it at once. While the right button is held with SpecialMouseModeOn
 * set, the cursor wraps to the opposite edge of the control. The context menu service receives raw
 * button events and asks this view to open its menu.
 */
using AlbeDor.CommonEntities.Input;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Blocks;
using AlbeDor.ViewModel.MenuVM;
using AlbeDor.ViewModel.Services;
using AlbeDor.ViewModel.Utils;
using NLog;
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using AlbeDor.UI.Desktop.WPF.Converters;
using MouseButtons = System.Windows.Forms.MouseButtons;
using MouseEventArgs = System.Windows.Forms.MouseEventArgs;
using Point = System.Drawing.Point;

namespace AlbeDor.UI.Desktop.WPF.Views.Blocks;

public partial class GraphicView : UserControl, IBlock
{
    private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
    
    /// <summary>
    /// Bound from the data context in the constructor; only LoopBackCursor reads it, and it must be
    /// true for the cursor to wrap.
    /// </summary>
    public static readonly DependencyProperty SpecialMouseModeOnProperty =
        DependencyProperty.Register("SpecialMouseModeOn", typeof(bool), typeof(GraphicView));
    
    public bool SpecialMouseModeOn
    {
        get => (bool)GetValue(SpecialMouseModeOnProperty);
        set => SetValue(SpecialMouseModeOnProperty, value);
    }
    
    private IEngineContextMenuService _contextMenuService;
    /// <summary>
    /// Set by a single-click right press and cleared on right release; while true, every mouse move
    /// goes through LoopBackCursor.
    /// </summary>
    private bool _rightButtonPressed = false;
    
    /// <summary>
    /// Each new value is copied to GraphicControl.Cursor by OnBindableChildChanged, so a Windows
    /// Forms cursor coming from the view model applies to the hosted control.
    /// </summary>
    public static readonly DependencyProperty CustomCursorProperty =
        DependencyProperty.Register("CustomCursor", typeof(System.Windows.Forms.Cursor), typeof(GraphicView),
            new FrameworkPropertyMetadata(OnBindableChildChanged));

    public System.Windows.Forms.Cursor CustomCursor
    {
        get => (System.Windows.Forms.Cursor)GetValue(CustomCursorProperty);
        set => SetValue(CustomCursorProperty, value);
    }
    
    /// <summary>
    /// Objects other than GraphicView are ignored; a null new value sets the control's cursor to
    /// null.
    /// </summary>
    private static void OnBindableChildChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not GraphicView bindableChild)
        {
            return;
        }
        bindableChild.GraphicControl.Cursor = (e.NewValue as System.Windows.Forms.Cursor);
    }
    
    /// <summary>
    /// Every mouse, wheel and key event ends here; when nothing is bound, the null-conditional
    /// Execute drops the event silently.
    /// </summary>
    public static readonly DependencyProperty MouseEventCommandProperty =
        DependencyProperty.Register("MouseEventCommand", typeof(ICommand), typeof(GraphicView));
    

    private ICommand MouseEventCommand
    {
        get => (ICommand)GetValue(MouseEventCommandProperty);
        set => SetValue(MouseEventCommandProperty, value);
    }


    /// <summary>
    /// Replacing the whole list refreshes the menu through ContextMenuChanged; edits inside the
    /// same list only show once OnOpenMenuRequested resets ItemsSource.
    /// </summary>
    public static readonly DependencyProperty ContextMenuVMProperty =
        DependencyProperty.Register("ContextMenuVM", typeof(List<BaseButtonVM>), typeof(GraphicView),
            new FrameworkPropertyMetadata(new List<BaseButtonVM>(), ContextMenuChanged));

    public List<BaseButtonVM> ContextMenuVM
    {
        get => (List<BaseButtonVM>)GetValue(ContextMenuVMProperty);
        set => SetValue(ContextMenuVMProperty, value);
    }
    
    private static void ContextMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is GraphicView graphicView) graphicView.UpdateVM();
    }

    /// <summary>
    /// Native handle of the hosted Forms child, written on handle creation and after each data
    /// context change, and sent back to the view model by the two-way binding.
    /// </summary>
    public static readonly DependencyProperty IntPtrProperty =
        DependencyProperty.Register("IntPtr", typeof(IntPtr), typeof(GraphicView),
            new FrameworkPropertyMetadata(IntPtr.Zero));
    
    public IntPtr IntPtr
    {
        get => (IntPtr)GetValue(IntPtrProperty);
        set => SetValue(IntPtrProperty, value);
    }
    
    
    /// <summary>
    /// Set true by UserControl_Loaded and sent to the view model through the two-way binding made
    /// on data context change.
    /// </summary>
    public static readonly DependencyProperty ViewLoadedProperty =
        DependencyProperty.Register("ViewLoaded", typeof(bool), typeof(GraphicView),
            new FrameworkPropertyMetadata(false));

    public bool ViewLoaded
    {
        get => (bool)GetValue(ViewLoadedProperty);
        set => SetValue(ViewLoadedProperty, value);
    }
    
    /// <summary>
    /// Pixel size of GraphicControl, default 100 by 100, passed to the view model through
    /// SizeToVector2Converter.
    /// </summary>
    public static readonly DependencyProperty SizeProperty =
        DependencyProperty.Register("Size", typeof(Size), typeof(GraphicView), new FrameworkPropertyMetadata(new Size(100, 100)));
    
    public Size Size
    {
        get => (Size)GetValue(SizeProperty);
        set => SetValue(SizeProperty, value);
    }

    /// <summary>
    /// Executed with a null parameter on every Windows Forms paint of GraphicControl.
    /// </summary>
    public static readonly DependencyProperty OnPaintCommandProperty =
        DependencyProperty.Register("OnPaintCommand", typeof(ICommand), typeof(GraphicView));
    
    public ICommand OnPaintCommand
    {
        get => (ICommand)GetValue(OnPaintCommandProperty);
        set => SetValue(OnPaintCommandProperty, value);
    }

    public BlocksEnum BlockName => BlocksEnum.GraphicView;
    public bool ShowCloseButton => true;
    public bool ShowPinButton => false;
    public bool AllowDrag => false;

    /// <summary>
    /// The setter moves the OpenMenuRequested subscription from the previous service to the new
    /// one, so only the current service can open this view's menu; null is rejected with
    /// ArgumentNullException.
    /// </summary>
    public IEngineContextMenuService ContextMenuService
    {
        get => _contextMenuService;
        set
        {
            if (_contextMenuService != null) _contextMenuService.OpenMenuRequested -= OnOpenMenuRequested;
            _contextMenuService = value ?? throw new ArgumentNullException(nameof(ContextMenuService));
            _contextMenuService.OpenMenuRequested += OnOpenMenuRequested;
        }
    }

    public GraphicView()
    {
        InitializeComponent();
        // These bindings have no explicit source, so they resolve against the DataContext assigned
        // later through SetDataContext.
        this.SetBinding(MouseEventCommandProperty, new Binding() { Path = new PropertyPath("MouseEventCommand") });
        this.SetBinding(SpecialMouseModeOnProperty, new Binding() { Path = new PropertyPath("SpecialMouseModeOn") });
        this.SetBinding(OnPaintCommandProperty, new Binding() { Path = new PropertyPath("OnPaintCommand") });
        
        this.SetBinding(CustomCursorProperty, new Binding() { 
            Path = new PropertyPath("CustomCursor") ,Mode = BindingMode.OneWay, UpdateSourceTrigger =UpdateSourceTrigger.PropertyChanged});
    }
    
    /// <summary>
    /// The owner argument is not used.
    /// </summary>
    public void SetDataContext(object dataContext, IBlock owner = null)
    {
        DataContext = dataContext;
    }

    ///弹出下拉菜单
    void OnOpenMenuRequested(object sender, EventArgs e)
    {
        // Clearing ItemsSource first makes the menu rebuild its items even when ContextMenuVM is
        // the same list instance with changed contents.
        mnuContext.ItemsSource = null;
        mnuContext.ItemsSource = this.ContextMenuVM;
        mnuContext.IsOpen = true;
    }

    #region 窗体鼠标事件
    /// <summary>
    /// The flag is cleared before the service and the command see the release, so later moves stop
    /// wrapping.
    /// </summary>
    private void Control_MouseUp(object sender, MouseEventArgs e)
    {
        if (e.Button == MouseButtons.Right)
            _rightButtonPressed = false;

        _contextMenuService?.MouseUp(e);
        GenerateInputCommand(e, false);
    }

    private void Control_MouseDown(object sender, MouseEventArgs e)
    {
        // A double-click press (Clicks of 2) does not turn wrapping on; only a single right press
        // does.
        if (e.Button == MouseButtons.Right && e.Clicks == 1) _rightButtonPressed = true;

        // Focusing the WPF host first and then the Forms control ensures GraphicControl receives
        // keyboard input and so raises KeyDown and KeyUp.
        if (!GraphicControl.Focused)
        {
            WfControl.Focus();
            GraphicControl.Focus();
        }

        _contextMenuService?.MouseDown(e);
        GenerateInputCommand(e, true);
    }

    private void Control_MouseMove(object sender, MouseEventArgs e)
    {
        bool isLoopBack = false;
        var location = new Vector2(e.X, e.Y);

        // Example: the control is 800 wide at screen x 100 and the pointer reaches x 900; the
        // cursor jumps to x 101 and location becomes client x 1.
        if (_rightButtonPressed)
        { 
            isLoopBack = LoopBackCursor((System.Windows.Forms.Control)sender, ref location);        
        }

        SendMouseEventCommand(InputEventType.MouseMove, false, location, 0, isLoopBack);
    }

    private void Control_MouseWheel(object sender, MouseEventArgs e)
    {
        // Wheel events carry no position, only the delta.
        SendMouseEventCommand(InputEventType.MouseWheel, false, Vector2.Zero, e.Delta);
    }
    #endregion
    
    private void GraphicView_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Bindings are recreated for every non-null data context, so a new view model receives the
        // handle, size, loaded flag and menu items.
        if (DataContext == null)
            return;
        SetBinding(IntPtrProperty,
            new Binding("IntPtr") { Mode = BindingMode.TwoWay });

        SetBinding(SizeProperty, new Binding("Size")
        {
            Mode = BindingMode.TwoWay,
            Converter = new SizeToVector2Converter()
        });
        
        SetBinding(ViewLoadedProperty,
            new Binding("ViewLoaded") { Mode = BindingMode.TwoWay });
        
        SetBinding(ContextMenuVMProperty, new Binding() { Path = new PropertyPath("ContextMenuItems"), UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Mode = BindingMode.OneWay });

        // The handler ignores its arguments, so passing null pushes the current control size
        // without a real size change.
        WfControl_OnSizeChanged(this, null);
        // The child handle may already exist before a data context arrives, so it is sent here as
        // well as in Control_OnHandleCreated.
        IntPtr = WfControl.Child.Handle;
    }

    #region 窗体大小改变事件
    
    ///窗口创建好
    private void Control_OnHandleCreated(object sender, EventArgs e)
    {
        IntPtr =  WfControl.Child.Handle;
    }


    private void WfControl_OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        // The size is measured from GraphicControl in pixels, not from the WPF host's layout size.
        Size = new Size(GraphicControl.Width, GraphicControl.Height);
    }
    
    private void Control_MouseEnter(object sender, EventArgs e)
    {
        // Focusing WfControl triggers WfControl_GotFocus, which passes focus on to GraphicControl.
        if (!GraphicControl.Focused || !WfControl.IsFocused)
            WfControl.Focus();
    }
    
    #endregion

    #region viewModel控制命令

    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        ViewLoaded = true;
    }

    /// <summary>
    /// Forwards WPF focus on the host to the Forms control so its key events fire.
    /// </summary>
    private void WfControl_GotFocus(object sender, RoutedEventArgs e)
    {
        GraphicControl.Focus();
    }
    
    #endregion

    #region 窗口交互快捷键

    private void GraphicControl_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
    {
        // The Forms Keys value is sent as an integer key code with the pressed state.
        SendMouseEventCommand(true, (int)e.KeyCode);
    }
    
    private void GraphicControl_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
    {
        SendMouseEventCommand(false, (int)e.KeyCode);
    }
    
    #endregion
    
    #region 处理预览键盘事件

    private void ctrl_PreviewKeyUp(object sender, KeyEventArgs e)
    {
        // A WPF key release is converted through its virtual key into Forms Keys and routed like a
        // Forms KeyUp, so the command also sees releases that reach WPF; there is no matching
        // key-down path here.
        var args = new System.Windows.Forms.KeyEventArgs((System.Windows.Forms.Keys)KeyInterop.VirtualKeyFromKey(e.Key));
        GraphicControl_KeyUp(sender, args);
    }
    
    private void WfControl_MouseDown(object sender, MouseButtonEventArgs e)
    {
        // The UserControl captures the mouse while a button is held so WPF keeps mouse events
        // until WfControl_MouseUp releases it.
        CaptureMouse();
    }
    
    private void WfControl_MouseUp(object sender, MouseButtonEventArgs e)
    {
       ReleaseMouseCapture();
    }
    
    #endregion
    
    #region 生成输入命令

     private void GenerateInputCommand(MouseEventArgs e, bool mouseDown)
    {
        //不判断双击与单击的区别
        InputEventType inputEventType;
        // Buttons other than left, right and middle produce no command.
        switch (e.Button)
        {
            case MouseButtons.Left:
                inputEventType = InputEventType.LeftButton;
                break;
            case MouseButtons.Right:
                inputEventType = InputEventType.RightButton;
                break;
            case MouseButtons.Middle:
                inputEventType = InputEventType.MiddleButton;
                break;
            default:
                return;
        }
        SendMouseEventCommand(inputEventType, mouseDown, new Vector2(e.X, e.Y));
    }
    
    private void SendMouseEventCommand(InputEventType mEvent, bool down, Vector2 location, int wheel = 0,
        bool isLoopBack = false)
    {
        // KeyCode keeps its default value for mouse events; the keyboard overload below sets it
        // instead.
        var parameters = new MouseEventParameters
        {
            EventType = mEvent,
            Down = down,
            MousePosition = location,
            Wheel = wheel,
            IsLoopBack = isLoopBack
        };
        MouseEventCommand?.Execute(parameters);
    }
    
    private void UpdateVM()
    {
        this.mnuContext.ItemsSource = ContextMenuVM;
    }
    
    private void SendMouseEventCommand(bool down, int keyCode)
    {
        var parameters = new MouseEventParameters() { EventType = InputEventType.Key, Down = down, KeyCode = keyCode };
        // Key events carry no position or wheel value, only the key code and the up or down state.
        MouseEventCommand?.Execute(parameters);
    }
    
     /// <summary>
    /// 任意方向环绕鼠标
    /// </summary>
    /// <param name="control"></param>
    /// <param name="newPosition"></param>
    private bool LoopBackCursor(System.Windows.Forms.Control control, ref Vector2 newPosition)
    {
        bool isLoopBack = false;
        // With the special mode off, the cursor is never moved and the caller keeps the event's
        // own location.
        if (!SpecialMouseModeOn)
        {
            return false;
        }
            
        // Screen coordinates of the control's top-left corner; the cursor position is compared
        // against them in screen space.
        var pt = control.PointToScreen(Point.Empty);
        var p = System.Windows.Forms.Control.MousePosition;
        var newX = p.X;
        var newY = p.Y;
            
        // Example with the control at screen (100, 50) sized 800 by 600: x ≥ 900 moves to 101, x ≤
        // 100 to 899, y ≥ 650 to 51, y ≤ 50 to 649; landing one pixel inside keeps the next move
        // from triggering the opposite edge.
        if (p.X >= pt.X + control.Width)
        {
            newX = pt.X + 1;
            isLoopBack = true;
        }

        if (p.X <= pt.X)
        {
            newX = pt.X + control.Width - 1;
            isLoopBack = true;
        }
            
        if (p.Y >= pt.Y + control.Height)
        {
            newY = pt.Y + 1;
            isLoopBack = true;
        }

        if (p.Y <= pt.Y)
        {
            newY = pt.Y + control.Height - 1;
            isLoopBack = true;
        }
            
        if (isLoopBack)
        {
            System.Windows.Forms.Cursor.Position = new Point(newX, newY);
            // The new screen point is turned back into client coordinates, so the command gets the
            // post-jump position, for example (1, y).
            newPosition = new Vector2(newX - pt.X, newY - pt.Y);
        }
        return isLoopBack;
    }
    
    private void GraphicControl_OnPaint(object sender, System.Windows.Forms.PaintEventArgs e)
    {
        OnPaintCommand?.Execute(null);
    }
    
    
    
    #endregion

}
