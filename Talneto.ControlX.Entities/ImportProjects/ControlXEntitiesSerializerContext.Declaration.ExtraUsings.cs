using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using Talneto.ControlX.Entities.Devices;
using Talneto.ControlX.Entities.ImportProjects;
using Talneto.ControlX.Entities.Scenarios;
using Talneto.ControlX.Entities.Scenarios.Effects;
using Talneto.ControlX.Entities.Scenarios.Effects.Enums;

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
