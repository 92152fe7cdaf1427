namespace Talneto.ControlX.Entities.ImportProjects;

using System.Collections.Generic;
using System.Text.Json.Serialization;
using Talneto.ControlX.Entities.Base;
using Talneto.ControlX.Entities.Devices;
using Talneto.ControlX.Entities.Rasters;
using Talneto.ControlX.Entities.Scenarios;

/// <summary>
/// Context para serialización JSON de entidades Talneto.ControlX.
/// Usa Source Generation para serialización AOT-compatible sin reflection.
/// </summary>
/// <seealso cref="System.Text.Json" />
[JsonSerializable(typeof(AlbeDorProject))]
[JsonSerializable(typeof(AlbeDorProjectInfo))]
[JsonSerializable(typeof(Scenario))]
[JsonSerializable(typeof(ArtNetDevice))]
[JsonSerializable(typeof(List<ArtNetDevice>))]
[JsonSerializable(typeof(IReadOnlyList<ArtNetDevice>))]
public partial class ControlXEntitiesSerializerContext : JsonSerializerContext
{
}
