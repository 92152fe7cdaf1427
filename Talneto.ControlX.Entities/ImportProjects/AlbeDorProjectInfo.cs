using System.Text.Json.Serialization;

namespace Talneto.ControlX.Entities.ImportProjects;

/// <summary>
/// Общие данные проекта
/// </summary>
public class AlbeDorProjectInfo
{
    /// <summary>
    /// Load returns a stripped project when info.json carries a ModelVersion above this value.
    /// </summary>
    public static int MODEL_VERSION = 1;

    /// <summary>
    /// An info.json without ProjectName fails to deserialize.
    /// </summary>
    [JsonRequired]
    public string? ProjectName { get; set; }

    public Guid? ProjectId { get; set; }

    /// <summary>
    /// Версия формата проекта
    /// </summary>
    public int ModelVersion { get; set; } = MODEL_VERSION;

    /// <summary>
    /// Дата выпуска проекта
    /// </summary>
    public DateTime Date { get; set; }

    /// <summary>
    /// Частота кадров
    /// </summary>
    public int Fps { get; set; } = 25;

    /// <summary>
    /// Titile
    /// </summary>
    public string Title { get; set; } = string.Empty;

    /// <summary>
    /// Assembled by
    /// </summary>
    public AlbeDorCompanyInfo AssembledBy { get; set; } = new AlbeDorCompanyInfo();

    /// <summary>
    /// Customer (Company)
    /// </summary>
    public AlbeDorCompanyInfo Customer { get; set; } = new AlbeDorCompanyInfo();

    /// <summary>
    /// Описание проэкта
    /// </summary>
    public string Description { get; set; } = string.Empty;

    /// <summary>
    /// Object adress
    /// </summary>
    public string ObjectAddress { get; set; } = string.Empty;

    /// <summary>
    /// Object coordinates
    /// </summary>
    public string ObjectCoordinates { get; set; } = string.Empty;
}
