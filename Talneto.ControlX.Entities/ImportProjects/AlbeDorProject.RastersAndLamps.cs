/*
 * Maps one imported project to JSON: text details, an id and date, its color codes, and its lists
 * of rasters and lamps. Each JsonPropertyName repeats its property's name, so renaming a C#
 * property does not change the JSON key.
 */
using System.Text.Json.Serialization;
using Talneto.ControlX.Entities.CompositeColors;
using Talneto.ControlX.Entities.Lamps;
using Talneto.ControlX.Entities.Rasters;

namespace Talneto.ControlX.Entities.ImportProjects;

public class AlbeDorProject
{
    /// <summary>
    /// If the JSON has no ModelVersion key, the deserializer leaves this at its initial value of
    /// "1.0".
    /// </summary>
    [JsonPropertyName("ModelVersion")]
    public string ModelVersion { get; set; } = "1.0";

    [JsonPropertyName("ProjectName")]
    public string ProjectName { get; set; } = string.Empty;

    [JsonPropertyName("ProjectId")]
    public Guid ProjectId { get; set; }

    [JsonPropertyName("Title")]
    public string Title { get; set; } = string.Empty;

    [JsonPropertyName("Date")]
    public DateTime Date { get; set; }

    [JsonPropertyName("AssembledBy")]
    public string AssembledBy { get; set; } = string.Empty;

    [JsonPropertyName("Customer")]
    public string Customer { get; set; } = string.Empty;

    [JsonPropertyName("Description")]
    public string Description { get; set; } = string.Empty;

    [JsonPropertyName("ObjectAddress")]
    public string ObjectAddress { get; set; } = string.Empty;

    [JsonPropertyName("ObjectCoordinates")]
    public string ObjectCoordinates { get; set; } = string.Empty;

    /// <summary>
    /// Has no initializer, so a missing key leaves it at its type's default.
    /// </summary>
    [JsonPropertyName("ColorCodes")]
    public ColorCodes ColorCodes { get; set; }

    /// <summary>
    /// Starts as an empty list so a project without this key can still be iterated; Lamps below
    /// does the same.
    /// </summary>
    [JsonPropertyName("Rasters")]
    public List<Raster> Rasters { get; set; } = new();

    [JsonPropertyName("Lamps")]
    public List<Lamp> Lamps { get; set; } = new();
}
