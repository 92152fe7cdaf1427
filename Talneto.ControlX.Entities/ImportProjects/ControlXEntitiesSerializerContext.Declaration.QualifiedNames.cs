using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Talneto.ControlX.Entities.ImportProjects
{
    [JsonSerializable(typeof(AlbeDorProject))]
    [JsonSerializable(typeof(AlbeDorProjectInfo))]
    [JsonSerializable(typeof(Scenarios.Scenario))]
    [JsonSerializable(typeof(Devices.ArtNetDevice))]
    [JsonSerializable(typeof(List<Devices.ArtNetDevice>))]
    [JsonSerializable(typeof(IReadOnlyList<Devices.ArtNetDevice>))]
    public partial class ControlXEntitiesSerializerContext : JsonSerializerContext
    {
    }
}
