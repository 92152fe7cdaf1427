namespace Talneto.ControlX.Entities.ImportProjects;

using Talneto.ControlX.Entities.Scenarios;
using Talneto.ControlX.Entities.Devices;
using System.Collections.Generic;
using System.Text.Json.Serialization;

[JsonSerializable(typeof(AlbeDorProject))]
[JsonSerializable(typeof(AlbeDorProjectInfo))]
[JsonSerializable(typeof(Scenario))]
[JsonSerializable(typeof(ArtNetDevice))]
[JsonSerializable(typeof(List<ArtNetDevice>))]
[JsonSerializable(typeof(IReadOnlyList<ArtNetDevice>))]
public partial class ControlXEntitiesSerializerContext : JsonSerializerContext { }
