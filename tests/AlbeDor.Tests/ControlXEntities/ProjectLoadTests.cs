/*
 * Writes a small controller project to a per-test temp folder in the export's own JSON and binary
 * layouts, then checks what AlbeDorProject.Load, SaveDevices and UpdateProject make of it.
 * WriteProject lays down content.json, info.json, one scenario, a devices list, a .video file from
 * VideoFile and a texture. It returns the content.json path that Load takes. Single tests then
 * delete, move or overwrite one file before loading.
 */
using System.Buffers.Binary;
using System.Text.Json;
using System.Text.Json.Serialization;
using Talneto.ControlX.Entities.CompositeColors;
using Talneto.ControlX.Entities.Devices;
using Talneto.ControlX.Entities.Exceptions;
using Talneto.ControlX.Entities.ImportProjects;
using Talneto.ControlX.Entities.Lamps;
using Talneto.ControlX.Entities.Rasters;
using Talneto.ControlX.Entities.Scenarios;
using Talneto.ControlX.Entities.Scenarios.Effects;
using Talneto.ControlX.Entities.Universes;
using Xunit;

namespace AlbeDor.Tests.ControlXEntities;

/// <summary>
/// A controller project written the way the editor's export writes it (reflection-based
/// System.Text.Json, fields included, references preserved) and read back with Load.
/// </summary>
public class ProjectLoadTests : IDisposable
{
    /// <summary>
    /// IncludeFields serializes public fields as well as properties. With
    /// ReferenceHandler.Preserve, an object met twice in one Serialize call is written once and
    /// later uses become references: lamp1 and lamp2 sit both in Lamps and inside the raster.
    /// </summary>
    private static readonly JsonSerializerOptions ExportOptions = new()
    {
        WriteIndented = false,
        IncludeFields = true,
        ReferenceHandler = ReferenceHandler.Preserve
    };

    /// <summary>
    /// xUnit builds a new class instance for each test, so each test gets its own GUID-named
    /// folder; ToString("N") drops the hyphens.
    /// </summary>
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "cx_" + Guid.NewGuid().ToString("N"));

    /// <summary>
    /// Write and WriteProject put files into these subfolders without creating them, so the four
    /// must exist first.
    /// </summary>
    public ProjectLoadTests()
    {
        Directory.CreateDirectory(Path.Combine(_dir, "Scenarios"));
        Directory.CreateDirectory(Path.Combine(_dir, "Videos"));
        Directory.CreateDirectory(Path.Combine(_dir, "Devices"));
        Directory.CreateDirectory(Path.Combine(_dir, "Textures"));
    }

    public void Dispose()
    {
        // Recursive, since tests leave files and sometimes an extra update folder under _dir.
        Directory.Delete(_dir, true);
    }

    /// <summary>
    /// relativePath is taken under _dir. File.WriteAllText overwrites, which is how a test replaces
    /// info.json after WriteProject.
    /// </summary>
    private void Write(string relativePath, string json) => File.WriteAllText(Path.Combine(_dir, relativePath), json);

    /// <summary>
    /// modelVersion goes only into info.json, so a test can mark the package as coming from a newer
    /// model.
    /// </summary>
    private string WriteProject(int modelVersion = 1)
    {
        // Both lamps are on universe 3. lamp1 has 2 pixels of 3 colour codes, so it takes 6
        // channels from address 0, and lamp2 starts at address 6 right after it. Universe 4 holds
        // no lamp, which the first test checks as an empty footprint.
        var lamp1 = new Lamp { Id = 1, UId = 3, Address = 0, PixelsCount = 2, ColorCodes = [ColorCodes.Red, ColorCodes.Green, ColorCodes.Blue] };
        var lamp2 = new Lamp { Id = 2, UId = 3, Address = 6, PixelsCount = 1, ColorCodes = [ColorCodes.White] };
        // The 3×1 raster gives lamp1 the cells (0,0) and (1,0) and lamp2 the cell (2,0), one cell
        // per pixel, to match the 3×1 texture written below.
        var raster = new Raster { Id = 10, Name = "front", Width = 3, Height = 1 };
        raster.AddLamp(lamp1, [new CxPoint { X = 0, Y = 0 }, new CxPoint { X = 1, Y = 0 }]);
        raster.AddLamp(lamp2, [new CxPoint { X = 2, Y = 0 }]);
        var universe = new Universe { UId = 3, DmxSize = 512 };
        var project = new AlbeDorProject
        {
            Lamps = [lamp1, lamp2],
            Rasters = [raster],
            Universes = [universe, new Universe { UId = 4, DmxSize = 512 }],
        };

        var scenario = new Scenario { Id = 100, Name = "Main", RasterId = 10 };
        // UseParentRaster makes the track draw on the scenario's raster 10. Its three items run
        // back to back: static colour 0–1000 ms, clip 1000–2000 ms, texture 2000–3000 ms, and the
        // first test samples them at 500 and 2500.
        var track = new Track { Id = 101, Name = "track", Parent = scenario, UseParentRaster = true };
        track.Items.Add(new StaticColor { Id = 102, Name = "red", Parent = track, Duration = 1000, BackgroundColor = new CompositeColor(200, 0, 0) });
        track.Items.Add(new AviEffect { Id = 7, Name = "clip", Parent = track, StartAt = 1000, Duration = 1000 });
        track.Items.Add(new TextureEffect { Id = 12, Name = "wall", Parent = track, StartAt = 2000, Duration = 1000, FullFilePath = "wall_12.texture" });
        scenario.Items.Add(track);

        // devices.json is a separate Serialize call, so this universe is written there in full
        // rather than as a reference into content.json.
        var devices = new List<ArtNetDevice> { new() { Id = 5, Name = "gate", IPAddress = "127.0.0.2", Universes = [universe] } };

        Write("content.json", JsonSerializer.Serialize(project, ExportOptions));
        Write("info.json", JsonSerializer.Serialize(new AlbeDorProjectInfo { ProjectName = "Hall", Fps = 50, ModelVersion = modelVersion }, ExportOptions));
        Write(Path.Combine("Scenarios", "Main.json"), JsonSerializer.Serialize(scenario, ExportOptions));
        Write(Path.Combine("Devices", "devices.json"), JsonSerializer.Serialize(devices, ExportOptions));
        // The file name carries the clip's Id 7, zero-padded to five digits, and its name. The
        // table lists lamp 1 with 2 pixels and lamp 2 with 1, so each of the 3 frames is 9 bytes.
        VideoFile.Write(Path.Combine(_dir, "Videos", "avi_00007(clip).video"), [(1, 2), (2, 1)], 3);
        // BinaryWriter writes each uint as 4 little-endian bytes: width 3, height 1, then three
        // pixels that the first test expects back as (10,11,12), (1,2,3) and (0x11,0x22,0x33).
        using (var texture = new BinaryWriter(File.Create(Path.Combine(_dir, "Textures", "wall_12.texture"))))
        {
            // Int32 width, Int32 height, then 0x00RRGGBB pixels row by row.
            foreach (var value in new uint[] { 3, 1, 0x0A0B0C, 0x010203, 0x112233 })
                texture.Write(value);
        }
        return Path.Combine(_dir, "content.json");
    }

    [Fact]
    public void Load_ReadsProjectScenariosVideosAndDevicesAndBindsThem()
    {
        var project = AlbeDorProject.Load(WriteProject());

        Assert.Equal("Hall", project.ProjectInfo.ProjectName);
        Assert.Equal(50, project.ProjectInfo.Fps);

        var raster = Assert.Single(project.Rasters);
        Assert.Equal([new CxPoint { X = 0, Y = 0 }, new CxPoint { X = 1, Y = 0 }], raster.Projection[1]);
        Assert.Equal([ColorCodes.Red, ColorCodes.Green, ColorCodes.Blue], project.Lamps[0].ColorCodes);
        // Footprint lists the lamps per universe: both lamps are on UId 3 and none are on UId 4.
        Assert.Equal([1, 2], project.Universes[0].Footprint.Select(l => l.Id));
        Assert.Empty(project.Universes[1].Footprint);

        var scenario = Assert.Single(project.Scenarios);
        // The scenario's RasterId 10 resolves to the very raster object held in Rasters.
        Assert.Same(raster, scenario.Raster);
        // Effects come out in track order. The clip's buffer takes its rate from the Fps of 50 in
        // info.json.
        var effects = project.GetEffects().ToList();
        Assert.IsType<StaticColor>(effects[0]);
        var avi = Assert.IsType<AviEffect>(effects[1]);
        Assert.Equal(50, avi.Buffer.Fps);

        // The loaded tree plays: the static colour reaches every pixel through the parent raster.
        Assert.True(scenario.TryGetFrame(500, out var frame, 1f));
        Assert.All(frame.ColorsByLamp.Values.SelectMany(c => c), c => Assert.Equal(new CompositeColor(200, 0, 0), c));
        // and the texture read from the Textures folder lies on the raster, one texel per cell.
        Assert.True(scenario.TryGetFrame(2500, out frame, 1f));
        // The texel 0x0A0B0C splits into R 10, G 11, B 12. lamp1 gets the row's first two texels
        // and lamp2 the third.
        Assert.Equal([new CompositeColor(10, 11, 12), new CompositeColor(1, 2, 3)], frame.ColorsByLamp[1]);
        Assert.Equal([new CompositeColor(0x11, 0x22, 0x33)], frame.ColorsByLamp[2]);

        var device = Assert.Single(project.Devices);
        // The endpoint is the device's IPAddress on port 6454, the Art-Net UDP port.
        Assert.Equal("127.0.0.2:6454", device.RemoteEndPoint.ToString());
        Assert.Equal(3, Assert.Single(device.Universes).UId);
    }

    [Fact]
    public void Load_NewerModelVersion_ReturnsOnlyTheInfo()
    {
        // One past MODEL_VERSION: info.json is still read, but the test expects no lamps or
        // scenarios.
        var project = AlbeDorProject.Load(WriteProject(modelVersion: AlbeDorProjectInfo.MODEL_VERSION + 1));

        Assert.Equal("Hall", project.ProjectInfo.ProjectName);
        Assert.Empty(project.Lamps);
        Assert.Empty(project.Scenarios);
    }

    [Fact]
    public void Load_ZeroFps_SetsUpDmxsScenariosAtTheFallbackRate()
    {
        var content = WriteProject();
        // Overwrites the info.json written by WriteProject with one whose Fps is 0.
        Write("info.json", JsonSerializer.Serialize(new AlbeDorProjectInfo { ProjectName = "Hall", Fps = 0 }, ExportOptions));
        // One universe (id 3, 6 channels), then two frames.
        File.WriteAllBytes(Path.Combine(_dir, "Scenarios", "show.dmxs"), [1, 0, 0, 0, 3, 0, 6, 0, .. new byte[12]]);

        var project = AlbeDorProject.Load(content);

        // With Fps 0 the loaded info reports 25, so the two frames last 2 × 40 ms = 80.
        Assert.Equal(25, project.ProjectInfo.Fps);
        Assert.Equal(80, project.Scenarios.OfType<DmxScenario>().Single().Duration);
    }

    [Fact]
    public void SaveDevices_WithoutDevicesFolder_WritesThemForLoad()
    {
        var content = WriteProject();
        // Removes the folder that SaveDevices writes into, so the save runs without it.
        Directory.Delete(Path.Combine(_dir, "Devices"), true);

        AlbeDorProject.Load(content).SaveDevices([new ArtNetDevice { Id = 6, Name = "door", IPAddress = "127.0.0.3" }]);

        Assert.Equal("door", Assert.Single(AlbeDorProject.Load(content).Devices).Name);
    }

    [Fact]
    public void UpdateProject_WithoutDevicesFolder_CopiesTheDevices()
    {
        var content = WriteProject();
        var update = Path.Combine(_dir, "update");
        Directory.CreateDirectory(update);
        // Moves devices.json into the update folder and leaves the project without a Devices
        // folder. UpdateProject is then expected to bring the "gate" device back.
        Directory.Move(Path.Combine(_dir, "Devices"), Path.Combine(update, "Devices"));

        AlbeDorProject.Load(content).UpdateProject(update);

        Assert.Equal("gate", Assert.Single(AlbeDorProject.Load(content).Devices).Name);
    }

    [Fact]
    public void Load_WithoutInfo_Throws()
    {
        var content = WriteProject();
        File.Delete(Path.Combine(_dir, "info.json"));

        Assert.Throws<LoadProjectException>(() => AlbeDorProject.Load(content));
    }
}

/// <summary>
/// Writes a .video file in the export's layout: Int32 frame size, Int32 table size, a table of
/// (lamp id, pixel count), then frames of RGB bytes. Frame n holds byte values 10 * n + 1, 10 * n + 2, ...
/// </summary>
internal static class VideoFile
{
    /// <summary>
    /// frameSize is 3 bytes per pixel over all lamps: 9 for [(1,2),(2,1)]. The table size is 8
    /// bytes per entry, here 16. Frame bytes run 1–9, 11–19 and 21–29, and the byte cast wraps any
    /// value past 255.
    /// </summary>
    public static void Write(string path, (int lampId, int pixels)[] lamps, int frames)
    {
        var frameSize = lamps.Sum(l => l.pixels) * 3;
        using var writer = new BinaryWriter(File.Create(path));
        // The two header Int32s go through a stack buffer in explicit little-endian, the same byte
        // order that BinaryWriter uses for the table entries that follow.
        Span<byte> header = stackalloc byte[8];
        BinaryPrimitives.WriteInt32LittleEndian(header, frameSize);
        BinaryPrimitives.WriteInt32LittleEndian(header[4..], lamps.Length * 8);
        writer.Write(header);
        foreach (var (lampId, pixels) in lamps)
        {
            writer.Write(lampId);
            writer.Write(pixels);
        }
        for (int n = 0; n < frames; n++)
            for (int b = 0; b < frameSize; b++)
                writer.Write((byte)(10 * n + b + 1));
    }
}
