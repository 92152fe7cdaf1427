using Talneto.ControlX.Entities.Devices;
using Talneto.ControlX.Entities.Lamps;
using Talneto.ControlX.Entities.Rasters;
using Talneto.ControlX.Entities.Scenarios;
using Talneto.ControlX.Entities.Universes;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Talneto.ControlX.Entities.ImportProjects
{
    /// <summary>
    /// Provide a strongly-typed JsonSerializerContext over all the ControlX.Entities graph types used for project import/export.
    /// </summary>
    [JsonSerializable(typeof(AlbeDorProject))]
    [JsonSerializable(typeof(AlbeDorProjectInfo))]
    [JsonSerializable(typeof(Scenario))]
    [JsonSerializable(typeof(ArtNetDevice))]
    [JsonSerializable(typeof(List<ArtNetDevice>))]
    [JsonSerializable(typeof(IReadOnlyList<ArtNetDevice>))]
    public partial class ControlXEntitiesSerializerContext : JsonSerializerContext
    {
    }
}
