/*
 * Keeps two per-pixel color buffers for the lamps in the main 3D scene, plus a byte stream for
 * physical devices. UpdateIndexes rebuilds the lamp list and gives each lamp a contiguous slice of
 * the color buffers, starting at its ColorId and sized by its logical pixel count. It also sizes
 * the byte array from RegisteredMap, so it must run before colors are written. SetColors fills the
 * scene colors and the device bytes, and Refresh pushes both. Default colors come from each lamp's
 * color and brightness and reach the scene through LampColorsToDefault. Room-manager and scene
 * events switch highlighting, signal scaling and device output, and trigger reindexing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using AlbeDor.CommonEntities.Color;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Utils.CustomEventArgs;
using NLog;

namespace AlbeDor.Model.Tools;

public class ColorsMap : IColorsMap
{
    private readonly SceneManager _sceneManager;
    private readonly Dictionary<int, LampData> _lampDatas;
    private readonly IRoomManager _roomManager;
    /// <summary>
    /// Maps lamp ids to byte offsets in the device array; its setter reindexes so the byte array
    /// matches the new map.
    /// </summary>
    private LCAddressRegisteredMap _registeredMap;
    /// <summary>
    /// Set while the scene is placing a lamp, so that its end can be detected in
    /// OnAttachObjectChanged.
    /// </summary>
    private bool _isLampAdding;
    /// <summary>
    /// Multiplies every byte written for devices; it stays 0 when no room manager is given, so
    /// every byte becomes 0.
    /// </summary>
    private float _signalLevel;
    private List<LCLamp> _lamps;
    /// <summary>
    /// One entry per logical pixel, with each lamp occupying the indices ColorId to ColorId +
    /// PixelCount - 1.
    /// </summary>
    private Vector4[] _defaultColors;
    /// <summary>
    /// Same layout as _defaultColors, but holds the colors supplied through SetColors.
    /// </summary>
    protected Vector4[] _colors;
    private byte[] _colorsInBytes;
    private bool _sendCommandsToDevices = true;
    private bool _highlightLampFirstPixel;
    /// <summary>
    /// Opaque-ish red (alpha 0.49) that marks a lamp's pixel 0 when first-pixel highlighting is on.
    /// </summary>
    private readonly Vector4 _firstPixelColor;

    public event Action<byte[]> OnColorsInBytesChange;

    public ColorsMap(ILogicalTreeService logicalTreeService, IRoomManager roomManager)
    {
        if (logicalTreeService == null) { throw new ArgumentNullException(nameof(logicalTreeService)); }
        _sceneManager = logicalTreeService.GetLogicalTree(LogicalTreeType.Main3DViewSingleton);
        _roomManager = roomManager;
        _registeredMap = new LCAddressRegisteredMap();
        _lamps = [];
        _firstPixelColor = new Vector4(1, 0, 0, 0.49f);
        _lampDatas = new Dictionary<int, LampData>();
        _defaultColors = Array.Empty<Vector4>();
        _colors = Array.Empty<Vector4>();
        _colorsInBytes = Array.Empty<byte>();
        _sceneManager.ObjectsUpdated += OnUpdateObjectsEvent;
        _sceneManager.AttachObjectChanged += OnAttachObjectChanged;
        if (_roomManager is not null)
        {
            _signalLevel = roomManager.SignalLevel;
            _sendCommandsToDevices = _roomManager.SendCommandsToDevices;
            roomManager.RoomChanged += OnRoomChanged;
            roomManager.LightOnOffChanged += RoomManager_LightOnOffChanged;
            roomManager.SignalLevelChanged += RoomManager_SignalLevelChanged;
            roomManager.SendCommandsToDevicesChanged += RoomManager_SendCommandsToDevicesChanged;
            roomManager.HighlightLampFirstPixelChanged += RoomManager_SelectLampFirstPixelChanged;
        }
    }

    private void RoomManager_SelectLampFirstPixelChanged(bool highlight)
    {
        _highlightLampFirstPixel = highlight;
        UpdateDefaultLampColor([.. _lamps]);
    }
    /// <summary>
    /// Turning sending off zeroes the bytes and raises the event so devices go dark; turning it on
    /// sends nothing until the next SetColors or Refresh.
    /// </summary>
    private void RoomManager_SendCommandsToDevicesChanged()
    {
        _sendCommandsToDevices = _roomManager.SendCommandsToDevices;
        if (_colorsInBytes == null || _colorsInBytes.Length == 0) return;
        if (_sendCommandsToDevices == false)
        {
            SwitchOffAllLampsDevices();
        }
    }

    private void RoomManager_SignalLevelChanged(float signalLevel)
    {
        _signalLevel = signalLevel;
    }

    /// <summary>
    /// Only lamps flagged as lit are redrawn; a switch to off is not handled here.
    /// </summary>
    private void RoomManager_LightOnOffChanged()
    {
        if (_roomManager?.LightOnOff == Light.On)
        {
            SwitchOnLampsOnScene([.. _lamps.Where(x => x.IsLightOn)]);
        }
    }

    #region IColorsMap implementation

    public LCAddressRegisteredMap RegisteredMap
    {
        get => _registeredMap;
        set
        {
            _registeredMap = value;
            UpdateIndexes();
        }
    }

    public IEnumerable<int> GetLampIds() => _lampDatas.Keys;

    /// <summary>
    /// Brightness is stored on every lamp, but default colors are recalculated only for lit lamps;
    /// the whole default buffer is then pushed once.
    /// </summary>
    public void SetBrightnessToLamp(IReadOnlyDictionary<LCLamp, float> lampToBrightness)
    {
        foreach (var (lamp, brightness) in lampToBrightness)
        {
            lamp.Brightness = brightness;
            if (lamp.IsLightOn)
            {
                UpdateLampColorInDefaultMapByBrightness(lamp);
            }
        }
        LampColorsToDefault();
    }

    /// <summary>
    /// Keeps both lengths and pushes nothing; the zeros appear only after Refresh.
    /// </summary>
    public void Clear()
    {
        _colors = new Vector4[_colors.Length];
        _colorsInBytes = new byte[_colorsInBytes.Length];
    }

    public void LampColorsToDefault()
    {
        _sceneManager.SetLampColors(_defaultColors);
    }

    /// <summary>
    /// The scene receives a fresh zero array, and then UpdateIndexes rebuilds the buffers from the
    /// scene's current lamps.
    /// </summary>
    public void SwitchOffAllLampsOnScreen()
    {
        var defaultColors = new Vector4[_defaultColors.Length];
        _sceneManager.SetLampColors(defaultColors);
        UpdateIndexes();
        if (_sendCommandsToDevices && _registeredMap.ByteArraySize > 0)
        {
            _colorsInBytes = new byte[_colorsInBytes.Length];
            OnColorsInBytesChange?.Invoke(_colorsInBytes);
        }
    }

    /// <summary>
    /// The scene buffer is skipped while the room light is off, but the device bytes are still
    /// written; neither is pushed until Refresh is called.
    /// </summary>
    public void SetColors(IReadOnlyDictionary<int, CompositeColor[]> lampIdToColor
        , bool clear)
    {
        if (_roomManager.LightOnOff != Light.Off)
        {
            UpdateColors(lampIdToColor, clear);
        }
        if (_sendCommandsToDevices && _registeredMap.ByteArraySize > 0)
        {
            SetColorsToByteArray(lampIdToColor);
        }
    }

    /// <summary>
    /// No-op hook that derived classes can override to take colors as vectors.
    /// </summary>
    public virtual void SetColors(IReadOnlyDictionary<int, List<Vector4>> lampIdToColor, bool clear) { }

    public void Refresh()
    {
        if (_roomManager.LightOnOff != Light.Off)
        {
            _sceneManager.SetLampColors(_colors);
        }
        if (_sendCommandsToDevices && _registeredMap.ByteArraySize > 0)
        {
            OnColorsInBytesChange?.Invoke(_colorsInBytes);
        }
    }

    public void SwitchOnLampsOnScene(params LCLamp[] lamps)
    {
        foreach (var lamp in lamps)
        {
            UpdateLampColorInDefaultMapByBrightness(lamp);
        }
        LampColorsToDefault();
    }

    /// <summary>
    /// Lamps that were never indexed are skipped; the others get their whole slice zeroed in the
    /// default buffer.
    /// </summary>
    public void SwitchOffLampsOnScene(params LCLamp[] lamps)
    {
        foreach (var lamp in lamps)
        {
            if (_lampDatas.TryGetValue(lamp.Id, out var lampData))
            {
                SetLampColorToZero(lampData);
            }
        }
        LampColorsToDefault();
    }

    public void SwitchOffAllLampsDevices()
    {
        _colorsInBytes = new byte[_colorsInBytes.Length];
        OnColorsInBytesChange?.Invoke(_colorsInBytes);
    }

    public void UpdateDefaultLampColor(params LCLamp[] lamps)
    {
        foreach (var lamp in lamps)
        {
            UpdateLampColorInDefaultMapByColor(lamp);
        }
        LampColorsToDefault();
    }

    /// <summary>
    /// With clear set, every pixel is reset, so lamps missing from the dictionary go dark. For
    /// example, a lamp at ColorId 4 with 3 colors writes indices 4, 5 and 6. The break stops only
    /// the current lamp once it runs past the buffer.
    /// </summary>
    private void UpdateColors(IReadOnlyDictionary<int, CompositeColor[]> lampIdToColor, bool clear)
    {
        if (clear)
        {
            _colors = new Vector4[_colors.Length];
        }
        if (lampIdToColor == null) return;
        foreach (var (lampId, newColors) in lampIdToColor)
        {
            if (_lampDatas.TryGetValue(lampId, out var lampData))
            {
                for (int k = 0; k < newColors.Length; k++)
                {
                    Vector4 color;
                    // When highlighting, multi-pixel lamps ignore the supplied colors: pixel 0
                    // gets the marker and the rest get zero.
                    if (_highlightLampFirstPixel && newColors.Length > 1)
                    {
                        color = k == 0 ? _firstPixelColor : Vector4.Zero;
                    }
                    else
                    {
                        color = newColors[k].GetLampColor(lampData.LampColors).ToVector4();
                    }
                    var index = lampData.ColorId + k;
                    if (_colors.Length <= index) break;
                    _colors[index] = color;
                }
            }
        }
    }

    /// <summary>
    /// Example: lamps with 3 and 2 pixels get ColorId 0 and 3 and buffers of length 5. ColorId is
    /// assigned before LampData is built so the snapshot holds the new offset. Reallocating _colors
    /// discards earlier SetColors content.
    /// </summary>
    public void UpdateIndexes(IEnumerable<LCLamp> lamps = null)
    {
        _lamps = lamps is not null ? [.. lamps] : [.. _sceneManager.GetPrimitives<LCLamp>()];
        _lampDatas.Clear();
        int colorIndex = 0;
        int colorsCount = _lamps.Sum(a => a.LampDescriptor.AddressMapInfo.LogicalPixelsCount);
        _defaultColors = new Vector4[colorsCount];
        _colors = new Vector4[colorsCount];
        foreach (var lamp in _lamps)
        {
            lamp.ColorId = colorIndex;
            var lampData = new LampData(lamp);
            _lampDatas[lamp.Id] = lampData;
            for (var i = 0; i < lampData.PixelCount; i++)
            {
                // The highlight branch here marks pixel 0 of every lamp, whatever its pixel count.
                if (_highlightLampFirstPixel)
                {
                    _defaultColors[colorIndex] = i == 0 ? _firstPixelColor : Vector4.Zero;
                }
                else
                {
                    _defaultColors[colorIndex] = lamp.IsLightOn ? lampData.DefaultColor : Vector4.Zero;
                }
                colorIndex++;
            }
        }
        if (RegisteredMap != null)
        {
            _colorsInBytes = new byte[RegisteredMap.ByteArraySize];
        }
    }

    #endregion

    #region Handlers

    /// <summary>
    /// RemoveAll clears the lamp lists but leaves the buffers unchanged. Any lamp among the changed
    /// objects triggers a full reindex, pushes the offsets to the scene, and then rebuilds the
    /// default colors.
    /// </summary>
    private void OnUpdateObjectsEvent(object sender, UpdateObjectsEventArgs e)
    {
        if (e.Action == InformAction.RemoveAll)
        {
            _lamps.Clear();
            _lampDatas.Clear();
            return;
        }
        if (e.Objects.OfType<LCLamp>().Any())
        {
            UpdateIndexes();
            UpdateLampColorId();
            UpdateDefaultLampColor([.. _lamps]);
        }
    }

    private void OnRoomChanged(Room room)
    {
        if (room.Type == Rooms.Rooms.Scenario || room.Type == Rooms.Rooms.Player)
        {
            UpdateLampColorId();
        }
    }

    /// <summary>
    /// When the object being added becomes a lamp, the flag is set; once ObjectToAdd returns to
    /// null, the lamp offsets are pushed and the flag is cleared.
    /// </summary>
    private void OnAttachObjectChanged(object sender, EventArgs e)
    {
        if (_sceneManager.ObjectToAdd is LCLamp)
        {
            _isLampAdding = true;
        }
        else if (_sceneManager.ObjectToAdd == null && _isLampAdding)
        {
            UpdateLampColorId();
            _isLampAdding = false;
        }
    }

    #endregion

    /// <summary>
    /// Sends every lamp together with the default buffer, so the scene can match lamps to their
    /// slices; nothing is sent when there are no lamps.
    /// </summary>
    public void UpdateLampColorId()
    {
        if (_lamps.Count > 0)
        {
            _sceneManager.UpdateLampColorId(_lamps, _defaultColors);
        }
    }

    /// <summary>
    /// Resolves the lamp's LightColor against its own channel list before reapplying brightness;
    /// lit lamps get the result, unlit ones get zeros.
    /// </summary>
    private void UpdateLampColorInDefaultMapByColor(LCLamp lamp)
    {
        if (_lampDatas.TryGetValue(lamp.Id, out var lampData))
        {
            var lampColor = lamp.LightColor.GetLampColor(lampData.LampColors);
            lampData.RecalculateColor(lampColor.ToVector4(), lamp.Brightness);
            if (lamp.IsLightOn)
            {
                SetLampColorToDefault(lampData);
            }
            else
            {
                SetLampColorToZero(lampData);
            }
        }
    }

    /// <summary>
    /// Does not check IsLightOn, so callers decide which lamps reach this method.
    /// </summary>
    private void UpdateLampColorInDefaultMapByBrightness(LCLamp lamp)
    {
        if (_lampDatas.TryGetValue(lamp.Id, out var lampData))
        {
            lampData.RecalculateColor(lamp.Brightness);
            SetLampColorToDefault(lampData);
        }
    }

    private void SetLampColorToDefault(LampData lampData)
    {
        for (int i = lampData.ColorId; i < lampData.ColorId + lampData.PixelCount; i++)
        {
            // Single-pixel lamps keep their normal color even when highlighting is on.
            if (_highlightLampFirstPixel && lampData.PixelCount > 1)
            {
                _defaultColors[i] = i == lampData.ColorId ? _firstPixelColor : Vector4.Zero;
            }
            else
            {
                _defaultColors[i] = lampData.DefaultColor;
            }
        }
    }

    private void SetLampColorToZero(LampData lampData)
    {
        for (int i = lampData.ColorId; i < lampData.ColorId + lampData.PixelCount; i++)
        {
            _defaultColors[i] = Vector4.Zero;
        }
    }
    
    /// <summary>
    /// Lamps that are not indexed in _lampDatas are ignored.
    /// </summary>
    private void SetColorsToByteArray(IReadOnlyDictionary<int, CompositeColor[]> updatesColors)
    {
        if (RegisteredMap is null) return;
        foreach (var (lampId, newColors) in updatesColors)
        {
            if (_lampDatas.TryGetValue(lampId, out var lampData))
            {
                SetColorsToArray(lampData, newColors);
            }
        }
    }

    /// <summary>
    /// Writes one byte per channel, in lamp.LampColors order, for each of the first PixelCount
    /// colors, starting at the registered ArrayIndex. Example: 2 pixels, channels R,G,B and
    /// ArrayIndex 10 fill bytes 10 to 15; with IsReverse, colors[1] is written before colors[0].
    /// Only the start index is checked against the length.
    /// </summary>
    private void SetColorsToArray(LampData lamp, CompositeColor[] colors)
    {
        var pixelCount = lamp.PixelCount;
        if (!RegisteredMap.RegisteredLampsMap.TryGetValue(lamp.Id, out var registeredLamp))
            return;
        var colorIndex = registeredLamp.ArrayIndex;
        if (_colorsInBytes.Length <= colorIndex)
        {
            LogManager.GetCurrentClassLogger().Error("_colorsInBytes.Length <= colorIndex ");
            return;
        }
        for (int i = 0; i < pixelCount; i++)
        {
            var color = registeredLamp.IsReverse ? colors[pixelCount - i - 1] : colors[i];
            foreach (var lampColor in lamp.LampColors)
            {
                // Any channel code other than Blue, Red, Green or Amber takes the White component.
                var value = lampColor.ColorCode switch
                {
                    ColorCodes.Blue => color.Blue,
                    ColorCodes.Red => color.Red,
                    ColorCodes.Green => color.Green,
                    ColorCodes.Amber => color.Amber,
                    _ => color.White,
                };
                // The cast truncates the scaled value toward zero.
                _colorsInBytes[colorIndex++] = (byte)(value * _signalLevel);
            }
        }
    }

    /// <summary>
    /// Snapshot of a lamp's offset, pixel count, channels and base color, taken at reindex time; it
    /// holds its own base color for default-color computation.
    /// </summary>
    private class LampData
    {
        private const float Range = 100;

        /// <summary>
        /// Evaluates to 100 raised to 1/100, about 1.0471.
        /// </summary>
        private static readonly double Multiplier
            = Math.Pow(
                Range
                , 1f / 100);
        private Vector4 _lampColor;

        public LampData(LCLamp lamp)
        {
            ColorId = lamp.ColorId;
            Id = lamp.Id;
            PixelCount = lamp.LampDescriptor.AddressMapInfo.LogicalPixelsCount;
            LampColors = lamp.LampDescriptor.Colors;
            var lampColor = lamp.LightColor.GetLampColor(LampColors);
            _lampColor = lampColor.ToVector4();
            RecalculateColor(lamp.Brightness);
        }

        public int Id { get; }

        public int ColorId { get; }
        public int PixelCount { get; }
        public List<LampColor> LampColors { get; }

        public Vector4 DefaultColor { get; private set; }

        /// <summary>
        /// Brightness below 0.01 counts as off. Otherwise every component, alpha included, is
        /// scaled: (1, 0.5, 0, 1) at 0.5 gives (0.5, 0.25, 0, 0.5).
        /// </summary>
        public void RecalculateColor(float brightness)
        {
            if (brightness < 0.01f)
            {
                DefaultColor = Vector4.Zero;
            }
            else
            {
                DefaultColor = _lampColor * brightness;
            }
        }

        /// <summary>
        /// Replaces the stored base color first, so later brightness-only recalculations use the
        /// new color.
        /// </summary>
        public void RecalculateColor(Vector4 newColor, float brightness)
        {
            _lampColor = newColor;
            RecalculateColor(brightness);
        }
    }
}
