/*
 * Builds a two-column property editor in code. Each time a new collection is assigned to
 * Properties, ListDisplayName and ListControl are cleared and refilled with one name label and one
 * editor per parameter. The editor is chosen from the parameter's Type and, where needed, its
 * concrete view-model class. Each editor is tied to its parameter by bindings created at runtime,
 * mostly through CreateBinding, which adds a 300 ms delay before edits are pushed back to the view
 * model. Labels and editors are always added in pairs, so the n-th name lines up with the n-th
 * editor.
 */
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using AlbeDor.CommonEntities.UniParams;
using AlbeDor.UI.Desktop.WPF.Converters;
using AlbeDor.ViewModel;
using AlbeDor.ViewModel.ParamVM;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls
{
    /// <summary>
    /// PropertyGrid.xaml 的交互逻辑
    /// </summary>
    public partial class PropertyGrid : UserControl
    {
        /// <summary>
        /// Registered with a null default and a change callback. WPF calls the callback only when a
        /// different value is assigned. Adding or removing items in the same collection does not
        /// rebuild the grid; a new collection instance must be assigned to show such changes.
        /// </summary>
        public static readonly DependencyProperty PropertiesProperty =
         DependencyProperty.Register(
             nameof(Properties),
             typeof(ObservableCollection<UniParamVM>),
             typeof(PropertyGrid),
             new FrameworkPropertyMetadata(null, OnPropertiesChanged));

        public ObservableCollection<UniParamVM> Properties
        {
            // The `as` cast yields null for a value of any other type, and Update treats null as
            // an empty grid.
            get => GetValue(PropertiesProperty) as ObservableCollection<UniParamVM>;
            set => SetValue(PropertiesProperty, value);
        }
        
        /// <summary>
        /// 控件加载后的绑定处理
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnPropertiesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static, so the sender is cast back to the grid instance before its
            // rows are rebuilt.
            if (d is PropertyGrid grid)
                grid.Update();
        }

        public PropertyGrid()
        {
            // Loads the XAML part of the control, which supplies the ListDisplayName and
            // ListControl lists that Update fills. Any property value set before this call would
            // find them missing.
            InitializeComponent();
        }

        /// <summary>
        /// 控件更新
        /// </summary>
        private void Update()
        {
            //清空属性名称和属性控件
            ListDisplayName.Items.Clear();
            // Both lists are cleared before the null check, so assigning null empties the grid
            // instead of leaving editors for the old parameters.
            ListControl.Items.Clear();

            //判断Properties是否为空
            if (Properties == null)
                return;

            //针对Properties中每个参数
            foreach (UniParamVM param in Properties)
            {
                //根据参数的类型，创建不同的控件
                switch (param.Type)
                {
                    // For a text editor, the concrete view-model class picks the control: masked
                    // editors for int and float, and vector editors for Vector3 and Vector2. A
                    // parameter of any other class adds nothing to either list, so the two lists
                    // stay in step.
                    case ControlParamEnum.TextEdit://文本编辑框
                        if (param is IntParamVM@int)
                        {
                            //属性名称和属性控件
                            ListDisplayName.Items.Add(CreateTextBlock(@int.DisplayName));
                            ListControl.Items.Add(CreateTextEditorWithMask(@int));
                        }
                        else if (param is FloatParamVM @float)
                        {
                            //属性名称和属性控件
                            ListDisplayName.Items.Add(CreateTextBlock(@float.DisplayName));
                            ListControl.Items.Add(CreateTextEditorWithMask(@float));
                        }
                        else if (param is Vector3ParamVM vector3)
                        {
                            //属性名称和属性控件
                            ListDisplayName.Items.Add(CreateTextBlock(vector3.DisplayName));
                            ListControl.Items.Add(CreateVector3Control(vector3));
                        }
                        else if (param is Vector2ParamVM vector2)
                        {
                            //属性名称和属性控件
                            ListDisplayName.Items.Add(CreateTextBlock(vector2.DisplayName));
                            ListControl.Items.Add(CreateVector2Control(vector2));
                        }
                        break;
                    // The int and float branches call different CreateSlider overloads, chosen at
                    // compile time from the pattern variable's type. Parameters of other classes
                    // get no row.
                    case ControlParamEnum.Slider://滑动条
                        if (param is IntParamVM @intSlider)
                        {
                            //属性名称和属性控件
                            ListDisplayName.Items.Add(CreateTextBlock(intSlider.DisplayName));
                            ListControl.Items.Add(CreateSlider(intSlider));
                        }
                        else if (param is FloatParamVM @floatSlider)
                        {
                            //属性名称和属性控件
                            ListDisplayName.Items.Add(CreateTextBlock(floatSlider.DisplayName));
                            ListControl.Items.Add(CreateSlider(floatSlider));
                        }
                        break;
                    case ControlParamEnum.ExpSlider://指数滑动条
                        // The parameter must be an ExpParamVM here. For any other class the `as`
                        // cast gives null, and reading DisplayName on the next line throws.
                        var paramIndex = param as ExpParamVM;
                        //属性名称和属性控件
                        ListDisplayName.Items.Add(CreateTextBlock(paramIndex.DisplayName));
                        ListControl.Items.Add(CreateExpSlider(paramIndex));
                        break;
                    case ControlParamEnum.ComboBoxEdit://下拉列表
                        // As above, this case requires an EnumParamVM, because CreateComboBox
                        // reads its ItemSource.
                        var paramEnum = param as EnumParamVM;
                        //属性名称和属性控件
                        ListDisplayName.Items.Add(CreateTextBlock(paramEnum.DisplayName));
                        ListControl.Items.Add(CreateComboBox(paramEnum));
                        break;
                    // Check boxes and colour editors take the base UniParamVM and bind to "Value"
                    // by name. The path is resolved at runtime against whatever class the
                    // parameter actually is.
                    case ControlParamEnum.CheckEdit://复选框
                        //属性名称和属性控件
                        ListDisplayName.Items.Add(CreateTextBlock(param.DisplayName));
                        ListControl.Items.Add(CreateCheckBox(param));
                        break;
                    case ControlParamEnum.PopupColorEdit://颜色
                        //属性名称和属性控件
                        ListDisplayName.Items.Add(CreateTextBlock(param.DisplayName));
                        ListControl.Items.Add(CreateColorEdit(param));
                        break;
                    case ControlParamEnum.TextEditorWithMask://自然值
                        //属性名称和属性控件
                        ListDisplayName.Items.Add(CreateTextBlock(param.DisplayName));
                        ListControl.Items.Add(CreateTextEditor(param));
                        break;
                    case ControlParamEnum.File:
                        //属性名称和属性控件
                        ListDisplayName.Items.Add(CreateTextBlock(param.DisplayName));
                        // CreateComboBoxEx reads ItemSource from the parameter, so this case
                        // requires a SkyBoxParamVM. With any other class the cast yields null.
                        ListControl.Items.Add(CreateComboBoxEx(param as SkyBoxParamVM));
                        break;
                    // None adds neither a label nor an editor, so the parameter is simply not
                    // shown.
                    case ControlParamEnum.None:
                        break;
                    default:
                        // Any ControlParamEnum value not listed above throws. This aborts the
                        // rebuild partway, and the rows already added for earlier parameters stay
                        // in the lists.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// 创建属性颜色编辑器
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private PopupColorEdit CreateColorEdit(UniParamVM param)
        {
            PopupColorEdit colorEdit = new PopupColorEdit()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                BorderThickness = new Thickness(0),
                ShowBorder = false
            };

            // The converter turns the parameter's stored value into the editor's EditValue and
            // back again, because the binding is TwoWay. It pushes each colour change 300 ms after
            // the edit.
            CreateBinding(colorEdit, BaseEdit.EditValueProperty, param, "Value", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, new RGBToColorConverter());
            return colorEdit;
        }

        /// <summary>
        /// 创建勾选框编辑器
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private CheckBox CreateCheckBox(UniParamVM param)
        {
            // Left-aligned so the box keeps its natural size instead of stretching across the
            // editor column.
            var checkbox = new CheckBox()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
            };

            //绑定校验框的值
            CreateBinding(checkbox, ToggleButton.IsCheckedProperty, param, "Value", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged);

            // IsChecked is bound TwoWay with no converter, so the parameter's Value must be a type
            // IsChecked can take directly.
            return checkbox;
        }

        /// <summary>
        /// 创建属性下拉框编辑器
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private ComboBoxEdit CreateComboBox(EnumParamVM param)
        {
            // DisplayMember "Value" and ValueMember "Key" require every item to expose Key and
            // Value properties. The list shows each item's Value, while EditValue, and so the
            // parameter's Value, holds the selected item's Key. With IsTextEditable off, the user
            // can only pick from the list.
            ComboBoxEdit comboBox = new ComboBoxEdit()
            {
                IsTextEditable = false,
                IsEnabled = true,
                DisplayMember = "Value",
                ValueMember = "Key",
            };

            // 绑定项数据源
            var itemsSourceBinding = new Binding()
            {
                Source = param.ItemSource,
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Delay = 300
            };
            // The binding has no Path, so the editor uses the ItemSource object read at this
            // moment. If the parameter later replaces its ItemSource with a new collection, this
            // editor keeps the old one.
            BindingOperations.SetBinding(comboBox, LookUpEditBase.ItemsSourceProperty, itemsSourceBinding);

            //绑定选中值
            CreateBinding(comboBox, BaseEdit.EditValueProperty, param, "Value", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged);

            return comboBox;
        }

        private ComboBoxEx CreateComboBoxEx(SkyBoxParamVM param)
        {
            // FindResource throws if "BackgroundBrush" cannot be found. If the resource is not a
            // Brush, the `as` cast leaves Background null.
            ComboBoxEx comboBoxEx = new ComboBoxEx()
            {
                Background = FindResource("BackgroundBrush") as System.Windows.Media.Brush
            };
            var itemSourceBinding = new Binding()
            {
                Source = param.ItemSource,
                Mode = BindingMode.OneTime,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            // OneTime reads the item source once, when the binding activates. Later change
            // notifications from the parameter do not refresh the list.
            BindingOperations.SetBinding(comboBoxEx, ComboBoxEx.ItemSourceProperty, itemSourceBinding);
            var selectedValueBinding = new Binding()
            {
                Source = param,
                Path = new PropertyPath("SelectedItem"),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            // The selection is kept in the parameter's SelectedItem, not in Value, and edits flow
            // both ways without the 300 ms delay that CreateBinding adds.
            BindingOperations.SetBinding(comboBoxEx, ComboBoxEx.SelectedValueProperty, selectedValueBinding);
            // Items are shown by their Key property.
            comboBoxEx.DisplayMemberPath = "Key";
            var displayTextBinding = new Binding()
            {
                Source = param,
                Path = new PropertyPath("Text"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            // The text shown in the box comes from the parameter's Text property and only flows
            // from the view model to the control.
            BindingOperations.SetBinding(comboBoxEx, ComboBoxEx.DisplayTextValueProperty, displayTextBinding);
            return comboBoxEx;
        }

        /// <summary>
        /// 创建非线性滑动条编辑器
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private Grid CreateExpSlider(ExpParamVM param)
        {
            Grid sliderGrid = new Grid();
            // The star column gives the slider all spare width. The fixed 60-unit column holds the
            // value readout, so the slider length does not change as the number's width changes.
            ColumnDefinition columnDefinition0 = new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) };
            ColumnDefinition columnDefinition1 = new ColumnDefinition() { Width = new GridLength(60) };
            sliderGrid.ColumnDefinitions.AddRange(new[] { columnDefinition0, columnDefinition1 });

            // The slider moves InputParameter over the range 1 to Step, with whole steps. The
            // parameter's Value is not set by the slider directly; it is shown in the text block
            // beside it.
            Slider inputSlider = new Slider()
            {
                Minimum = 1,
                TickFrequency = 1, // 设置刻度间隔
                TickPlacement = TickPlacement.None,
                Style = FindResource("SliderStyle") as Style
            };

            // The slider writes InputParameter, not Value. The converter carries the float
            // property to and from the slider's double, and each move is pushed 300 ms after it
            // stops.
            CreateBinding(inputSlider, Slider.ValueProperty, param, "InputParameter", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, new FloatToDoubleConverter());
            // The slider's Maximum follows Step. For example, with Step = 8 the slider runs over
            // the positions 1 to 8. WPF's range coercion keeps Maximum at or above the Minimum of
            // 1.
            CreateBinding(inputSlider, Slider.MaximumProperty, param, "Step", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, new FloatToDoubleConverter());

            Grid.SetColumn(inputSlider, 0);
            sliderGrid.Children.Add(inputSlider);

            // The initial Text is a snapshot of Value. The OneWay binding that follows takes over
            // and refreshes the readout whenever the parameter reports a change to Value.
            TextBlock valueTextBlock = new TextBlock()
            {
                Margin = new Thickness(5, 0, 5, 0),
                Text = param.Value.ToString()
            };

            CreateBinding(valueTextBlock, TextBlock.TextProperty, param, "Value", BindingMode.OneWay, UpdateSourceTrigger.PropertyChanged);

            Grid.SetColumn(valueTextBlock, 1);
            // The readout goes in the fixed-width second column, beside the slider.
            sliderGrid.Children.Add(valueTextBlock);
            return sliderGrid;
        }

        /// <summary>
        /// 创建整数滑动条编辑器
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private Grid CreateSlider(IntParamVM param)
        {
            Grid sliderGrid = new Grid();
            ColumnDefinition columnDefinition0 = new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) };
            // An Auto second column sizes to the numeric box, and the slider takes whatever width
            // remains.
            ColumnDefinition columnDefinition1 = new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) };
            sliderGrid.ColumnDefinitions.AddRange(new[] { columnDefinition0, columnDefinition1 });


            Slider inputSlider = new Slider()
            {
                TickPlacement = TickPlacement.None,
                Margin = new Thickness(0, 0, 5, 0),
                Style = FindResource("SliderStyle") as Style
            };

            // Both the slider and the numeric box below bind TwoWay to the same Value. Moving one
            // updates the view model after 300 ms, and the other follows once the view model
            // reports the change. The converter turns the slider's double into the parameter's
            // int.
            CreateBinding(inputSlider, Slider.ValueProperty, param, "Value", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, new IntToDoubleConverter());
            CreateBinding(inputSlider, Slider.TickPlacementProperty, param, "TickFrequency", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, new IntToDoubleConverter());
            CreateBinding(inputSlider,Slider.MinimumProperty, param, "Minimum", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, new IntToDoubleConverter());
            // Minimum and Maximum come from the parameter. WPF coerces the slider's Value into
            // that range, so for example with Minimum 0 and Maximum 100 a stored 150 is displayed
            // at 100.
            CreateBinding(inputSlider,Slider.MaximumProperty, param, "Maximum", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, new IntToDoubleConverter());
            // The tooltip shows the parameter's Range text and is read-only.
            CreateBinding(inputSlider,Slider.ToolTipProperty, param, "Range",BindingMode.OneWay, UpdateSourceTrigger.PropertyChanged);

            Grid.SetColumn(inputSlider, 0);
            sliderGrid.Children.Add(inputSlider);

            // MinWidth lets the box grow for wide numbers while keeping at least 75 units.
            CustomNumericControl numericControl = new CustomNumericControl()
            {
                MinWidth = 75,
                Height = 22,
            };

            CreateBinding(numericControl, CustomNumericControl.MinValueProperty, param, "Minimum", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged);
            // The numeric box gets the same bounds as the slider, so both editors accept the same
            // range.
            CreateBinding(numericControl, CustomNumericControl.MaxValueProperty, param, "Maximum", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged);
            CreateBinding(numericControl, CustomNumericControl.EditValueProperty, param, "Value", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, new FloatToDoubleConverter());
            CreateBinding(numericControl,Slider.ToolTipProperty, param, "Range",BindingMode.OneWay, UpdateSourceTrigger.PropertyChanged);

            Grid.SetColumn(numericControl, 1);
            // The numeric box sits in the Auto column to the right of the slider.
            sliderGrid.Children.Add(numericControl);

            return sliderGrid;
        }

        /// <summary>
        /// 创建浮点数滑动条编辑器
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private Grid CreateSlider(FloatParamVM param)
        {
            Grid sliderGrid = new Grid();
            ColumnDefinition columnDefinition0 = new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) };
            ColumnDefinition columnDefinition1 = new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) };

            sliderGrid.ColumnDefinitions.AddRange(new[] { columnDefinition0, columnDefinition1 });


            Slider inputSlider = new Slider()
            {
                TickPlacement = TickPlacement.None,
                Margin = new Thickness(0, 0, 5, 0),
                Style = FindResource("SliderStyle") as Style
            };

            // The float slider is built like the int version, but every numeric binding converts
            // between the parameter's float and the slider's double.
            CreateBinding(inputSlider, Slider.ValueProperty, param, "Value", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, new FloatToDoubleConverter());
            CreateBinding(inputSlider, Slider.TickPlacementProperty, param, "TickFrequency", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, new FloatToDoubleConverter());
            CreateBinding(inputSlider, Slider.MinimumProperty, param, "Minimum", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, new FloatToDoubleConverter());
            CreateBinding(inputSlider, Slider.MaximumProperty, param, "Maximum", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, new FloatToDoubleConverter());
            CreateBinding(inputSlider,Slider.ToolTipProperty, param, "Range",BindingMode.OneWay, UpdateSourceTrigger.PropertyChanged);

            Grid.SetColumn(inputSlider, 0);
            sliderGrid.Children.Add(inputSlider);

            // Unlike the int version, this box has a fixed width of 50.
            CustomNumericControl numericControl = new CustomNumericControl()
            {
                Width = 50,
                Height = 22,
            };

            CreateBinding(numericControl, CustomNumericControl.MinValueProperty, param, "Minimum", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged);
            CreateBinding(numericControl, CustomNumericControl.MaxValueProperty, param, "Maximum", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged);
            CreateBinding(numericControl, CustomNumericControl.EditValueProperty, param, "Value", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, new FloatToDoubleConverter());
            CreateBinding(numericControl,Slider.ToolTipProperty, param, "Range",BindingMode.OneWay, UpdateSourceTrigger.PropertyChanged);

            Grid.SetColumn(numericControl, 2);
            sliderGrid.Children.Add(numericControl);

            return sliderGrid;
        }

        /// <summary>
        /// 创建 自定义编辑器(带掩码)
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private CustomTextEdit CreateTextEditorWithMask(IntParamVM param)
        {
            // 初始化编辑控件
            CustomTextEdit textEdit = new CustomTextEdit()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Mask = param.Mask,
                MaskType = param.MaskType == MaskEnum.Numeric ? MaskType.Numeric : MaskType.RegEx,
                IsReadOnly = param.IsReadonly,
                HorizontalContentAlignment = HorizontalAlignment.Left,
            };

            // 绑定样式
            var style = FindResource("TextEditCustomStyle") as Style;
            // FindResource throws if "TextEditCustomStyle" is missing. In the initializer above,
            // only MaskEnum.Numeric selects a numeric mask; every other MaskEnum value makes the
            // mask a regular expression.
            textEdit.Style = style;

            var multiBinding = new MultiBinding()
            {
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
            };

            multiBinding.Converter = new MinimumValueMultiConverter();
            // Binding to "." with a Source uses the Minimum value boxed at this moment. Later
            // changes to the parameter's Minimum or Maximum are not seen by this binding.
            multiBinding.Bindings.Add(new Binding(".")
            {
                Source = param.Minimum
            });
            multiBinding.Bindings.Add(new Binding(".")
            {
                Source = param.Maximum
            });

            // If you're validating the value of the source, then the source is also updated by this binding,
            // which means the source should be notified when it changes.
            multiBinding.NotifyOnSourceUpdated = true;

            textEdit.SetBinding(BaseEdit.EditValueProperty, multiBinding);
            textEdit.EditValue = param.Value;

            // Writes reach the view model only when the editor loses focus, plus the 300 ms delay,
            // so a partly typed number is not pushed on each keystroke.
            CreateBinding(textEdit, BaseEdit.EditValueProperty, param, "Value", BindingMode.TwoWay, UpdateSourceTrigger.LostFocus);

            return textEdit;
        }

        /// <summary>
        /// 创建 自定义编辑器(带掩码)
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private CustomTextEdit CreateTextEditorWithMask(FloatParamVM param)
        {
            // 初始化编辑控件
            CustomTextEdit textEdit = new CustomTextEdit()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Mask = param.Mask,
                MaskType = param.MaskType == MaskEnum.Numeric ? MaskType.Numeric : MaskType.RegEx,
                IsReadOnly = param.IsReadonly,
                HorizontalContentAlignment = HorizontalAlignment.Left,
            };

            // 绑定样式
            var style = FindResource("TextEditCustomStyle") as Style;
            // The float editor follows the same steps as the int version above; only the parameter
            // class differs.
            textEdit.Style = style;

            var multiBinding = new MultiBinding()
            {
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
            };

            multiBinding.Converter = new MinimumValueMultiConverter();
            multiBinding.Bindings.Add(new Binding(".")
            {
                Source = param.Minimum
            });
            multiBinding.Bindings.Add(new Binding(".")
            {
                Source = param.Maximum
            });

            // If you're validating the value of the source, then the source is also updated by this binding,
            // which means the source should be notified when it changes.
            multiBinding.NotifyOnSourceUpdated = true;

            textEdit.SetBinding(BaseEdit.EditValueProperty, multiBinding);
            textEdit.EditValue = param.Value;

            // As in the int version, this LostFocus binding is what sends the typed value back to
            // the float parameter.
            CreateBinding(textEdit, BaseEdit.EditValueProperty, param, "Value", BindingMode.TwoWay, UpdateSourceTrigger.LostFocus);
            return textEdit;
        }

        /// <summary>
        /// 创建 自定义编辑器
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private CustomTextEdit CreateTextEditor(UniParamVM param)
        {
            // This is a plain editor with no mask. It is used for parameters whose Type asks for
            // it, whatever class they are.
            CustomTextEdit textEdit = new CustomTextEdit()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                IsReadOnly = param.IsReadonly,
                HorizontalContentAlignment = HorizontalAlignment.Left,
            };

            var style = FindResource("TextEditCustomStyle") as Style;
            textEdit.Style = style;

            textEdit.EditValue = param.Value;
            // The binding pushes edits on focus loss and, being TwoWay, also shows later changes
            // the parameter reports for Value.
            CreateBinding(textEdit, BaseEdit.EditValueProperty, param, "Value",BindingMode.TwoWay, UpdateSourceTrigger.LostFocus);
            return textEdit;
        }
        /// <summary>
        /// 创建属性名称块
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private TextBlock CreateTextBlock(string text)
        {
            // The name label for each row; Update adds one to ListDisplayName for every editor it
            // adds to ListControl.
            return new TextBlock
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Text = text
            };//显示内容文字
        }
        private Vector3Int CreateVector3Control(Vector3ParamVM param)
        {
            Vector3Int control = new Vector3Int()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                BorderThickness = new Thickness(0),
                HorizontalContentAlignment = HorizontalAlignment.Center,
            };
            // The vector editor's EditValue is bound TwoWay to Value with no converter, so the
            // control and the parameter must use a compatible vector type. Changes are pushed 300
            // ms after editing stops.
            CreateBinding(control, Vector3Int.EditValueProperty, param, "Value", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged);


            return control;
        }
        private Vector2Int CreateVector2Control(Vector2ParamVM param)
        {
            Vector2Int control = new Vector2Int()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                BorderThickness = new Thickness(0),
                HorizontalContentAlignment = HorizontalAlignment.Center,

            };
            // Same wiring as the three-component editor, for the two-component Vector2 parameter.
            CreateBinding(control, Vector2Int.EditValueProperty, param, "Value", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged);


            return control;
        }

        /// <summary>
        /// 属性绑定
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="property"></param>
        /// <param name="param"></param>
        /// <param name="valuename"></param>
        /// <param name="mode"></param>
        /// <param name="trigger"></param>
        /// <param name="converter"></param>
        private void CreateBinding(DependencyObject obj, DependencyProperty property, object param, string valuename, BindingMode mode = BindingMode.TwoWay, UpdateSourceTrigger trigger = UpdateSourceTrigger.PropertyChanged, System.Windows.Data.IValueConverter converter = null)
        {
            // The path is looked up by name on the given source at runtime. A misspelled name
            // produces no exception, only a binding error in the debug trace and an empty editor.
            // The 300 ms Delay postpones control-to-parameter pushes until the target stops
            // changing for that long. For example, dragging a slider sends one update 300 ms after
            // the drag pauses, not one per pixel. A null converter passes values through
            // unchanged.
            Binding binding = new Binding()
            {
                Source = param,
                Path = new PropertyPath(valuename),
                Mode = mode,
                UpdateSourceTrigger = trigger,
                Converter = converter,
                Delay = 300
            };
            // Setting a binding replaces any binding already on that property of the control. The
            // most recent call for a property is the one in effect.
            BindingOperations.SetBinding(obj, property, binding);
        }
    }
}
