/*
 * Backs a color picker: it keeps an editable working color next to the original and lets the user
 * change it through RGB, HSB, hex, amber and white percentages or CCT. HSB lives in its own
 * fields, so edits run both ways: the RGB-side setters rebuild the color and call RecalculateHSB,
 * and the HSB setters call OnHSBChange to derive RGB. Both paths end in CalculateResultColor,
 * which refreshes ResultColor and checks the color against the lamps. Twelve saved slots are
 * loaded from project settings and written back when they are filled or cleared, and six shared
 * predefined items load their color when asked. Unsubscribe must be called when the picker is
 * done, so the item handlers are detached.
 */
using DevExpress.Mvvm.Native;
using AlbeDor.CommonEntities.Color;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Mathematics;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Settings;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Services;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace AlbeDor.ViewModel.Controls
{
    public class ColorPickerControlViewModel : Notifier
    {
        public event Action OkClicked;

        public event Action CancelClicked;

        public event Action<bool> StartStopClicked;

        /// <summary>
        /// Number of saved-color slots; InitSavedColorsList creates this many items and reads at
        /// most this many persisted strings.
        /// </summary>
        private const int SavedColorsCount = 12;
        private readonly ISettingsService _settingsService;

        /// <summary>
        /// Color given to the constructor; edits only replace _workingColor, so this one keeps the
        /// starting value shown by OriginalColorVm.
        /// </summary>
        private readonly CompositeColor _originalColor;
        /// <summary>
        /// Color being edited and returned by SelectedColor; each setter builds a new
        /// CompositeColor and assigns it here instead of changing single parts.
        /// </summary>
        private CompositeColor _workingColor;

        /// <summary>
        /// Lamps the color is checked against; may be null, in which case every color counts as
        /// supported.
        /// </summary>
        private readonly List<LCLamp> _lamps;

        private bool _colorSupport;

        private readonly IInteractionService _interactionService;

        /// <summary>
        /// Order matters: OriginalColorVm and the saved and predefined items are created first,
        /// then RecalculateHSB fills the HSB fields, ResultColor and IsColorSupport from the
        /// incoming color. The white and amber controls show only when requested, and the result
        /// preview shows when either of them does.
        /// </summary>
        public ColorPickerControlViewModel(CompositeColor compositeColor,
                                           List<LCLamp> lamps,
                                           bool displayWhiteComponent,
                                           bool displayAmberComponent,
                                           ISettingsService settingsService,
                                           IInteractionService interactionService)
        {
            _lamps = lamps;
            _settingsService = settingsService;
            _interactionService = interactionService;
            _originalColor = compositeColor;
            _workingColor = compositeColor;
            OriginalColorVm = new CompositeColorItemVm { Color = _originalColor };
            OriginalColorVm.SetColor += Item_SetColor;

            InitSavedColorsList();
            AddPredefinedColors();
            ClearSavedColors = new Command(OnClearSavedColors);
            RecalculateHSB();
            WhiteColorVisibility = displayWhiteComponent ? Visibility.Visible : Visibility.Collapsed;
            AmberColorVisibility = displayAmberComponent ? Visibility.Visible : Visibility.Collapsed;
            ResultColorVisibility = displayWhiteComponent || displayAmberComponent ? Visibility.Visible : Visibility.Collapsed;
            OkCommand = new Command(() => OkClicked?.Invoke());
            CancelCommand = new Command(() => CancelClicked?.Invoke());
            // The command parameter is unboxed to bool and forwarded, so it must arrive as a boxed
            // bool.
            StartStopCommand = new RelayCommand((o) => StartStopClicked?.Invoke((bool)o));
            IsStartStopChecked = false;

        }

        /// <summary>
        /// Detaches this instance from every saved, predefined and original item. The predefined
        /// items are static and shared by all pickers, so without this they keep calling, and keep
        /// reachable, every picker built so far. Saved slots may be null when project settings were
        /// unavailable, hence the null check.
        /// </summary>
        public void Unsubscribe()
        {
            foreach (var c in SavedColors)
            {
                if (c != null)
                {
                    c.AddColor -= Item_AddColor;
                    c.SetColor -= Item_SetColor;
                }
            }

            foreach (var c in PredefinedColors)
            {
                c.SetColor -= Item_SetColor;
            }

            if (OriginalColorVm != null)
                OriginalColorVm.SetColor -= Item_SetColor;
        }

        public bool IsStartStopChecked { get; set; }

        public Command OkCommand { get; }
        public Command CancelCommand { get; }

        public RelayCommand StartStopCommand { get; }

        public Command ClearSavedColors { get; }

        #region Public Properties

        public CompositeColorItemVm[] SavedColors { get; } = new CompositeColorItemVm[SavedColorsCount];

        /// <summary>
        /// Filled by AddPredefinedColors with the six static items.
        /// </summary>
        public CompositeColorItemVm[] PredefinedColors { get; } = new CompositeColorItemVm[6];

        public CompositeColor SelectedColor => _workingColor;

        public CompositeColorItemVm OriginalColorVm { get; }

        public Visibility WhiteColorVisibility { get; }

        public Visibility AmberColorVisibility { get; }

        public Visibility ResultColorVisibility { get; }

        public bool IsColorSupport
        {
            get => _colorSupport;
            set
            {
                _colorSupport = value;
                NotifyPropertyChanged(nameof(IsColorSupport));
            }
        }

        /// <summary>
        /// Shared by every picker instance; their SetColor events gather one handler per picker
        /// until that picker calls Unsubscribe.
        /// </summary>
        private static CompositeColorItemVm _redCompositeColor = new CompositeColorItemVm { Color = CompositeColor.RedColor };

        private static CompositeColorItemVm _greenCompositeColor = new CompositeColorItemVm { Color = CompositeColor.GreenColor };

        private static CompositeColorItemVm _blueCompositeColor = new CompositeColorItemVm { Color = CompositeColor.BlueColor };

        private static CompositeColorItemVm _whiteCompositeColor = new CompositeColorItemVm { Color = CompositeColor.MagentaColor };

        private static CompositeColorItemVm _blackCompositeColor = new CompositeColorItemVm { Color = CompositeColor.CyanColor };

        private static CompositeColorItemVm _yellowCompositeColor = new CompositeColorItemVm { Color = CompositeColor.AmberColor };

        #region RGB

        private int _hue;
        /// <summary>
        /// Setting Hue, Saturation or Brightness stores the field first and then calls OnHSBChange,
        /// which reads all three properties to rebuild the color as pure RGB, so amber, white and
        /// CCT go back to 0.
        /// </summary>
        public int Hue
        {
            get => _hue;
            set
            {
                if (_hue != value)
                {
                    if (_workingColor.CCT != 0)
                        NotifyPropertyChanged(nameof(CCT));

                    _hue = value;
                    NotifyPropertyChanged(nameof(Hue));
                    OnHSBChange();
                }
            }
        }

        private byte _saturation;
        public byte Saturation
        {
            get => _saturation;
            set
            {
                if (_saturation != value)
                {
                    if (_workingColor.CCT != 0)
                        NotifyPropertyChanged(nameof(CCT));
                    _saturation = value;
                    NotifyPropertyChanged(nameof(Saturation));
                    OnHSBChange();
                }
            }
        }

        private byte _brightness;
        public byte Brightness
        {
            get => _brightness;
            set
            {
                if (_brightness != value)
                {
                    if (_workingColor.CCT != 0)
                        NotifyPropertyChanged(nameof(CCT));
                    _brightness = value;
                    NotifyPropertiesChanged(nameof(Brightness), nameof(CCT));
                    OnHSBChange();
                }
            }
        }

        /// <summary>
        /// Red, Green and Blue each replace one channel and keep amber, CCT and white as they are.
        /// </summary>
        public byte Red
        {
            get => _workingColor.Red;
            set
            {
                if (_workingColor.Red != value)
                {
                    if (_workingColor.CCT != 0)
                        NotifyPropertyChanged(nameof(CCT));
                    _workingColor = new CompositeColor(value, _workingColor.Green, _workingColor.Blue, _workingColor.Amber, _workingColor.CCT, _workingColor.White);
                    NotifyPropertyChanged(nameof(Red));
                    RecalculateHSB();
                }
            }
        }

        public byte Green
        {
            get => _workingColor.Green;
            set
            {
                if (_workingColor.Green != value)
                {
                    if (_workingColor.CCT != 0)
                        NotifyPropertyChanged(nameof(CCT));
                    _workingColor = new CompositeColor(_workingColor.Red, value, _workingColor.Blue, _workingColor.Amber, _workingColor.CCT, _workingColor.White);
                    NotifyPropertyChanged(nameof(Green));
                    RecalculateHSB();
                }
            }
        }

        public byte Blue
        {
            get => _workingColor.Blue;
            set
            {
                if (_workingColor.Blue != value)
                {
                    if (_workingColor.CCT != 0)
                        NotifyPropertyChanged(nameof(CCT));
                    _workingColor = new CompositeColor(_workingColor.Red, _workingColor.Green, value, _workingColor.Amber, _workingColor.CCT, _workingColor.White);
                    NotifyPropertyChanged(nameof(Blue));
                    RecalculateHSB();
                }
            }
        }

        /// <summary>
        /// Reads as six uppercase hex digits in red, green, blue order; red 255, green 128, blue 0
        /// gives FF8000.
        /// </summary>
        public string Hex
        {
            get => _workingColor.Red.ToString("X2") + _workingColor.Green.ToString("X2") + _workingColor.Blue.ToString("X2");
            set
            {
                // The text gets a leading # and is parsed by WPF's ColorConverter; each channel
                // then goes through its own setter, so HSB may be recomputed up to three times.
                // Text that fails to parse is printed to the console and leaves the color
                // unchanged.
                try
                {
                    var color = (System.Windows.Media.Color)ColorConverter.ConvertFromString("#" + value);
                    Red = color.R;
                    Green = color.G;
                    Blue = color.B;
                }
                catch (Exception ex) { Console.WriteLine(ex); }
                // Raised even after a failed parse so bindings re-read the current value.
                NotifyPropertyChanged(nameof(Hex));
            }
        }

        #endregion

        #region RGBA

        /// <summary>
        /// Shows the amber byte as a percentage: 128 reads as 128 / 255 * 100, about 50.2. Input is
        /// expected in the range 0 to 100.
        /// </summary>
        public decimal Amber
        {
            get => (decimal)_workingColor.Amber / 255 * 100;
            set
            {
                // The byte cast truncates: 50 gives 127.5 and stores 127, which reads back as
                // about 49.8.
                var c = (byte)(value / 100 * 255);
                if (_workingColor.Amber != c)
                {
                    _workingColor = new CompositeColor(_workingColor.Red, _workingColor.Green, _workingColor.Blue, c, _workingColor.CCT, _workingColor.White);
                    CalculateResultColor();
                }
                NotifyPropertiesChanged(nameof(Amber), nameof(Rgb));
            }
        }

        /// <summary>
        /// Same percentage mapping as Amber, applied to the white byte.
        /// </summary>
        public decimal White
        {
            get => (decimal)_workingColor.White / 255 * 100;
            set
            {
                var c = (byte)(value / 100 * 255);
                if (_workingColor.White != c)
                {
                    _workingColor = new CompositeColor(_workingColor.Red, _workingColor.Green, _workingColor.Blue, _workingColor.Amber, _workingColor.CCT, c);
                    CalculateResultColor();
                }
                NotifyPropertiesChanged(nameof(White), nameof(Rgb));
            }
        }

        #endregion

        #region CCT

        /// <summary>
        /// A CCT change keeps RGB, amber and white and only refreshes the result color; HSB is not
        /// recomputed.
        /// </summary>
        public int CCT
        {
            get => _workingColor.CCT;
            set
            {
                if (_workingColor.CCT != value)
                {
                    _workingColor = new CompositeColor(_workingColor.Red, _workingColor.Green, _workingColor.Blue, _workingColor.Amber, (byte)value, _workingColor.White);
                    CalculateResultColor();
                }
                NotifyPropertyChanged(nameof(CCT));
            }
        }

        public float MinCCT => 1000f;

        public float MaxCCT => 15000f;

        /// <summary>
        /// Rendered color from CompositeColor.CalculateResultColor, refreshed on every call to
        /// CalculateResultColor.
        /// </summary>
        public RGB ResultColor { get; private set; }

        /// <summary>
        /// Sets all three channels at once and notifies only the ones that changed. Any change
        /// rebuilds the color with amber, CCT and white at 0, unlike the single-channel setters;
        /// when no channel differs, the color is left alone.
        /// </summary>
        public RGB Rgb
        {
            get => new RGB(Red, Green, Blue);
            set
            {
                if (_workingColor.CCT != 0)
                    NotifyPropertyChanged(nameof(CCT));
                var redChange = false;
                var blueChange = false;
                var greenChange = false;
                byte red = _workingColor.Red;
                byte green = _workingColor.Green;
                byte blue = _workingColor.Blue;
                if (_workingColor.Red != value.R)
                {
                    red = value.R;
                    redChange = true;
                }
                if (_workingColor.Green != value.G)
                {
                    green = value.G;
                    greenChange = true;
                }
                if (_workingColor.Blue != value.B)
                {
                    blue = value.B;
                    blueChange = true;
                }

                if (redChange || blueChange || greenChange)
                {
                    _workingColor = new CompositeColor(red, green, blue, 0, 0, 0);
                    if (redChange)
                        NotifyPropertyChanged(nameof(Red));
                    if (blueChange)
                        NotifyPropertyChanged(nameof(Blue));
                    if (greenChange)
                        NotifyPropertyChanged(nameof(Green));
                    RecalculateHSB();
                    NotifyPropertyChanged(nameof(Hex));
                }
            }
        }

        #endregion

        #endregion

        #region Private Methods

        /// <summary>
        /// Converts the current Hue, Saturation and Brightness to RGB with CompositeColor.HsvToRgb;
        /// the float results are truncated to bytes and amber, CCT and white are dropped.
        /// </summary>
        private void OnHSBChange()
        {
            CompositeColor.HsvToRgb(out float r, out float g, out float b, Hue, Saturation, Brightness);
            _workingColor = new CompositeColor((byte)r, (byte)g, (byte)b, 0, 0, 0);
            CalculateResultColor();
            NotifyPropertiesChanged(nameof(Red), nameof(Green), nameof(Blue), nameof(Rgb), nameof(Hex));
        }

        /// <summary>
        /// Writes HSB by ref straight into the backing fields, so the HSB setters and OnHSBChange
        /// do not run; going through them would turn the color back into pure RGB and set amber,
        /// CCT and white to 0.
        /// </summary>
        private void RecalculateHSB()
        {
            _workingColor.GetHSB(ref _hue, ref _saturation, ref _brightness);
            CalculateResultColor();
            NotifyPropertiesChanged(nameof(Hue), nameof(Brightness), nameof(Saturation), nameof(Rgb), nameof(Hex));
        }

        /// <summary>
        /// Runs after each change to the working color and also re-evaluates IsColorSupport, whose
        /// setter raises its own notification.
        /// </summary>
        private void CalculateResultColor()
        {
            ResultColor = _workingColor.CalculateResultColor();
            NotifyPropertyChanged(nameof(ResultColor));
            IsColorSupport = IsAllLampsSupportColor();
        }

        /// <summary>
        /// Builds all twelve slot items from the project settings' saved strings, matched by index.
        /// Slots past the end of the stored array, or holding an empty string, stay without a
        /// color. When the settings are not ProjectSettings, the method returns before creating any
        /// item and every slot stays null.
        /// </summary>
        private void InitSavedColorsList()
        {
            var settings = _settingsService.GetSettings(SettingsType.Project) as ProjectSettings;
            if (settings == null) return;
            var list = settings.SavedColors;
            for (int i = 0; i < SavedColorsCount; i++)
            {
                var itemVm = new CompositeColorItemVm();
                if (list.Value.Length > i)
                {
                    var colorString = list.Value[i];
                    if (!string.IsNullOrEmpty(colorString))
                    {
                        var color = CompositeColor.FromString(colorString);
                        itemVm.Color = color;
                    }
                }

                itemVm.AddColor += Item_AddColor;
                itemVm.SetColor += Item_SetColor;
                SavedColors[i] = itemVm;
            }
        }

        /// <summary>
        /// Slots 0 to 5 reuse the static items, so each new picker adds another handler to the same
        /// objects.
        /// </summary>
        private void AddPredefinedColors()
        {
            PredefinedColors[0] = _redCompositeColor;
            PredefinedColors[1] = _greenCompositeColor;
            PredefinedColors[2] = _blueCompositeColor;
            PredefinedColors[3] = _whiteCompositeColor;
            PredefinedColors[4] = _blackCompositeColor;
            PredefinedColors[5] = _yellowCompositeColor;
            foreach (var c in PredefinedColors)
                c.SetColor += Item_SetColor;
        }

        /// <summary>
        /// Loads a slot's whole color, including amber, white and CCT, into the picker; a slot
        /// without a color is ignored. Every editable property is announced because any of them may
        /// have changed at once.
        /// </summary>
        private void Item_SetColor(CompositeColorItemVm rgbaItemVm)
        {
            if (!rgbaItemVm.Color.HasValue) return;
            _workingColor = rgbaItemVm.Color.Value;
            RecalculateHSB();
            NotifyPropertiesChanged(nameof(Red), nameof(Green), nameof(Blue), nameof(Rgb), nameof(Hue), nameof(Saturation), nameof(Brightness), nameof(Hex), nameof(Amber), nameof(White), nameof(CCT));
        }

        /// <summary>
        /// True when no lamp list was given or the list is empty; otherwise false at the first lamp
        /// whose descriptor colors the working color does not Contain.
        /// </summary>
        private bool IsAllLampsSupportColor()
        {
            if (_lamps == null) return true;
            foreach (var lamp in _lamps)
            {
                if (!_workingColor.Contains(lamp.LampDescriptor.Colors))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Approximates the RGB of a color temperature with a piecewise curve on temperature / 100,
        /// split at 66. For 6600 the value is 66: red is 255, green is 99.47 × ln 66 − 161.12,
        /// about 255.6 before clamping, and blue uses 66 − 10 = 56, giving 138.52 × ln 56 − 305.04,
        /// about 252.5, stored as 252. A null input returns the result color of black.
        /// </summary>
        private static RGB CctToRgba(int? cct)
        {
            if (!cct.HasValue) return CompositeColor.BlackColor.CalculateResultColor();
            var correctedTemp = cct.Value / 100f;
            float r, g, b = 0f;

            if (correctedTemp <= 66)
            {
                r = 255f;
                g = correctedTemp;
                g = (float)(99.4708025861 * Math.Log(g) - 161.1195681661);

                // When temperature / 100 is 19 or less, blue keeps its starting value of 0.
                if (correctedTemp > 19)
                {
                    b = correctedTemp - 10;
                    b = (float)(138.5177312231 * Math.Log(b) - 305.0447927307);
                }
            }
            else
            {
                r = correctedTemp - 60;
                r = (float)(329.698727446 * Math.Pow(r, -0.1332047592));

                g = correctedTemp - 60;
                g = (float)(288.1221695283 * Math.Pow(g, -0.0755148492));

                b = 255f;
            }

            // Each channel passes through LCMath.Clamped with bounds 0 and 255 before the byte
            // cast.
            return new RGB((byte)LCMath.Clamped(r, 0, 255), (byte)LCMath.Clamped(g, 0, 255), (byte)LCMath.Clamped(b, 0, 255));
        }
        #endregion

        #region Saved Colors

        /// <summary>
        /// Fills the clicked slot with the working color, then stores its string form at the slot's
        /// own index in the saved list; the index is found by reference, because each slot is a
        /// separate object. Without project settings the slot changes only in memory.
        /// </summary>
        private void Item_AddColor(CompositeColorItemVm rgbaItemVm)
        {
            rgbaItemVm.Color = _workingColor;
            if (!(_settingsService.GetSettings(SettingsType.Project) is ProjectSettings settings)) return;
            settings.SavedColors.Value[Array.FindIndex(SavedColors, x => x == rgbaItemVm)] = rgbaItemVm.Color.ToString();
        }

        /// <summary>
        /// Asks for confirmation first. On Yes, every persisted entry becomes an empty string,
        /// which InitSavedColorsList reads as an empty slot, and each item's color is cleared.
        /// </summary>
        private void OnClearSavedColors()
        {
            if (!(_settingsService.GetSettings(SettingsType.Project) is ProjectSettings settings)) return;
            if (_interactionService.ShowMessageBox(Resources.ClearAll, Resources.ApplicationName, MessageWindowButtons.YesNo, MessageWindowIcons.Question) == MessageWindowResult.Yes)
            {
                var list = settings.SavedColors;
                foreach (var c in SavedColors)
                {
                    list.Value[Array.FindIndex(SavedColors, x => x == c)] = string.Empty;
                    c.Color = null;
                }

                NotifyPropertyChanged(nameof(SavedColors));
            }
        }

        #endregion
    }
}
