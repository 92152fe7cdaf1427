using System.Numerics;
using AlbeDor.CommonEntities.Color;
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Tools;

namespace AlbeDor.Tests.Model;

/// <summary>
/// A colours map that records what the players and the addressing manager hand it, in order. (The
/// real ColorsMap takes the scene manager, whose engine needs a Direct3D 11 device.)
/// </summary>
internal sealed class RecordingColorsMap : IColorsMap
{
    /// <summary>
    /// Every call that changes the lamps: "SetColors", "Refresh" or "SwitchOff", with the colours
    /// per lamp id for SetColors.
    /// </summary>
    public List<(string Call, Dictionary<int, CompositeColor[]> Colors)> Calls { get; } = [];

    public event Action<byte[]> OnColorsInBytesChange;
    public LCAddressRegisteredMap RegisteredMap { get; set; }

    private void Record(string call, IReadOnlyDictionary<int, CompositeColor[]> colors = null)
    {
        lock (Calls)
        {
            Calls.Add((call, colors?.ToDictionary(x => x.Key, x => x.Value.ToArray())));
        }
    }

    public bool Has(string call)
    {
        lock (Calls)
        {
            return Calls.Any(x => x.Call == call);
        }
    }

    public List<(string Call, Dictionary<int, CompositeColor[]> Colors)> TakeCalls()
    {
        lock (Calls)
        {
            var calls = Calls.ToList();
            Calls.Clear();
            return calls;
        }
    }

    public void SetBrightnessToLamp(IReadOnlyDictionary<LCLamp, float> lampToBrightness) { }
    public void SetColors(IReadOnlyDictionary<int, CompositeColor[]> lampIdToColor, bool clear) => Record("SetColors", lampIdToColor);
    public void SetColors(IReadOnlyDictionary<int, List<Vector4>> lampIdToColor, bool clear) { }
    public void Refresh()
    {
        Record("Refresh");
        OnColorsInBytesChange?.Invoke([]);
    }
    public void Clear() { }
    public void LampColorsToDefault() { }
    public void SwitchOnLampsOnScene(params LCLamp[] lamps) { }
    public void SwitchOffLampsOnScene(params LCLamp[] lamps) { }
    public void SwitchOffAllLampsDevices() { }
    public void UpdateDefaultLampColor(params LCLamp[] lamps) { }
    public void SwitchOffAllLampsOnScreen() => Record("SwitchOff");
    public void UpdateIndexes(IEnumerable<LCLamp> lamps = null) { }
    public void UpdateLampColorId() { }
}
