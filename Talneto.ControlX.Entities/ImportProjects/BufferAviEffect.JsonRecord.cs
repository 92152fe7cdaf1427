/*
 * Maps a video-based effect record from JSON. It holds a buffer of unsigned values with a width
 * and height, a projection array, the frame range it covers, and the source video's rate, frame
 * count, duration and size.
 */
using Talneto.ControlX.Entities.Scenarios.Effects;
using Talneto.ControlX.Entities.Scenarios.Effects.Enums;
using System;
using System.Text.Json.Serialization;

namespace Talneto.ControlX.Entities.ImportProjects;

public class BufferAviEffect
{
    /// <summary>
    /// Both arrays start empty rather than null, so a record missing either key reads as zero
    /// length.
    /// </summary>
    [JsonPropertyName("Buffer")]
    public uint[] Buffer { get; set; } = [];

    [JsonPropertyName("Width")]
    public int Width { get; set; } = 0;

    [JsonPropertyName("Height")]
    public int Height { get; set; } = 0;

    [JsonPropertyName("Projection")]
    public uint[] Projection { get; set; } = [];

    [JsonPropertyName("Id")]
    public Guid Id { get; set; }

    [JsonPropertyName("Name")]
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// The frame range is stored as given; nothing here checks it against VideoMaxFrame or the
    /// buffer size.
    /// </summary>
    [JsonPropertyName("FromFrame")]
    public int FromFrame { get; set; }

    [JsonPropertyName("ToFrame")]
    public int ToFrame { get; set; }

    [JsonPropertyName("FitToRaster")]
    public bool FitToRaster { get; set; }

    [JsonPropertyName("VideoRate")]
    public float VideoRate { get; set; }

    [JsonPropertyName("VideoMaxFrame")]
    public int VideoMaxFrame { get; set; }

    [JsonPropertyName("VideoDuration")]
    public float VideoDuration { get; set; }

    [JsonPropertyName("VideoWidth")]
    public int VideoWidth { get; set; }

    [JsonPropertyName("VideoHeight")]
    public int VideoHeight { get; set; }
}
