using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.Entities.Drawable;
using System.Numerics;
using AlbeDor.CommonEntities.Color;

namespace AlbeDor.Model.Tools;

/// <summary>
/// SetColors has two overloads, taking colours per lamp id either as CompositeColor arrays or as
/// Vector4 lists.
/// </summary>
public interface IColorsMap 
{
    /// <summary>
    /// Subscribers receive the colour data as a raw byte array.
    /// </summary>
    event Action<byte[]> OnColorsInBytesChange;

    /// <summary>
    /// Реестр адресов.
    /// </summary>
    LCAddressRegisteredMap RegisteredMap { get; set; }
    
    /// <summary>
    /// Устанавливает яркость светильникам.
    /// </summary>
    /// <param name="lampToBrightness"></param>
    void SetBrightnessToLamp(IReadOnlyDictionary<LCLamp, float> lampToBrightness);

    /// <summary>
    /// Устанавливает передаваемые цвета светильникам.
    /// </summary>
    /// <param name="lampIdToColor"> Словарь Id и светильников и присваиваемых им цветов. </param>
    /// <param name="clear"> Сбрасывать ли цвета на темные. </param>
    void SetColors(IReadOnlyDictionary<int, CompositeColor[]> lampIdToColor, bool clear);

    /// <summary>
    /// Устанавливает передаваемые цвета светильникам.
    /// </summary>
    /// <param name="lampIdToColor"> Словарь Id и светильников и присваиваемых им цветов. </param>
    /// <param name="clear"> Сбрасывать ли цвета на темные. </param>
    void SetColors(IReadOnlyDictionary<int, List<Vector4>> lampIdToColor, bool clear);

    void Refresh();

    void Clear();

    /// <summary>
    /// Устанавливает светильникам цвета по умолчанию.
    /// </summary>
    void LampColorsToDefault();

    /// <summary>
    /// Включает переданные светильники на сцене.
    /// </summary>
    /// <param name="lamps">Включаемые светильники.</param>
    void SwitchOnLampsOnScene(params LCLamp[] lamps);

    /// <summary>
    /// Выключает переданные светильники на сцене.
    /// </summary>
    /// <param name="lamps">Переключаемые светильники.</param>
    void SwitchOffLampsOnScene(params LCLamp[] lamps);

    /// <summary>
    /// Выключает светильники всех устройств.
    /// </summary>
    void SwitchOffAllLampsDevices();

    void UpdateDefaultLampColor(params LCLamp[] lamps);

    /// <summary>
    /// Works on screen lamps only; SwitchOffAllLampsDevices targets the devices.
    /// </summary>
    void SwitchOffAllLampsOnScreen();

    /// <summary>
    /// lamps may be omitted; it defaults to null.
    /// </summary>
    void UpdateIndexes(IEnumerable<LCLamp> lamps = null);

    void UpdateLampColorId();
}
