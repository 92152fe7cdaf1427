/*
 * Carries a project's id and name with its company details, under JSON keys matching the property
 * names.
 */
using System.Text.Json.Serialization;

namespace Talneto.ControlX.Entities.ImportProjects;

public class AlbeDorProjectInfo
{
    [JsonPropertyName("ProjectId")]
    public Guid ProjectId { get; set; }

    [JsonPropertyName("ProjectName")]
    public string ProjectName { get; set; } = string.Empty;

    /// <summary>
    /// Created up front, so a missing key still gives a company object with empty fields.
    /// </summary>
    [JsonPropertyName("CompanyInfo")]
    public AlbeDorCompanyInfo CompanyInfo { get; set; } = new();
}
