/*
 * Shows an editable strip of colored bands on a template canvas, where each band holds a color and
 * a threshold value, with two draggable thumbs marking a left and a right anchor band. Moving a
 * thumb or typing into its box changes an anchor value; the values of the other bands are then
 * refilled geometrically between the first band, the anchors and the last band. Each change takes
 * the same path: rebuild the canvas, push a packed Vector4 array and the unit name to Scm.Engine,
 * and write the state as JSON to the project's resource folder. The state is read from that JSON
 * file when it exists and from the built-in default lists otherwise, and it is reloaded when the
 * project manager reports a project change. UpdateEngine and the save path read _items directly,
 * so the list must be filled before they run.
 */
using DevExpress.Xpf.Core;
using AlbeDor.Model;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.DialogWindows;
using AlbeDor.ViewModel.Services;
using Microsoft.Win32;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using netDxf.Tables;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls.FakeColorControl
{
    using Control = System.Windows.Controls.Control;
    [TemplatePart(Name = "PART_Map", Type = typeof(Canvas))]
    public class FakeColorControl : Control, INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the bands at ZIndex 0 and the two thumbs at ZIndex 2; that ZIndex is the only way
        /// later code tells them apart.
        /// </summary>
        private Canvas _canvasMap;
        private Button _menuButton;

        #region Private fields
        /// <summary>
        /// Anchor bands marked by the min and max thumbs; their LeftVal values drive
        /// UpdateItemsValues, and their positions in _items are saved to JSON.
        /// </summary>
        private FakeColorItem? _curLeftItem;
        private FakeColorItem? _curRightItem;
        /// <summary>
        /// Bands in display order; MakeCanvas and OnColorChanged assume each item's Index equals
        /// its position in this list.
        /// </summary>
        private ObservableCollection<FakeColorItem>? _items;
        /// <summary>
        /// Source lists for MakeItems only; _values[i] and _colors[i] build band i, so _colors
        /// needs at least as many entries as _values.
        /// </summary>
        private List<float> _values;
        private List<Color> _colors;
        /// <summary>
        /// Width of one band in canvas units, computed as the canvas width divided by
        /// _colors.Count; it stays 50 until the template is applied.
        /// </summary>
        private double _borderWidth = 50;

        private const double borderHeight = 25;
        /// <summary>
        /// Thumb pointer geometry: a shape 10 units wide with its point at the top.
        /// </summary>
        private const string thumbPath = "m0,18 h10 v-8 l-5,-7 l-5,7z";
        /// <summary>
        /// File name kept in the project's resource folder; see GetFakeColorFilename.
        /// </summary>
        private const string fakeColorsFilename = "FakeColors.json";
        /// <summary>
        /// Set as Tag on the thumb Border and on its TextBox, so the event handlers can tell the
        /// min thumb from the max thumb.
        /// </summary>
        private const string tagMinValue = "MinValue";
        private const string tagMaxValue = "MaxValue";
        private const string filterFakeColorFiles = "Json files (*.json)|*.json|Text files (*.txt)|*.txt";

        /// <summary>
        /// 27 default thresholds, paired one to one with the 27 entries of DefaultColors; MakeItems
        /// turns them into 27 bands.
        /// </summary>
        private static readonly List<float> DefaultValues = new()
        {
            0.1f, 0.2f, 0.3f, 0.5f, 0.75f, 1f, 2f, 3f, 5f, 7.5f, 10f,
            20f, 30f, 50f, 75f, 100f, 200f, 300f, 500f, 750f, 1000f, 2000f, 3000f, 5000f, 7500f, 10000f, 15000f
        };

        private static readonly List<Color> DefaultColors = new()
        {
            (Color)ColorConverter.ConvertFromString("#000000"),
            (Color)ColorConverter.ConvertFromString("#1C0026"),
            (Color)ColorConverter.ConvertFromString("#00003D"),
            (Color)ColorConverter.ConvertFromString("#3D003F"),
            (Color)ColorConverter.ConvertFromString("#67003A"),
            (Color)ColorConverter.ConvertFromString("#7D0085"),
            (Color)ColorConverter.ConvertFromString("#873DFE"),
            (Color)ColorConverter.ConvertFromString("#992E9E"),
            (Color)ColorConverter.ConvertFromString("#6F60FE"),
            (Color)ColorConverter.ConvertFromString("#0042FE"),
            (Color)ColorConverter.ConvertFromString("#348FFE"),
            (Color)ColorConverter.ConvertFromString("#72A9FE"),
            (Color)ColorConverter.ConvertFromString("#00FEFE"),
            (Color)ColorConverter.ConvertFromString("#07FE96"),
            (Color)ColorConverter.ConvertFromString("#22F7A8"),
            (Color)ColorConverter.ConvertFromString("#1DEB1D"),
            (Color)ColorConverter.ConvertFromString("#6ABF0D"),
            (Color)ColorConverter.ConvertFromString("#44B661"),
            (Color)ColorConverter.ConvertFromString("#B9D349"),
            (Color)ColorConverter.ConvertFromString("#DADA05"),
            (Color)ColorConverter.ConvertFromString("#D68159"),
            (Color)ColorConverter.ConvertFromString("#DCA026"),
            (Color)ColorConverter.ConvertFromString("#D78320"),
            (Color)ColorConverter.ConvertFromString("#DA3131"),
            (Color)ColorConverter.ConvertFromString("#C76E65"),
            (Color)ColorConverter.ConvertFromString("#DFA0A3"),
            (Color)ColorConverter.ConvertFromString("#F7EBEB")
        };
        #endregion

        /// <summary>
        /// These dependency properties have null defaults and no change callbacks, so assigning
        /// them later does not rerun the loading done in Loaded or OnApplyTemplate.
        /// </summary>
        public static readonly DependencyProperty SceneManagerProperty =
            DependencyProperty.Register("Scm", typeof(SceneManager), typeof(FakeColorControl),
            new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Loaded skips initialization while this is null; UpdateEngine sends the band data to its
        /// Engine.
        /// </summary>
        public SceneManager Scm
        {
            get { return (SceneManager)GetValue(SceneManagerProperty); }
            set { SetValue(SceneManagerProperty, value); }
        }

        public static readonly DependencyProperty InteractionServiceProperty =
            DependencyProperty.Register("InterServ", typeof(IInteractionService), typeof(FakeColorControl),
            new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Used for the reset confirmation, the color picker dialog and the import dialog.
        /// </summary>
        public IInteractionService InterServ
        {
            get { return (IInteractionService)GetValue(InteractionServiceProperty); }
            set { SetValue(InteractionServiceProperty, value); }
        }

        public static readonly DependencyProperty ProjectManagerProperty =
            DependencyProperty.Register("ProjMan", typeof(IProjectManager), typeof(FakeColorControl),
            new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Supplies the current project path for the JSON file and raises the change and save
        /// events hooked in OnApplyTemplate.
        /// </summary>
        public IProjectManager ProjMan
        {
            get { return (IProjectManager)GetValue(ProjectManagerProperty); }
            set { SetValue(ProjectManagerProperty, value); }
        }

        #region Commands&Properties
        private RelayCommand _unitsChanged;
        private RelayCommand _smoothChanged;
        private RelayCommand _resetToDefaults;
        private Units _units;
        private bool _isSmooth;

        /// <summary>
        /// Created once and cached; a parameter that is not a Units value is ignored. The
        /// SelectedUnit setter raises PropertyChanged, which saves when the OnApplyTemplate handler
        /// is attached, and UpdateEngine then sends the new unit flag.
        /// </summary>
        public RelayCommand UnitsChanged => _unitsChanged ?? (_unitsChanged = new(o =>
        {
            if (o is Units units)
            {
                SelectedUnit = units;
                UpdateEngine();
            }
        }));

        /// <summary>
        /// The flag goes to the items first because MakeItemBorder reads each item's IsSmooth, not
        /// the control's. The IsSmooth setter then pushes to the engine and saves, and MakeCanvas
        /// repaints the bands as gradients or solids.
        /// </summary>
        public RelayCommand SmoothChanged => _smoothChanged ?? (_smoothChanged = new(smooth =>
        {
            if (smooth is bool isSmooth)
            {
                AlbeDor.Global.Helper.ForEach(_items, item => item.IsSmooth = isSmooth);
                IsSmooth = isSmooth;
                MakeCanvas();
            }
        }));

        public event PropertyChangedEventHandler? PropertyChanged;
        protected void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        /// <summary>
        /// Goes through ResetDefault, so the reset runs only after the user confirms.
        /// </summary>
        public RelayCommand ResetToDefaults => _resetToDefaults ?? (_resetToDefaults = new(_ =>
        {
            ResetDefault();
       }));

        public Units SelectedUnit
        {
            get { return _units; }
            set
            {
                // Raises only on a real change, so assigning the same unit again does not trigger
                // a save.
                if (_units != value)
                {
                    _units = value;
                    RaisePropertyChanged(nameof(SelectedUnit));
                }
            }
        }

        public bool IsSmooth
        {
            get { return _isSmooth; }
            set
            {
                // Unlike SelectedUnit, this setter raises and pushes to the engine even when the
                // value is unchanged; _items must be non-null by then, because UpdateEngine reads
                // it.
                _isSmooth = value;
                RaisePropertyChanged(nameof(IsSmooth));
                UpdateEngine();
            }
        }

        #endregion

        /// <summary>
        /// Points the default style lookup at this type, so the theme's template for it is applied.
        /// </summary>
        static FakeColorControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FakeColorControl),
                new FrameworkPropertyMetadata(typeof(FakeColorControl)));
        }
        public FakeColorControl()
        {
            this.Loaded += FakeColorControl_Loaded;
            this.Unloaded += FakeColorControl_Unloaded;
            // New lists are built from the defaults, so MakeItems and ResetCore never touch the
            // static lists.
            _values = new List<float>(DefaultValues);
            _colors = new List<Color>(DefaultColors);
        }

        /// <summary>
        /// Starts from an empty list, lets LoadFromFile replace it from JSON or from the defaults,
        /// then draws the bands and pushes them to the engine.
        /// </summary>
        private void InitControl()
        {
            _items = new ObservableCollection<FakeColorItem>();
            LoadFromFile();
            MakeCanvas();
            UpdateEngine();
        }

        private void FakeColorControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void FakeColorControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Without a scene manager nothing is initialized here, though OnApplyTemplate may
            // already have loaded from file.
            if(Scm == null)
            {
                return;
            }

            InitControl();
        }

        #region  ***Control***

        #region ***UI control***

        /// <summary>
        /// Element 0 is a header: band count, 1 when smooth, 1 when the unit is Candel, and 0. One
        /// vector per band follows, holding its color channels as 0–255 floats and its LeftVal in
        /// W. Example: 27 bands, not smooth, in Candel give 28 vectors with header (27, 0, 1, 0).
        /// </summary>
        private void UpdateEngine()
        {
            Vector4[]? newColors = new Vector4[_items.Count + 1];
            newColors[0] =  new Vector4(_items.Count, IsSmooth ? 1.0f : 0.0f, SelectedUnit == Units.Candel ? 1.0f : 0.0f, 0.0f);
            int indx = 1;
            foreach (var item in _items)
            {
                newColors[indx] = new Vector4(item.BackgroundColor.R, item.BackgroundColor.G, item.BackgroundColor.B, (float)item.LeftVal);
                indx++;
            }
            Scm?.Engine.SetFakeColors(newColors, AlbeDor.Global.Helper.GetEnumFriendlyName(SelectedUnit));
        }


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Looked up by the name FakeColorCanvas, so the template must give the canvas that
            // name; the SizeChanged handler keeps the band width in step with the laid-out width.
            _canvasMap = GetTemplateChild("FakeColorCanvas") as Canvas;
            _canvasMap.SizeChanged += (o, e) => canvasSizeChanged(e);
            // Uses the canvas's Width property rather than its laid-out size; canvasSizeChanged
            // replaces this value once layout reports a width.
            _borderWidth = _canvasMap.Width / _colors.Count;

            try
            {
                // The menu is bound through ItemsSource to FakeColorMenuItem objects; the entry
                // named Separator carries no command.
                _menuButton = GetTemplateChild("menuButton") as Button;
                (_menuButton.ContextMenu.ItemsSource) = new List<FakeColorMenuItem>()
                {
                    new FakeColorMenuItem(Strings.Resources.Import, new AlbeDor.ViewModel.Base.Command(() => ImportFromFile())),
                    new FakeColorMenuItem(Strings.Resources.Export, new AlbeDor.ViewModel.Base.Command(() => ExportCurrentConfiguration())),
                    new FakeColorMenuItem("Separator", null),
                    new FakeColorMenuItem(Strings.Resources.FakeColors_ResetToDefault, new AlbeDor.ViewModel.Base.Command(() => ResetDefault())),
                };

                // A left click opens the button's context menu directly.
                _menuButton.Click += _menuButton_Click;
            }
            catch (Exception)                       //exception can be a reason of unchecked event in designer
            {

            }

            // Project events are hooked only when a project manager is bound when the template is
            // applied. On ProjectChanged with a non-null sender, the control is reinitialized
            // through the UI dispatcher.
            if (ProjMan != null)
            {
                LoadFromFile();
                ProjMan.ProjectChanged += (o, e) =>
                {
                    if (o != null)
                    {
                        base.Dispatcher.Invoke(() =>
                        {
                            InitControl();
                        });
                    }
                };

                ProjMan.ProjectSaved += SaveCurrent;
                // Any property change on this control, such as SelectedUnit or IsSmooth, writes
                // the project's JSON file.
                PropertyChanged += (o, e) => SaveCurrent(o, e);
            }
        }

        private void _menuButton_Click(object sender, RoutedEventArgs e)
        {
            Button? btn = sender as Button;
            if (btn?.ContextMenu != null)
            {
                btn.ContextMenu.IsOpen = true;
                // StaysOpen keeps the menu from closing when the user clicks outside it.
                btn.ContextMenu.StaysOpen = true;
            }
        }

        /// <summary>
        /// Writes the current state to a file the user picks; the project's own file is left as it
        /// is.
        /// </summary>
        private void ExportCurrentConfiguration()
        {
            var saveFileDialog = new SaveFileDialog
            {
                Filter = filterFakeColorFiles,
                RestoreDirectory = false,
                Title = Strings.Resources.SaveAs
            };

            if (saveFileDialog.ShowDialog() == true)
            {
                SaveFakeColorsCore(saveFileDialog.FileName);
            }
        }

        /// <summary>
        /// Has the event-handler shape so it can hook ProjectSaved and PropertyChanged; internal
        /// callers pass nulls. Nothing is written when there is no project path.
        /// </summary>
        private void SaveCurrent(object sender, EventArgs e)
        {
            SaveFakeColorsCore(GetFakeColorFilename());
        }

        /// <summary>
        /// Serializes the items, the anchor positions, the smooth flag and the unit. IndexOf
        /// returns -1 for an anchor that is not in the list. The StreamWriter creates the file or
        /// overwrites it.
        /// </summary>
        private void SaveFakeColorsCore(string? saveFilename)
        {
            if (string.IsNullOrEmpty(saveFilename))
            {
                return;
            }

            string str = JsonConvert.SerializeObject(new FakeColorSaveLoad(_items, _items.IndexOf(_curLeftItem), _items.IndexOf(_curRightItem), IsSmooth, SelectedUnit));
            using (StreamWriter outputFile = new StreamWriter(saveFilename))
            {
                outputFile.Write(str);
            }
        }

        /// <summary>
        /// Falls back to ResetCore when there is no project path or no file yet; that also writes
        /// the defaults to the project file whenever a path exists.
        /// </summary>
        private void LoadFromFile()
        {
            var path = GetFakeColorFilename();

            if (string.IsNullOrEmpty(path) || !System.IO.File.Exists(path))
            {
                ResetCore();
                return;
            }
            LoadFakeColorsCore(path);
        }

        /// <summary>
        /// The imported file becomes the project's file: after loading, the canvas is redrawn and
        /// SaveCurrent writes the data into the resource folder. The engine update comes from the
        /// IsSmooth setter inside LoadFakeColorsCore.
        /// </summary>
        private void ImportFromFile()
        {
            var loadFilename = InterServ.ShowNewOpenFileDialog(filterFakeColorFiles, GetFakeColorFilename());
            if(System.IO.File.Exists(loadFilename))
            {
                LoadFakeColorsCore(loadFilename);
                MakeCanvas(); // Обновляем визуализацию
                SaveCurrent(null, null); // Сохраняем изменения
            }
        }

        /// <summary>
        /// _items is assigned before IsSmooth because that setter calls UpdateEngine, which reads
        /// _items. The saved indices are used as they are to pick the anchors, so they must lie
        /// within the loaded list.
        /// </summary>
        private void LoadFakeColorsCore(string loadFilename)
        {
            var fakeData = JsonConvert.DeserializeObject<FakeColorSaveLoad>(System.IO.File.ReadAllText(loadFilename));

            _items = fakeData.Items;
            _curLeftItem = _items[fakeData.CurrentLeftIndex];
            _curRightItem = _items[fakeData.CurrentRightIndex];
            IsSmooth = fakeData.IsSmooth;
            SelectedUnit = fakeData.Units;
        }

        /// <summary>
        /// Only width affects the layout. The band width is the canvas width split evenly over
        /// _colors.Count bands; for example, 540 wide with 27 colors gives 20 per band. Exceptions
        /// during the rebuild are swallowed.
        /// </summary>
        private void canvasSizeChanged(SizeChangedEventArgs sizeChanged)
        {
            if (!sizeChanged.WidthChanged)
            {
                return;
            }

            try
            {
                _borderWidth = sizeChanged.NewSize.Width / _colors.Count;
                MakeCanvas();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Rebuilds the bands from fresh copies of the default lists and saves them; used when no
        /// file exists and after a confirmed reset.
        /// </summary>
        private void ResetCore()
        {
            _values = new List<float>(DefaultValues);
            _colors = new List<Color>(DefaultColors);
            MakeItems();
            MakeCanvas();
            SaveCurrent(null, null);
        }

        /// <summary>
        /// Asks for confirmation through InterServ; when no interaction service is bound, nothing
        /// is reset.
        /// </summary>
        private void ResetDefault()
        {
            if(InterServ != null && InterServ.ShowMessageBox(Strings.Resources.ConfirmResetToDefault, Strings.Resources.Confirmation, MessageWindowButtons.YesNo, MessageWindowIcons.Question) == MessageWindowResult.Yes)
            {
                ResetCore();
            }
        }

        /// <summary>
        /// Band i runs from _values[i] to _values[i+1] and takes _colors[i]; a zero start becomes
        /// 0.1, so the geometric fills in UpdateItemsValues never divide by zero. The last band
        /// uses its own value for both ends. With the defaults the anchors start at index 2 (0.3)
        /// and index 22 (3000); [^5] needs at least five values.
        /// </summary>
        private void MakeItems()
        {
            _items = new ObservableCollection<FakeColorItem>();
            int lastIndex = _values.Count - 1;
            for (int i = 0; i < lastIndex; i++)
            {
                int j = i + 1;
                double v1 = _values[i];
                if (v1 == 0)
                    v1 += 0.1;
                var item = new FakeColorItem(i, v1, _values[j], _colors[i], IsSmooth);
                _items.Add(item);
            }

            // Add last element
            _items.Add(new FakeColorItem(lastIndex, _values[lastIndex], _values[lastIndex], _colors[lastIndex], IsSmooth));


            _curLeftItem = _items[2];
            _curRightItem = _items[^5];
            UpdateEngine();
        }

        /// <summary>
        /// Builds one band: a fixed-height Border one unit wider than _borderWidth, so neighbors
        /// overlap, filled solid or with a horizontal gradient into the next band's color. Its
        /// label shows LeftVal in a contrasting color. The item is kept in Tag for clicks and hit
        /// tests, and the Border keeps ZIndex 0, which GetItemsBorder relies on.
        /// </summary>
        private Border MakeItemBorder(
            FakeColorItem item, 
            FakeColorItem nextItem)
        {
            var rect = new Border
            {
                BorderBrush = new SolidColorBrush(Colors.Black),
                BorderThickness = new Thickness(0),
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Bottom,
                Width = _borderWidth+1,
                Height = borderHeight,
                Background = !item.IsSmooth 
                        ? new SolidColorBrush(item.BackgroundColor)
                        : new LinearGradientBrush(item.BackgroundColor, nextItem.BackgroundColor, 0.0),
            };

            var textBlock = new TextBlock
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Text = GetStringValue(item.LeftVal),
                FontSize = 14,
                FontWeight = FontWeights.Regular,
                Foreground = new SolidColorBrush { Color = GetReadableForeColor(item.BackgroundColor) },
                Margin = new Thickness(0, 0, 0, 2)
            };

            rect.Child = textBlock;
            rect.Tag = item;

            SubscribeFakeColorItemEvent(rect);

            return rect;
        }

        /// <summary>
        /// Refills LeftVal of the non-anchor bands as geometric sequences over three spans: first
        /// band to left anchor, left anchor to right anchor, and right anchor to last band. Each
        /// span uses the ratio (end/start)^(1/steps). With the defaults, 0.3 at 2 and 3000 at 22
        /// give a ratio of about 1.585, so band 3 becomes about 0.475.
        /// </summary>
        private void UpdateItemsValues()
        {
            int iLeft = _items.IndexOf(_curLeftItem);
            int iRight = _items.IndexOf(_curRightItem);

            // Stops when an anchor is missing from the list or the anchors are crossed.
            if (iLeft < 0 || iRight < 0 || iLeft > iRight)
            {
                return;
            }

            // When both anchors are the same band, di is 0, but the loop below then runs no
            // iterations, so the infinite exponent is never used.
            int di = iRight - iLeft;

            double v = Math.Pow(_curRightItem.LeftVal / _curLeftItem.LeftVal, 1.0 / di);
            double v1 = _items[iLeft].LeftVal;

            for (int i = iLeft + 1; i < iRight; i++)
            {
                var item = _items[i];
                item.LeftVal = v1 * v;
                v1 = item.LeftVal;
            }

            di = iLeft;

            // With the left anchor at index 0 this exponent is 1/0, but the loop below then runs
            // no iterations; the first band's value stays fixed.
            v = Math.Pow(_curLeftItem.LeftVal / _items[0].LeftVal, 1.0 / di);
            v1 = _items[0].LeftVal;

            for (int i = 1; i < iLeft; i++)
            {
                var item = _items[i];
                item.LeftVal = v1 * v;
                v1 = item.LeftVal;
            }

            // Steps from the right anchor to the last band, which the loop excludes so its value
            // stays fixed. Example: 3000 at 22 to 15000 at 26 gives a ratio of about 1.495 and
            // bands 23–25 of about 4486, 6708 and 10031.
            di = _items.Count - iRight - 1;

            v = Math.Pow(_items[^1].LeftVal / _curRightItem.LeftVal, 1.0 / di);
            v1 = _items[iRight].LeftVal;

            for (int i = iRight + 1; i < _items.Count - 1; i++)
            {
                var item = _items[i];
                item.LeftVal = v1 * v;
                v1 = item.LeftVal;
            }

            // Redraws so the labels and thumb boxes show the new values, then pushes them to the
            // engine, then saves.
            MakeCanvas();

            UpdateEngine();

            SaveCurrent(null, null);
        }

        /// <summary>
        /// Rebuilds every child instead of updating in place; handlers are detached first, so the
        /// discarded borders and text boxes no longer call back into the control.
        /// </summary>
        private void MakeCanvas()
        {
            // Returns quietly until both the template and the item list exist.
            if (_canvasMap == null || _items == null)
                return;

            if (_canvasMap.Children.Count > 0)
            {
                // Thumbs are the borders with ZIndex above 1 and bands are those at 0, so each
                // kind gets its own handlers removed.
                foreach (var w in _canvasMap.Children.OfType<Border>().Where(w => Panel.GetZIndex(w) > 1))
                {
                    UnSubscribeItemEvents(w);
                }
                foreach (var w in GetItemsBorder())
                {
                    UnSubscribeFakeColorItemEvent(w);
                }

                _canvasMap.Children.Clear();
            }
            for (int i = 0; i < _items.Count; i++)
            {
                var item = _items[i];
                var nextItem = i != _items.Count - 1 ? _items[i + 1] : item;
                Border itemBorder = MakeItemBorder(item, nextItem);
                _canvasMap.Children.Add(itemBorder);

                // Placement uses item.Index rather than the loop position, so Index must match the
                // position for the strip to be contiguous.
                Canvas.SetLeft(itemBorder, item.Index * _borderWidth);
                Canvas.SetTop(itemBorder, 0);
            }

            // value label for begin
            // create item
            var btnMin = GetThumbGrid(tagMinValue, GetStringValue(_curLeftItem.LeftVal));
            // Each thumb sits a quarter band to the right of its anchor band's left edge, at
            // ZIndex 2 above the bands; dragging uses the same offset.
            SubscribeItemEvents(btnMin);

            _canvasMap.Children.Add(btnMin);
            Canvas.SetLeft(btnMin, _curLeftItem.Index * _borderWidth + _borderWidth / 4);
            Canvas.SetTop(btnMin, 0);
            Panel.SetZIndex(btnMin, 2);

            // value label for end
            // create item
            var btnMax = GetThumbGrid(tagMaxValue, GetStringValue(_curRightItem.LeftVal));
            SubscribeItemEvents(btnMax);

            _canvasMap.Children.Add(btnMax);
            Canvas.SetLeft(btnMax, _curRightItem.Index * _borderWidth + _borderWidth / 4);
            Canvas.SetTop(btnMax, 0);
            Panel.SetZIndex(btnMax, 2);
        }

        /// <summary>
        /// Builds a thumb: a transparent 40×50 Border, so its whole area takes mouse input, holding
        /// a Grid with the pointer Path and a TextBox that shows the anchor value. The TextBox must
        /// stay the Grid's second child, because UnSubscribeItemEvents finds it by that index.
        /// </summary>
        private Border GetThumbGrid(string tag, string value)
        {
            var retBorder = new Border()
            {
                Width = 40,
                Height = 50,
                Background = Brushes.Transparent,
                BorderBrush = new SolidColorBrush(Colors.Red),
                BorderThickness = new Thickness(0),
                Margin = new Thickness(0),
                Tag = tag
            };
            var tb1 = new TextBox()
            {
                Tag = tag,
                Text = value,
                TextAlignment = TextAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Top,
                FontSize = 11,
                Width = 40,
                Height = 12,
                Margin = new Thickness(-20, 16, -20, 0),
                Padding = new Thickness(0, -3, 0, 0)
            };
            // Pressing Enter in the box commits a typed value for this thumb's anchor.
            tb1.KeyDown += DraggerValuesTb_KeyDown;
            tb1.SetZIndex(2);

            var vPath = new System.Windows.Shapes.Path()
            {
                Fill = Brushes.LightSteelBlue,
                Stroke = Brushes.DimGray
            };
            vPath.Data = Geometry.Parse(thumbPath);
            var vGrid = new Grid()
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(0, 12, 0, 0)
            };
            vGrid.Children.Add(vPath);
            vGrid.Children.Add(tb1);

            retBorder.Child = vGrid;

            retBorder.SnapsToDevicePixels = true;
            return retBorder;
        }

        /// <summary>
        /// Builds the path inside Dispatcher.Invoke, which runs on the UI thread and returns only
        /// when done, so callers on other threads get the result too. It returns null when there is
        /// no current project or the project's path is empty; otherwise it is the resource folder
        /// combined with FakeColors.json.
        /// </summary>
        private string GetFakeColorFilename()
        {
            string filename = null;

            base.Dispatcher.Invoke(() =>
            {
                if (ProjMan?.CurrentProject != null && !string.IsNullOrEmpty(ProjMan.CurrentProject.Path))
                {
                    string? resourceFolder = AlbeDor.Global.LCFileManager.GetResourceFolderPath(ProjMan.CurrentProject.Path);
                    filename = System.IO.Path.Combine(resourceFolder, fakeColorsFilename);
                }
            });
            return filename;
        }

        /// <summary>
        /// Shows fewer decimals as values grow: whole numbers from 100 up, one decimal from 10 up,
        /// otherwise up to two, with trailing zeros dropped. Examples: 3000.4 gives 3000, 47.56
        /// gives 47.6 and 0.4755 gives 0.48. Math.Round rounds halves to even, so 12.25 gives 12.2.
        /// </summary>
        private static string GetStringValue(double value)
        {
            var txt = value switch
            {
                >= 100 => $"{Math.Round(value):0.##}",
                >= 10 => $"{Math.Round(value, 1):0.##}",
                _ => $"{value:0.##}",
            };

            return txt;
        }
        #endregion

        #region ***Utility control***
        /// <summary>
        /// Computes relative luminance with Rec. 709 weights on the linear scRGB channels; above
        /// 0.3 the label is black, otherwise light gray. Example: #00FEFE scores about 0.78 and
        /// gets black, while #0042FE scores about 0.11 and gets gray.
        /// </summary>
        private static Color GetReadableForeColor(Color c)
        {
            if (0.2126 * c.ScR + 0.7152 * c.ScG + 0.0722 * c.ScB > 0.3)
                return Colors.Black;
            else
                return Color.FromArgb(255, 200, 200, 200);
        }
        #endregion

        #region ***Events***
        /// <summary>
        /// Bands are the canvas Borders left at the default ZIndex 0; thumbs are set to 2.
        /// </summary>
        private IEnumerable<Border> GetItemsBorder()
        {
            return _canvasMap.Children.OfType<Border>().Where(w => Panel.GetZIndex(w) == 0);
        }

        private void SubscribeFakeColorItemEvent(IInputElement control)
        {
            control.MouseLeftButtonDown += OnMouseLeftButtonDown;
        }

        private void UnSubscribeFakeColorItemEvent(IInputElement control)
        {
            control.MouseLeftButtonDown -= OnMouseLeftButtonDown;
        }

        private void SubscribeItemEvents(IInputElement control)
        {
            control.MouseLeftButtonDown += Rectangle_MouseLeftButtonDown;
            control.MouseLeftButtonUp += Rectangle_MouseLeftButtonUp;
            control.MouseMove += Rectangle_MouseMove;
        }

        /// <summary>
        /// Also removes the Enter handler from the thumb's TextBox, found as the second child of
        /// its Grid.
        /// </summary>
        private void UnSubscribeItemEvents(IInputElement control)
        {
            control.MouseLeftButtonDown -= Rectangle_MouseLeftButtonDown;
            control.MouseLeftButtonUp -= Rectangle_MouseLeftButtonUp;
            control.MouseMove -= Rectangle_MouseMove;

            if (control is Border b)
            {
                if (b.Child is Grid g && g.Children.Count>1 && g.Children[1] is TextBox tb)
                {
                    tb.KeyDown -= DraggerValuesTb_KeyDown;
                }
            }
        }

        /// <summary>
        /// A double click on a band opens the color picker for that band's item; the callback
        /// receives the chosen color and the item's Index.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            if (e.ClickCount == 2)
            {
                if (sender is Border clickedBorder)
                {
                    object tag = clickedBorder.Tag;
                    if (tag is FakeColorItem clickedItem)
                    {
                            var vm = new FakeColorCtrlColorPickerWndVM(clickedItem);
                            InterServ.ShowDialog(vm, () => OnColorChanged(vm.SelectedColor, clickedItem.Index));
                    }
                }
            }
        }

        /// <summary>
        /// Index is used as the list position; the new color is then redrawn, pushed to the engine
        /// and saved.
        /// </summary>
        private void OnColorChanged(Color newColor, int index)
        {
            _items[index].BackgroundColor = newColor;
            MakeCanvas();
            UpdateEngine();
            SaveCurrent(null, null);
        }

        /// <summary>
        /// Enter parses the text with the current culture, and unparsable text is ignored. A box
        /// tagged MinValue sets the left anchor and any other tag sets the right one; the other
        /// values are then recomputed.
        /// </summary>
        private void DraggerValuesTb_KeyDown(object sender, KeyEventArgs e)
        {
            if (sender is TextBox tb && e.Key == Key.Enter)
            {
                if (!double.TryParse(tb.Text, out double v))
                {
                    return;
                }
                if ((string)tb.Tag == tagMinValue)
                {
                    _curLeftItem.LeftVal = v;
                }
                else
                {
                    _curRightItem.LeftVal = v;
                }
                UpdateItemsValues();
            }
        }

        /// <summary>
        /// This is only a drag preview: while the button is down, the thumb snaps to the band under
        /// the cursor's x at that band's quarter offset. The anchor itself changes on button up, in
        /// SetCurrentItem.
        /// </summary>
        private void Rectangle_MouseMove(object sender, MouseEventArgs e)
        {
            if (sender is not Border rectangle)
            {
                return;
            }

            if (e.LeftButton == MouseButtonState.Pressed && Equals(Mouse.DirectlyOver, rectangle))
            {
                double x_mouse = e.GetPosition(_canvasMap).X;

                var clickItem = GetItemsBorder().FirstOrDefault(t => t.GetBounds().Left < x_mouse && t.GetBounds().Right > x_mouse)
                    ?.Tag as FakeColorItem;

                if (clickItem != null)
                {
                    // These limits keep the thumbs from crossing. The min thumb moves only while x
                    // is below maxX, just past the middle of the band before the right anchor; the
                    // max thumb moves only while x is above minX. Example: width 20 with the right
                    // anchor at 22 gives maxX = 21·20 + 10 + 10 = 440.
                    double maxX = (_curRightItem.Index - 1) * _borderWidth + _borderWidth / 2 + 10;
                    double minX = (_curLeftItem.Index + 1) * _borderWidth + _borderWidth / 2 + 10;
                    string? itemTag = rectangle.Tag as string;
                    double elementWidth = clickItem.Index * _borderWidth + _borderWidth / 4;
                    if (itemTag == tagMinValue && x_mouse < maxX)
                    {
                        Canvas.SetLeft(rectangle, elementWidth);
                    }
                    if (itemTag == tagMaxValue && x_mouse > minX)
                    {
                        Canvas.SetLeft(rectangle, elementWidth);
                    }
                }
            }
        }

        private void Rectangle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is not Border rectangle)
            {
                return;
            }

            // Capturing the mouse keeps moves and the release reaching this thumb after the cursor
            // leaves it; marking the event handled stops the press here.
            rectangle.CaptureMouse();
            e.Handled = true;
        }

        /// <summary>
        /// Turns the thumb's drop position into an anchor: the first band in canvas order whose
        /// bounds intersect the thumb becomes the anchor and takes the old anchor's value. Example:
        /// dropping the min thumb on band 5 sets it to 0.3, then bands 1–4 are refilled from 0.1 to
        /// 0.3 and bands 6–21 from 0.3 to 3000.
        /// </summary>
        private void SetCurrentItem(FrameworkElement rectangle)
        {
            var rect = rectangle.GetBounds();
            var itemTag = rectangle.Tag as string;

            var intersectingItem = GetItemsBorder().FirstOrDefault(x => rect.IntersectsWith(x.GetBounds()))?.Tag as FakeColorItem;
            if (intersectingItem != null)
            {
                switch (itemTag)
                {
                    case tagMinValue:
                        if (_curLeftItem != intersectingItem)
                        {
                            if (_curLeftItem != null)
                                intersectingItem.LeftVal = _curLeftItem.LeftVal;
                        }
                        _curLeftItem = intersectingItem;

                        break;
                    case tagMaxValue:
                        if (_curRightItem != intersectingItem)
                        {
                            if (_curRightItem != null)
                                intersectingItem.LeftVal = _curRightItem.LeftVal;
                        }
                        _curRightItem = intersectingItem;
                        break;
                    default: break;
                }
                // Runs even when the anchor is unchanged, which redraws the canvas and snaps the
                // thumb back onto its band.
                UpdateItemsValues();
            }
        }

        private void Rectangle_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is not Border rectangle)
            {
                return;
            }
            // Commits the drop position, then releases the capture taken on button down.
            SetCurrentItem(rectangle);
            rectangle.ReleaseMouseCapture();
            e.Handled = true;
        }
        #endregion
        #endregion
    }
}
