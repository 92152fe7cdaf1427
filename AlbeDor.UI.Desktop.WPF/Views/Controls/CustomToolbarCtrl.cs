/*
 * Turns a collection of button view models into toolbar items and rebuilds them whenever
 * ItemsSource is replaced. Update groups items by SeparatorId and, for each group, creates plain
 * buttons, radio or check buttons, or drop-down menus, then places separators between groups.
 * DecorateButton sizes each button from ButtonSize, gives it an icon or caption, binds its Command
 * and hooks a click handler that clears focus. CreateMenu and RecursiveCreateMenuItems turn
 * RootButtonVM trees into nested MenuItems. Every view-model link goes through CreateBinding,
 * which binds two-way on PropertyChanged by default.
 */
using AlbeDor.ViewModel.MenuVM;
using AlbeDor.ViewModel.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls
{
    /// <summary>
    ///  自定义上下文工具视图
    /// </summary>
    public partial class CustomToolbar : UserControl
    {
        /// <summary>
        /// OnChanged runs only when a different collection is assigned. Adding or removing items in
        /// the same ObservableCollection does not rebuild the toolbar.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource",
                typeof(ObservableCollection<BaseButtonVM>),
                typeof(CustomToolbar),
                new FrameworkPropertyMetadata(null, OnChanged));

        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation",
                typeof(Orientation),
                typeof(CustomToolbar),
                new FrameworkPropertyMetadata(Orientation.Horizontal));

        /// <summary>
        /// This sets the width and height of every built button. In horizontal mode the toolbar
        /// height is this height plus 6.
        /// </summary>
        public static readonly DependencyProperty ButtonSizeProperty =
            DependencyProperty.Register("ButtonSize",
                typeof(Size),
                typeof(CustomToolbar),
                new FrameworkPropertyMetadata(new Size(16, 16)));

        public CustomToolbar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 数据源
        /// </summary>
        public ObservableCollection<BaseButtonVM> ItemsSource
        {
            get { return (ObservableCollection<BaseButtonVM>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as CustomToolbar)?.Update();
        }

        /// <summary>
        /// 工具条排列方式
        /// </summary>
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// 按钮的大小
        /// </summary>
        public Size ButtonSize { get => (Size)GetValue(ButtonSizeProperty); set => SetValue(ButtonSizeProperty, value); }

        void Update()
        {
            // Click handlers are detached before the items are cleared. Only top-level ButtonBase
            // items get handlers, because menus never receive one.
            CustomToolBar.Items.OfType<ButtonBase>().ToList().ForEach(b => b.Click -= OnButtonClick);
            CustomToolBar.Items.Clear();
            if (ItemsSource is null) return;
            //清除分组标志 构建按钮
            Separator? oldChk = null;
            // GroupBy keeps the order in which keys first appear. Keys 1, 1, 2 give two groups:
            // the two id-1 items, then a separator, then the id-2 item.
            foreach (var a in from a in ItemsSource group a by a.SeparatorId)
            {

                foreach (var btn in a)
                {

                    //按钮
                    if (btn is ButtonVM)
                    {
                        Button btnX = new Button();
                        if (btn.SmallGlyph == ToolbarIcons.Add)//这个图标代表创建图层
                        {
                            btnX.Style = this.FindResource("ToolBarBtnStyleAdd") as Style;
                        }
                        else
                        {
                            btnX.Style = this.FindResource("ToolBarBtnStyle") as Style;
                        }

                        DecorateButton(btnX, (ButtonVM)btn);
                        CustomToolBar.Items.Add(btnX);
                        //按钮显示菜单
                    }
                    else if (btn is CheckButtonVM)
                    {
                        //单选按钮
                        var chkBtn = btn as CheckButtonVM;
                        // Within the current separator group, this counts the check buttons that
                        // share this GroupIndex. Two or more become RadioButtons with a group name
                        // built from both keys, so SeparatorId 2 and GroupIndex 5 give "Q_2_5" and
                        // exclusivity stays inside that pair. A lone one becomes a CheckBox. The
                        // lookup always finds a group, because chkBtn is itself in it.
                        var chk = Enumerable.OfType<CheckButtonVM>(a)
                           .GroupBy(a => a.GroupIndex)
                           .FirstOrDefault(a => a.Key == chkBtn.GroupIndex);
                        ButtonBase btnChk;
                        if (chk.Count() > 1)
                        {
                            btnChk = new RadioButton { GroupName = $"Q_{a.Key}_{chkBtn.GroupIndex}" };
                        }
                        else
                        {
                            //多选按钮
                            btnChk = new CheckBox();
                        }
                        btnChk.Style = this.FindResource("ToolBarToggleBtnStyle") as Style;
                        // The two-way binding pushes clicks back to the view model's IsChecked,
                        // and model changes update the toggle.
                        CreateBinding(btnChk, ToggleButton.IsCheckedProperty, chkBtn, nameof(chkBtn.IsChecked));
                        DecorateButton(btnChk, chkBtn);
                        CustomToolBar.Items.Add(btnChk);

                    }
                    //按钮菜单
                    else if (btn is RootButtonVM rootbtn&&!(btn is LayersButtonVM))
                    {
                        CustomToolBar.Items.Add(CreateMenu(rootbtn));

                        //分割符
                    }
                    else if (btn is SeparatorBaseButtonVM)
                    {
                        oldChk = new Separator { Style = this.FindResource("SeparatorStyle") as Style };
                        CustomToolBar.Items.Add(oldChk);
                    }
                }
                // A separator is appended after every group. The one after the last group is
                // removed at the end, so groups A and B render as A | B.
                oldChk = new Separator { Style = this.FindResource("SeparatorStyle") as Style };
                CustomToolBar.Items.Add(oldChk);
            }
            if (oldChk != null) CustomToolBar.Items.Remove(oldChk);
        }

        /// <summary>
        /// 按钮的装饰
        /// </summary>
        /// <param name="b"></param>
        /// <param name="a"></param>
        void DecorateButton(ButtonBase b, BaseButtonVM a)
        {
            b.Width = ButtonSize.Width;
            b.Height = ButtonSize.Height;
            // With an icon, the geometry path is the content and the caption only appears as the
            // tooltip. Without one, the caption is the content.
            if (a.SmallGlyph is not ToolbarIcons.None)
            {
                //资源中的图标
                var path = GetPath(a.SmallGlyph);
                // The icon's fill follows the button's Foreground, so style changes to the
                // foreground recolor the icon.
                CreateBinding(path, Shape.FillProperty, b, nameof(ButtonBase.Foreground));
                b.Content = path;
            }
            else
            {
                //标题文字
                b.Content = a.Caption;
            }
            b.ToolTip = a.Caption;
            CreateBinding(b, ButtonBase.CommandProperty, a, nameof(a.Command));
            b.Click += OnButtonClick;
        }

        /// <summary>
        /// 点击按钮后清除焦点
        /// </summary>
        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            // Both the logical focus in this control's focus scope and the keyboard focus are
            // cleared, so the clicked button does not keep focus.
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), null);
            Keyboard.ClearFocus();
        }

        /// <summary>
        /// 创建菜单
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        Menu CreateMenu(RootButtonVM source)
        {
            var root = new Menu();
            CreateBinding(root, IsEnabledProperty, source, nameof(source.IsEnabled));
            // These styles are looked up in the control's own Resources, not with FindResource. A
            // missing key leaves the style null.
            root.Style = this.Resources["Menu"] as Style;
            var root1 = new MenuItem(); //root
            if (source.SmallGlyph is not ToolbarIcons.None)
            {
                var path1 = GetPath(source.SmallGlyph);
                root1.Header = path1;
                CreateBinding(path1, Shape.FillProperty, root1, nameof(ButtonBase.Foreground));
            }
            else
            {
                root1.Header = source.Caption;
            }
            root1.Style = this.Resources["FilterMenuItem"] as Style;
            root1.ToolTip = source.Caption;
            root.Items.Add(root1);
            // All sub-items hang under the single root MenuItem, so the Menu shows one header that
            // drops down the rest.
            RecursiveCreateMenuItems(root1, source.SubItems);
            return root;
        }
        /// <summary>
        /// 资源中的图标
        /// </summary>
        /// <param name="icon"></param>
        /// <returns></returns>
        private UIElement GetPath(ToolbarIcons icon)
        {
            // The enum member's name is the resource key for its geometry.
            string key = icon.ToString();
            // Unknown icons fall back to the None geometry, which must also exist in Resources
            // or the path draws nothing.
            if (!this.Resources.Contains(key))
            {
                key = ToolbarIcons.None.ToString();
            }
            var path = new Path()
            {
                Data = this.Resources[key] as StreamGeometry,
                Stretch = Stretch.Uniform,
            };
            path.Margin = new Thickness(1);
            path.StrokeThickness = 1;
            return path;
        }

        /// <summary>
        /// 递归创建菜单项
        /// </summary>
        void RecursiveCreateMenuItems(MenuItem parentItem, ObservableCollection<BaseButtonVM> list)
        {
            // A null list adds no children, which ends the recursion for leaf items.
            if (list == null) return;
            foreach (var item in list)
            {
                var child = new MenuItem();
                //checkitem
                if (item is CheckButtonVM checkitem)
                {
                    child.Style = this.Resources["FilterMenuItem"] as Style;
                    var libVisualType = item as CheckButtonVM;
                    UserControl content;
                    // A ToggleButtonVM gets a ToggleMenuItem. Any other CheckButtonVM gets a
                    // FilterCheckBox that also shows its icon. Both bind their check state two-way
                    // to IsChecked.
                    if (item is ToggleButtonVM toggleBtn)
                    {
                        var libv = new ToggleMenuItem();
                        libv.Text = item.Caption;
                        CreateBinding(libv, ToggleMenuItem.IsCheckProperty, toggleBtn, nameof(toggleBtn.IsChecked));

                        content = libv;
                    }
                    else
                    {
                        var libv = new FilterCheckBox();
                        libv.Text = item.Caption;
                        libv.Icon = libVisualType.SmallGlyph;
                        CreateBinding(libv, FilterCheckBox.IsCheckProperty, checkitem, nameof(checkitem.IsChecked));

                        content = libv;
                    }
                    //chkItem
                    child.Header = content;
                }
                else
                {
                    child.Style = this.Resources["MenuItem"] as Style;
                    child.Header = item.Caption;
                }
                // Command is bound on every item, including those that also open sub-menus.
                CreateBinding(child, Button.CommandProperty, item, nameof(item.Command));
                parentItem.Items.Add(child);
                //是否含有子菜单
                if (item is RootButtonVM btnvm)
                    RecursiveCreateMenuItems(child, btnvm.SubItems);
            }

        }

        /// <summary>
        /// The binding's Source is the given object, not the DataContext. By default it is two-way
        /// and writes back on every property change.
        /// </summary>
        void CreateBinding(DependencyObject obj, DependencyProperty property, object param, string valuename, BindingMode mode = BindingMode.TwoWay, UpdateSourceTrigger trigger = UpdateSourceTrigger.PropertyChanged, IValueConverter converter = null)
        {
            Binding binding = new()
            {
                Source = param,
                Path = new PropertyPath(valuename),
                Mode = mode,
                UpdateSourceTrigger = trigger,
                Converter = converter,
            };
            _ = BindingOperations.SetBinding(obj, property, binding);
        }


        /// <summary>
        /// Only horizontal layout is adjusted. The toolbar takes the tray's width and a height of
        /// ButtonSize.Height + 6, so 16 gives 22. Vertical layout leaves the size unchanged.
        /// </summary>
        private void ToolBarTray_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (Orientation == Orientation.Horizontal)
            {
                CustomToolBar.Width = e.NewSize.Width;
                CustomToolBar.Height = ButtonSize.Height + 6;
            }
        }
    }
}
