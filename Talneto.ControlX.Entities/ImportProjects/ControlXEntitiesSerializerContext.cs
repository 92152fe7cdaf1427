using System.Collections.Generic;
using System.Text.Json.Serialization;
using Talneto.ControlX.Entities.Devices;
using Talneto.ControlX.Entities.Scenarios;

namespace Talneto.ControlX.Entities.ImportProjects;

[JsonSerializable(typeof(AlbeDorProject))]
[JsonSerializable(typeof(AlbeDorProjectInfo))]
[JsonSerializable(typeof(Scenario))]
[JsonSerializable(typeof(ArtNetDevice))]
[JsonSerializable(typeof(List<ArtNetDevice>))]
[JsonSerializable(typeof(IReadOnlyList<ArtNetDevice>))]
public partial class ControlXEntitiesSerializerContext : JsonSerializerContext
{
}
