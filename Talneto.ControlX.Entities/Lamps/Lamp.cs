using Talneto.ControlX.Entities.CompositeColors;
using System.Text.Json.Serialization;

namespace Talneto.ControlX.Entities.Lamps;


/// <summary>
/// Описание лампы
/// </summary>
public class Lamp
{
    public int Id { get; set; }

    /// <summary>
    /// Адрес ткани
    /// </summary>
    public int Address { get; set; }

    /// <summary>
    /// Уникальный номер ткани
    /// </summary>
    public int UId { get; set; }

    /// <summary>
    /// Обратное следование (наоборот)
    /// </summary>
    public bool IsReverse { get; set; }

    public int PixelsCount { get; set; }

    public ColorCodes[] ColorCodes { get; set; } = [];

    /// <summary>
    /// The default empty array gives zero here rather than null.
    /// </summary>
    public int ColorsCount => ColorCodes.Length;



    /// <summary>
    /// Not written to JSON, so it is empty after loading.
    /// </summary>
    [JsonIgnore]
    public Memory<byte> DmxData { get; set; }
}
