/*
 * Exports the currently open lighting project into one zip archive. Lamps, rasters, DMX universes,
 * optional Art-Net devices, scenarios and project info are converted from the model objects into
 * the export entity types. They are written as JSON, together with pre-rendered .video frame
 * files, .dmxs stream files and .texture pixel files. ExportCurrentProject runs the conversion
 * steps in a fixed order, because later steps read the lists that earlier ones build, and then
 * hands the assembled project to Save. Save lays out the archive folders in a temp directory and
 * zips them. A per-export scratch folder carries rendered files from the parallel scenario stage
 * to Save, and ProgressChanged reports overall 0–100 progress alongside per-stage events.
 */
using Emgu.CV;
using Emgu.CV.CvEnum;

using Talneto.ControlX.Entities.Base;
using Talneto.ControlX.Entities.CompositeColors;
using Talneto.ControlX.Entities.Devices;
using Talneto.ControlX.Entities.ImportProjects;
using Talneto.ControlX.Entities.Lamps;
using Talneto.ControlX.Entities.Rasters;
using Talneto.ControlX.Entities.Scenarios;
using Talneto.ControlX.Entities.Scenarios.Effects;
using Talneto.ControlX.Entities.Universes;

using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Color;
using AlbeDor.Global;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities;
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Drawable.LampData;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Entities.Playing.Effects.Enums;
using AlbeDor.Model.Enums;
using AlbeDor.Model.Interfaces.ExportProjects;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.ExportProjects.DmxStream;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.UI.Strings;

using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;

using CompositeColor = Talneto.ControlX.Entities.CompositeColors.CompositeColor;
using DmxScenario = AlbeDor.Model.Services.ExportProjects.DmxStream.DmxScenario;
using LightColor = AlbeDor.CommonEntities.Color.CompositeColor;
using Raster = Talneto.ControlX.Entities.Rasters.Raster;
using Scenario = AlbeDor.Model.Entities.Playing.Scenario;
using ScenarioFrame = AlbeDor.Model.Base.ScenarioFrame;
using ScenarioTask = Talneto.ControlX.Entities.Scenarios.ScenarioTask;
using Track = Talneto.ControlX.Entities.Scenarios.Track;
using Transition = Talneto.ControlX.Entities.Scenarios.Transition;
using Unit = Talneto.ControlX.Entities.Scenarios.Unit;

namespace AlbeDor.Model.Services.ExportProjects;

public class ProjectExporter : IProjectExporter
{
    /// <summary>
    /// Name of the subfolder inside the per-export scratch folder where ExportDmxStream writes
    /// .dmxs files. Save copies them from there into the archive's Scenarios folder, not into a
    /// folder of their own.
    /// </summary>
    private const string DmxPath = "dmxStreams";

    /// <summary>
    /// ExportGroups writes this file under GROUP_FOLDER at the archive root.
    /// </summary>
    private const string GROUP_FILENAME = "exportGroups.json";
    const string GROUP_FOLDER = "groups";

    /// <summary>
    /// Top-level folders that Save creates in the archive: scenario JSON and .dmxs streams,
    /// rendered .video files, .texture pixel files, and devices.json when devices are exported.
    /// </summary>
    const string scenario_dir = "Scenarios";
    const string videos_dir = "Videos";
    const string textures_dir = "Textures";
    const string devices_dir = "Devices";

    /// <summary>
    /// Save writes textures as {name}_{Id}.texture, and GetLightPlayerEffect puts that same name
    /// into TextureEffect.FullFilePath, so the two must stay in step. CreateAviFile produces .video
    /// files, and Save picks them up by this extension.
    /// </summary>
    const string TEXTURE_EXT = ".texture";
    const string VIDEO_EXT = ".video";

    private readonly SceneManager _sceneManager;
    private readonly RasterManager _rasterManager;
    private readonly IAddressingManager _addressingManager;
    private readonly IProjectManager _projectManager;
    private readonly ScenarioManager _scenarioManager;

    /// <summary>
    /// Guards the scenario list that the parallel loop in GetExportedScenarios appends to.
    /// </summary>
    private readonly object _locker = new();

    public event ProgressChangedEventHandler? ProgressChanged;

    /// <summary>
    /// IncludeFields makes public fields serialize as well as properties. ReferenceHandler.Preserve
    /// writes $id/$ref markers, which the exported tree needs: every task, unit, track and effect
    /// holds a Parent link back up the tree. Without it the serializer would meet reference cycles
    /// and throw.
    /// </summary>
    private static readonly JsonSerializerOptions _options = new()
    {
        WriteIndented = false,
        IncludeFields = true,
        ReferenceHandler = ReferenceHandler.Preserve
    };

    public ProjectExporter(IProjectManager projectManager, RasterManager rasterManager, ILogicalTreeService logicalTreeService, 
        IAddressingManager addressingManager, ScenarioManager scenarioManager)
    {
        // Only the scene manager is taken from the logical tree service; the service itself is not
        // kept.
        _sceneManager = logicalTreeService.GetLogicalTree(LogicalTreeType.Main3DViewSingleton);
        _rasterManager = rasterManager;
        _addressingManager = addressingManager;
        _projectManager = projectManager;
        _scenarioManager = scenarioManager;
    }

    /// <summary>
    /// Counts the primitives each manager holds at call time. Devices are counted as all
    /// LCAddressDevice objects, while the export itself converts LCArtNetAddressDevice objects.
    /// </summary>
    public ProjectMetrics GetStatistics()
    {
        int lampsCount = _sceneManager.GetPrimitives<LCLamp>().Count;
        int rastersCount = _rasterManager.GetPrimitives<AlbeDor.Model.Entities.Nondrawable.Raster>().Count;
        int universesCount = _addressingManager.GetPrimitives<LCAddressUniverse>().Count;
        int devicesCount = _addressingManager.GetPrimitives<LCAddressDevice>().Count;
        return new ProjectMetrics()
        {
            LampsCount = lampsCount,
            RastersCount = rastersCount,
            UniversesCount = universesCount,
            DevicesCount = devicesCount
        };
    }

    /// <summary>
    /// Rejects export when two rasters share a name ignoring case, by comparing lower-cased names.
    /// For 'Front', 'front' and 'Back' the list has 3 entries but 2 distinct ones, so the result is
    /// false with reason 'similar rasters'.
    /// </summary>
    public bool CanExport(out string reason)
    {
        var rasterNames = _rasterManager.GetPrimitives<AlbeDor.Model.Entities.Nondrawable.Raster>().Select(r => r.Name.ToLower()).ToList();
        if (rasterNames.Count > rasterNames.Distinct().Count())
        {
            reason = "similar rasters";
            return false;
        }
        reason = "ok";
        return true;
    }

    public void ExportCurrentProject(ExportProjectArgument exportParameters, CancellationToken cancellationToken = default)
    {
        // Per-export scratch folder, named after a random file name with its extension dropped. It
        // collects .video files and the dmxStreams subfolder while scenarios are converted, and
        // the finally block removes it whatever the outcome.
        var tmpVideoFolder = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(Path.GetRandomFileName()));

        var filename = exportParameters.Filename;
        var scenariosForExport = exportParameters.Scenarios;

        try
        {
            // Each step below fills one of these locals through a closure. A later step sees an
            // earlier result only because the earlier action has already run.
            List<Lamp>? lamps = null;
            List<Talneto.ControlX.Entities.Rasters.Raster>? rasters = null;
            List<Talneto.ControlX.Entities.Universes.Universe>? universes = null;
            List<Talneto.ControlX.Entities.Devices.ArtNetDevice>? devices = null;
            List<Talneto.ControlX.Entities.Scenarios.Scenario>? scenarios = null;
            AlbeDorProjectInfo? albeDorProjectInfo = null;

            // Order matters. Rasters attach the exported lamps, devices look up exported
            // universes, BindLampAddress needs both lamps and universes, and scenarios need
            // rasters for their raster references and lamps for DMX streams. Moving a step ahead
            // of the one it depends on would pass it a null list.
            List<Action> actions =
            [
                () => { lamps = GetExportedLamps(); },
                () => { rasters = GetExportedRasters(lamps); },
                () => { universes = GetExportedUniverses(); },
                () => { devices = GetExportedDevices(universes, exportParameters.IsDevicesImport); },
                () => { BindLampAddress(lamps, universes); },
                () => { scenarios = GetExportedScenarios(rasters, lamps, scenariosForExport, tmpVideoFolder, exportParameters.Fps, cancellationToken); },
                () => { albeDorProjectInfo = GetProjectInfo(_projectManager.CurrentProject.ProjectInfo, exportParameters.Fps); },
            ];

            // Cancellation is checked between steps, so a request takes effect only after the
            // current step returns. Inside the scenario step it is also checked per effect and per
            // tick.
            foreach (var act in actions)
            {
                act();
                cancellationToken.ThrowIfCancellationRequested();
            }

            cancellationToken.ThrowIfCancellationRequested();

            var project = new AlbeDorProject()
            {
                ProjectInfo = albeDorProjectInfo,
                Devices = devices,
                Lamps = lamps,
                Rasters = rasters,
                Universes = universes,
                Scenarios = scenarios
            };

            // 90 is where the scenario stage, which starts at 60, has used up its 30-point share
            // of the overall scale.
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(90,
               (new CommonProgressArgs() { Progress = 90, Message = Resources.SaveProject })));

            Save(filename, project, tmpVideoFolder, exportParameters);

            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(100,
               new CommonProgressArgs() { Progress = 100, Message = Resources.ExportFinished }));
        }
        catch (OperationCanceledException)
        {
            // Cancellation raised between steps lands here and is rethrown unchanged. The folder
            // is deleted again in finally, and the existence check keeps that second delete
            // harmless.
            if (Directory.Exists(tmpVideoFolder)) { Directory.Delete(tmpVideoFolder, true); }
            throw;
        }
        catch (Exception)
        {
            // Any other failure ends up here and reaches the caller as an
            // OperationCanceledException for this token, without the original exception. That
            // includes the AggregateException Parallel.ForEach raises when a scenario throws or is
            // cancelled.
            throw new OperationCanceledException(cancellationToken);
        }
        finally
        {
            if (Directory.Exists(tmpVideoFolder)) { Directory.Delete(tmpVideoFolder, true); }
        }
    }

    /// <summary>
    /// Builds the archive tree in a fresh random temp directory and then zips it. The root folder
    /// is named after the target file without its extension and holds content.json, info.json and
    /// the Scenarios, Videos, Textures, Devices and groups subfolders. project.Scenarios must be
    /// non-null and tmpVideoFolder must exist, because Directory.GetFiles throws on a missing
    /// folder. ExportCurrentProject meets both: GetExportedScenarios always returns a list and
    /// creates that folder.
    /// </summary>
    public void Save(string filename, AlbeDorProject project, string tmpVideoFolder, ExportProjectArgument exportParameters)
    {
        var projectName = Path.GetFileNameWithoutExtension(filename);

        // A second random temp directory, separate from the scratch folder, holds the folder tree
        // that gets zipped.
        string dirTmpPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        if (string.IsNullOrEmpty(dirTmpPath))
        {
            return;
        }

        string tmpProjectPath = Path.Combine(dirTmpPath, projectName);
        string tmpScenarioPath = Path.Combine(tmpProjectPath, scenario_dir);
        string tmpVideoPath = Path.Combine(tmpProjectPath, videos_dir);
        string tmpTexturePath = Path.Combine(tmpProjectPath, textures_dir);
        string tmpDevicesPath = Path.Combine(tmpProjectPath, devices_dir);

        LCFileManager.CreateIfNotExist(tmpProjectPath, FileAttributes.Directory);
        LCFileManager.CreateIfNotExist(tmpScenarioPath, FileAttributes.Directory);
        LCFileManager.CreateIfNotExist(tmpVideoPath, FileAttributes.Directory);
        LCFileManager.CreateIfNotExist(tmpTexturePath, FileAttributes.Directory);
        LCFileManager.CreateIfNotExist(tmpDevicesPath, FileAttributes.Directory);

        // content.json holds the whole project, scenarios and devices included. info.json repeats
        // only the project info as a separate, smaller file.
        var projectFile = Path.Combine(tmpProjectPath, "content.json");
        var infoFile = Path.Combine(tmpProjectPath, "info.json");

        using (StreamWriter sw = new StreamWriter(projectFile))
        {
            var json = JsonSerializer.Serialize(project, _options);
            sw.Write(json);
        }

        using (StreamWriter sw = new StreamWriter(infoFile))
        {
            var json = JsonSerializer.Serialize(project.ProjectInfo, _options);
            sw.Write(json);
        }

        // Each structured scenario is also written on its own as Scenarios/{Name}.json, so a
        // second scenario with the same name overwrites the first file. DMX-stream scenarios are
        // not in this list; they arrive below as .dmxs files.
        foreach (var scenario in project.Scenarios)
        {
            var scenarioFile = Path.Combine(tmpScenarioPath, scenario.Name + ".json");
            using (StreamWriter sw = new StreamWriter(scenarioFile))
            {
                var json = JsonSerializer.Serialize(scenario, _options);
                sw.Write(json);
            }
        }

        // Devices are written only when requested; otherwise project.Devices is null, as
        // GetExportedDevices returned it.
        if (exportParameters.IsDevicesImport)
        {
            var devicesFile = Path.Combine(tmpDevicesPath, "devices.json");
            using (StreamWriter sw = new StreamWriter(devicesFile))
            {
                var json = JsonSerializer.Serialize(project.Devices, _options);
                sw.Write(json);
            }
        }

        // Only .video files are taken from the scratch folder, so the dmxStreams subfolder is
        // ignored here. CreateAviFile deletes files that never got a frame, so only rendered
        // videos are copied.
        string[] videoFiles = Directory.GetFiles(tmpVideoFolder, $"*{VIDEO_EXT}");
        foreach (var file in videoFiles)
        {
            File.Copy(file, Path.Combine(tmpVideoPath, Path.GetFileName(file)), true);
        }

        // GetExportedScenarios creates this subfolder whenever it runs, even when no scenario is
        // exported as a DMX stream.
        var dmxTmpPath = Path.Combine(tmpVideoFolder, DmxPath);
        if (Directory.Exists(dmxTmpPath))
        {
            var dmxStreamsFiles = Directory.GetFiles(dmxTmpPath, "*.dmxs");
            foreach (var file in dmxStreamsFiles)
            {
                File.Copy(file, Path.Combine(tmpScenarioPath, Path.GetFileName(file)), true);
            }
        }

        // Textures come from the scenario manager, not from the exported effects, and any whose
        // source file is missing are skipped.
        var textures = _scenarioManager.GetPrimitives<Texture>();
        foreach (var texture in textures)
        {
            if (File.Exists(texture.FullFilePath))
            {
                // A .texture file holds width and height as two 4-byte ints, then w*h 4-byte pixel
                // values, all little-endian as BinaryWriter writes them. A 2x3 image gives 8 + 24
                // = 32 bytes, and an image CreateTextureBuffer rejects gives 8 zero bytes.
                var bytes = CreateTextureBuffer(texture);
                // The name already ends in TEXTURE_EXT, so ChangeExtension leaves it as it is. For
                // example, sky.png on texture Id 7 becomes sky_7.texture, the same name
                // GetLightPlayerEffect puts into TextureEffect.FullFilePath.
                using (var bw = new BinaryWriter(File.Create(Path.ChangeExtension(Path.Combine(tmpTexturePath, $"{Path.GetFileNameWithoutExtension(texture.FullFilePath)}_{texture.Id}{TEXTURE_EXT}"), TEXTURE_EXT))))
                {
                    bw.Write(bytes.w);
                    bw.Write(bytes.h);
                    foreach (var b in bytes.buffer)
                    {
                        bw.Write(b);
                    }
                }
            }
        }

        // Groups are written into the project root before zipping, so groups/exportGroups.json is
        // part of the archive.
        ExportGroups(exportParameters, tmpProjectPath);

        // Path.Combine returns filename unchanged when it is rooted. An absolute target path
        // therefore puts the archive outside dirTmpPath, where it survives the delete below, and
        // any existing file there is replaced.
        var fullFilename = Path.Combine(dirTmpPath, filename);

        if (File.Exists(fullFilename))
        {
            File.Delete(fullFilename);
        }

        // CreateFromDirectory stores the contents of the project root rather than the folder
        // itself, so content.json sits at the top level of the archive.
        ZipFile.CreateFromDirectory(tmpProjectPath, fullFilename);

        Directory.Delete(dirTmpPath, true);
    }

    /// <summary>
    /// Loads the texture image and packs it into one uint per pixel, row by row. With IsStretched
    /// the image is first resized to the raster's DimensionX by DimensionY; otherwise it keeps its
    /// own size. Returns (0, 0, empty) when the file or raster is missing, or when the decoded data
    /// is not a 3-channel byte array.
    /// </summary>
    private static (int w, int h, uint[] buffer) CreateTextureBuffer(Texture texture)
    {
        var raster = texture.Raster;
        if (File.Exists(texture.FullFilePath) == false || raster is null)
        {
            return (0, 0, []);
        }

        var dst = new Mat();
        // Read image, color 'BGR'
        var img = CvInvoke.Imread(texture.FullFilePath, ImreadModes.Color);

        if (texture.IsStretched)
        {
            var resized = new Mat();
            // The two zero scale factors make OpenCV derive the scale from the target size; Linear
            // selects bilinear interpolation.
            CvInvoke.Resize(img, resized, new System.Drawing.Size(raster.DimensionX, raster.DimensionY), 0, 0, Inter.Linear);
            resized.CopyTo(dst);
        }
        else
        {
            img.CopyTo(dst);
        }

        var buffer = dst.GetData();
        // GetData is expected to give rows x columns x channels; anything that is not a byte array
        // with 3 channels stops here.
        if (buffer is null || buffer is not byte[,,] arr3 || arr3.GetLength(2) != 3)
        {
            return (0, 0, []);
        }

        int w = dst.Width;
        int h = dst.Height;
        var buff = new uint[w * h];
        for (int i = 0; i < h; i++)
            for (int j = 0; j < w; j++)
            {
                // Imread loads color images in B, G, R order, so the packed value is 0x00RRGGBB.
                // B=0x10, G=0x20, R=0x30 gives 0x10 + 0x2000 + 0x300000 = 0x302010.
                buff[i * w + j] = arr3[i, j, 0] + ((uint)arr3[i, j, 1] << 8) + ((uint)arr3[i, j, 2] << 16);
            }

        return (w, h, buff);
    }

    /// <summary>
    /// Writes one {ScenarioName, GroupId} entry per requested scenario, in request order, including
    /// DMX-stream scenarios and names that matched no scenario. It uses the default serializer
    /// options rather than _options, so no $id markers appear.
    /// </summary>
    private void ExportGroups(ExportProjectArgument epa, string path)
    {
        var json = JsonSerializer.Serialize(epa.Scenarios.Select(scenario => new { scenario.ScenarioName, scenario.GroupId }));

        string groupPath = Path.Combine(path, GROUP_FOLDER);
        if (!Directory.Exists(groupPath))
        {
            Directory.CreateDirectory(groupPath);
        }
        File.WriteAllText(Path.Combine(groupPath, GROUP_FILENAME), json);
    }

    /// <summary>
    /// Copies DMX addressing onto the exported lamps. For each lamp projection placed in a
    /// universe, the projection's address and the universe's UId go onto the exported lamp with the
    /// same Id. Lamps that have no such projection keep their default Address and UId.
    /// </summary>
    private void BindLampAddress(List<Lamp>? lamps, List<Talneto.ControlX.Entities.Universes.Universe>? universes)
    {
        var lampProjections = _addressingManager.GetPrimitives<LCAddressLamp>();
        // Maps each addressing universe's Id, which lamp projections hold as ParentId, to its UId,
        // the key the exported universes carry. A duplicate Id would make ToDictionary throw.
        var universesMap = _addressingManager.GetPrimitives<LCAddressUniverse>().ToDictionary(key => (key.Id), val => val.UId);
        foreach (var aLamp in lampProjections)
        {
            // Projections with ParentId 0 are skipped before any lookup.
            if (aLamp.ParentId == 0)
            {
                continue;
            }
            var l = lamps.FirstOrDefault(l => l.Id == aLamp.LampId);
            if (universesMap.TryGetValue(aLamp.ParentId, out var universe))
            {
                // The exported universe is matched by UId. The lamp and the universe must both be
                // found; otherwise the lamp is left unaddressed.
                var u = universes.FirstOrDefault(u => u.UId == universe);
                if (l is not null && u is not null)
                {
                    l.Address = aLamp.LampAddress;
                    l.UId = u.UId;
                }
            }
        }
    }

    /// <summary>
    /// Flattens the project info into export types. A null Customer yields empty strings, while
    /// AssembledBy is read with no null check and so must be set. The name and id come from the
    /// project manager, and fps is the same rate used to sample the .video and .dmxs frames.
    /// </summary>
    private AlbeDorProjectInfo GetProjectInfo(ProjectInfo pi, int fps)
    {
        return new AlbeDorProjectInfo()
        {
            Date = pi.Date,
            Description = pi.Description,
            ObjectAddress = pi.ObjectAddress,
            ObjectCoordinates = pi.ObjectCoordinates,
            Title = pi.Title,
            AssembledBy = new AlbeDorCompanyInfo()
            {
                Address = pi.AssembledBy.Address,
                Company = pi.AssembledBy.Company,
                Email = pi.AssembledBy.Email,
                Name = pi.AssembledBy.Name,
                Phone = pi.AssembledBy.Phone,
            },
            Customer = new AlbeDorCompanyInfo()
            {
                Address = pi.Customer?.Address ?? string.Empty,
                Company = pi.Customer?.Company ?? string.Empty,
                Email = pi.Customer?.Email ?? string.Empty,
                Name = pi.Customer?.Name ?? string.Empty,
                Phone = pi.Customer?.Phone ?? string.Empty,
            },
            ProjectName = _projectManager.ProjectName,
            ProjectId = _projectManager.CurrentProject.ProjectId,
            Fps = fps,
        };
    }

    #region Export Project

    /// <summary>
    /// Converts every scene lamp to an export Lamp with the same Id, which rasters, address binding
    /// and DMX export later use to find it. A lamp without descriptor data gets 0 pixels and no
    /// color codes, and one without address data is not reversed.
    /// </summary>
    private List<Lamp> GetExportedLamps()
    {
        ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(0,
            (new CommonProgressArgs() { Progress = 0, Message = Resources.LampsExport })));

        var items = _sceneManager.GetPrimitives<LCLamp>().Select(l => new Talneto.ControlX.Entities.Lamps.Lamp()
        {
            PixelsCount = l.LampDescriptor?.AddressMapInfo?.LogicalPixelsCount ?? 0,
            IsReverse = l.AddressData?.IsReverse ?? false,
            Id = l.Id,
            ColorCodes = l.LampDescriptor?.Colors?.Select(c => c.ColorCode.ToLightPlayerColorCode()).ToArray() ?? []
        }).ToList();

        // The stage-completion event uses LampsProgressArgs at 100%, separate from the overall
        // CommonProgressArgs events.
        if (ProgressChanged is null)
        {
            return items;
        }
        ProgressChanged.Invoke(this, new ProgressChangedEventArgs(0,
            new LampsProgressArgs()
            {
                Progress = 100,
                Message = "100%",
            }));
        return items;
    }

    /// <summary>
    /// Builds one export raster per model raster, with the same Id, name and size, then attaches
    /// each projected lamp with its points. Projections whose lamp is not among the exported lamps
    /// are dropped, and a null lamps list drops all of them.
    /// </summary>
    private List<Raster> GetExportedRasters(List<Lamp>? lamps)
    {
        ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(0,
            (new CommonProgressArgs() { Progress = 10, Message = Resources.ExportRasters })));

        var rasters = _rasterManager.GetPrimitives<AlbeDor.Model.Entities.Nondrawable.Raster>();
        var items = new List<Raster>();

        foreach (var r in rasters)
        {
            var raster = new Raster()
            {
                Id = r.Id,
                Name = r.Name,
                Height = r.DimensionY,
                Width = r.DimensionX
            };

            foreach (var lampProj in r.Projection)
            {
                var lamp = lamps?.FirstOrDefault(l => l.Id == lampProj.LampId);
                if (lamp is not null)
                {
                    var colors = lampProj.Points.ConvertAll(ip => (new CxPoint() { X = ip.X, Y = ip.Y }));
                    raster.AddLamp(lamp, colors);
                }
            }
            items.Add(raster);
        }

        ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(10,
            new RastersProgressArgs()
            {
                Progress = 100,
                Message = "100%",
            }));
        return items;
    }

    /// <summary>
    /// Returns null when devices are not exported, which leaves project.Devices null. Otherwise
    /// each Art-Net device becomes an export device whose Universes array has one slot per port, in
    /// port order. A port with no universe, or whose UId matches no exported universe, gives a null
    /// slot.
    /// </summary>
    private List<ArtNetDevice>? GetExportedDevices(IEnumerable<Universe>? universes, bool isExport)
    {
        if (!isExport)
        {
            return null;
        }
        ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(0,
            (new CommonProgressArgs() { Progress = 50, Message = Resources.ExportDevices })));

        var devices = _addressingManager.GetPrimitives<LCArtNetAddressDevice>();
        var plds = new List<ArtNetDevice>();
        foreach (var d in devices)
        {
            var plDevice = new ArtNetDevice()
            {
                Id = d.Id,
                Name = d.DisplayName,
                IPAddress = d.IpAddress,
                Universes = d.Ports.Select(p => universes.FirstOrDefault(u => u.UId == p.Universe?.UId)).ToArray(),
            };
            plds.Add(plDevice);
        }

        ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(50,
            new DevicesProgressArgs()
            {
                Progress = 100,
                Message = "100%",
            }));

        return plds;
    }

    /// <summary>
    /// Maps each addressing universe to an export universe, narrowing its UId to short and turning
    /// DmxSize into a channel count. For example, Dmx1024 gives 1024, and any size other than the
    /// four listed gives 0.
    /// </summary>
    private List<Universe> GetExportedUniverses()
    {
        ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(0,
            (new CommonProgressArgs() { Progress = 40, Message = Resources.ExportUniverses })));

        var universes = _addressingManager.GetPrimitives<LCAddressUniverse>();
        var items = universes.Select(u => new Talneto.ControlX.Entities.Universes.Universe()
        {
            UId = (short)u.UId,
            DmxSize = u.DmxSize switch
            {
                DmxSizeTypes.Dmx512 => 512,
                DmxSizeTypes.Dmx1024 => 1024,
                DmxSizeTypes.Dmx2048 => 2048,
                DmxSizeTypes.Dmx4096 => 4096,
                _ => 0
            },
        }).ToList();

        if (ProgressChanged is null)
        {
            return items;
        }

        ProgressChanged.Invoke(this, new ProgressChangedEventArgs(40,
            new UniversesProgressArgs()
            {
                Progress = 100,
                Message = "100%",
            }));
        return items;
    }

    /// <summary>
    /// Converts the requested scenarios in parallel. Scenarios flagged ExportAsDmxStream are
    /// rendered into dmxFolder/dmxStreams and left out of the returned list. The rest come back as
    /// structured scenarios, in completion order rather than request order. Requested names that
    /// match no scenario are skipped but still count towards progress.
    /// </summary>
    private List<Talneto.ControlX.Entities.Scenarios.Scenario> GetExportedScenarios(List<Raster>? rasters, List<Lamp>? lamps, 
        List<ScenarioExportItem> scenariosForExport, string dmxFolder, int fps = 25, CancellationToken token = default)
    {
        ArgumentNullException.ThrowIfNull(dmxFolder);

        var scenarioPercent = 60f;
        // The scenario stage owns 60 to 90 of the overall scale, so with 4 scenarios each
        // completed one adds 7.5. With none, the float division gives infinity, but the loop body
        // never runs.
        var scenarioPercentIncr = 30f / scenariosForExport.Count;
        ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(0,
            (new CommonProgressArgs() {Progress = (int)scenarioPercent, Message = Resources.ExportScenarios })));

        if (!Directory.Exists(dmxFolder))
        {
            Directory.CreateDirectory(dmxFolder);
        }

        var dmxStreamPath = Path.Combine(dmxFolder, DmxPath);
        if (!Directory.Exists(dmxStreamPath))
        {
            Directory.CreateDirectory(dmxStreamPath);
        }

        List<Talneto.ControlX.Entities.Scenarios.Scenario> scenarios = [];

        Parallel.ForEach(scenariosForExport, cadScenario =>
        {
            // A failure in one scenario, including cancellation, is passed on, so it ends the loop
            // and reaches ExportCurrentProject as an AggregateException, and the export fails.
            try
            {
                // Matched by exact, case-sensitive name; the first match wins.
                AlbeDor.Model.Entities.Playing.Scenario? scenario = _scenarioManager.GetPrimitives<AlbeDor.Model.Entities.Playing.Scenario>(
                    x => cadScenario.ScenarioName.Equals(x.Name)).FirstOrDefault();

                if (scenario is not null)
                {
                    if (!cadScenario.ExportAsDmxStream)
                    {
                        // Structured scenarios also render their video and shader effects into
                        // dmxFolder as .video files.
                        var scen = ExportStructScenario(scenario, rasters, dmxFolder, token, fps);
                        // List<T> is not thread-safe, so adds from parallel iterations are
                        // serialized here.
                        lock (_locker)
                        {
                            scenarios.Add(scen);
                        }
                    }
                    else
                    {
                        ExportDmxStream(scenario, dmxStreamPath, lamps, token, fps);
                    }
                }

                scenarioPercent += scenarioPercentIncr;
                ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(0, new CommonProgressArgs()
                {
                    Progress = (int)scenarioPercent,
                    Message = Resources.ExportScenarios
                }));

                ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(60, new ScenarioProgressArgs()
                {
                    Progress = 100,
                    Message = "100%",
                    ScenarioName = scenario?.Name ?? string.Empty,
                }));
            }
            catch (Exception)
            {
                throw;
            }
        });

        return scenarios;
    }

    /// <summary>
    /// Rebuilds the scenario tree (task, unit, track, effect) in export types. Each node copies its
    /// id, name, dimming, fade and rise, gets a Parent link to the node above, and looks up its
    /// raster by id among the exported rasters. RasterId is 0 when there is no raster.
    /// </summary>
    private Talneto.ControlX.Entities.Scenarios.Scenario? ExportStructScenario(Scenario cadScenario, List<Raster>? rasters,
        string videoFolder, CancellationToken token, int fps = 25)
    {
        // totalCount and index feed the 'n/total' captions in progress messages. index advances
        // once per effect entry, including entries that yield no export effect.
        int totalCount = GetEffectsCount(cadScenario);
        var index = 1;

        ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(60, new ScenarioProgressArgs()
        {
            ScenarioName = cadScenario.Name,
            Progress = 0,
            Message = $"0% - {index}/{totalCount}",
        }));

        var scenario = new Talneto.ControlX.Entities.Scenarios.Scenario()
        {
            Id = cadScenario.Id,
            Name = cadScenario.Name,
            Dimming = cadScenario.DimmingLevel,
            Fade = cadScenario.FadeTime,
            Rise = cadScenario.RiseTime,
            SignalLevel = 1,
            UseParentRaster = cadScenario.UseParentRaster,
            Raster = rasters?.FirstOrDefault(r => r.Id == cadScenario.Raster?.Id),
        };

        scenario.RasterId = scenario.Raster?.Id ?? 0;

        var scenarioTasks = new List<ScenarioTask>();
        foreach (var task in cadScenario.ScenarioTasks)
        {
            // Every task starts at 0; only units within a task are laid out one after another.
            var scenarioTask = new ScenarioTask()
            {
                Id = task.Id,
                Name = task.DisplayName,
                Dimming = task.DimmingLevel,
                Fade = task.FadeTime,
                Rise = task.RiseTime,
                UseParentRaster = task.UseParentRaster,
                Raster = rasters?.FirstOrDefault(r => r.Id == task.Raster?.Id),
                Parent = scenario,
                StartAt = 0,
            };

            scenarioTask.RasterId = scenarioTask.Raster?.Id ?? 0;

            var units = new List<Unit>();
            Unit? prev = null;
            foreach (var unit in task.Entities)
            {
                // A unit starts where the previous one ended: a first unit at 0 with Duration 5000
                // puts the second at 5000. prev is assigned at the end of the loop body, after
                // that unit's tracks have been added.
                var scenarioUnit = new Unit()
                {
                    Id = unit.Id,
                    Name = unit.DisplayName,
                    Dimming = unit.DimmingLevel,
                    Fade = unit.FadeTime,
                    Rise = unit.RiseTime,
                    UseParentRaster = unit.UseParentRaster,
                    Raster = rasters?.FirstOrDefault(r => r.Id == unit.Raster?.Id),
                    Parent = scenarioTask,
                    StartAt = (prev?.StartAt + prev?.Duration) ?? 0,
                };

                scenarioUnit.RasterId = scenarioUnit.Raster?.Id ?? 0;

                var tracks = new List<Track>();

                foreach (var track in unit.Tracks)
                {
                    // A track starts with its unit, and its effects are offset from that point.
                    Track scenarioTrack = new Track()
                    {
                        Id = track.Id,
                        Name = track.DisplayName,
                        Dimming = track.DimmingLevel,
                        Fade = track.FadeTime,
                        Rise = track.RiseTime,
                        UseParentRaster = track.UseParentRaster,
                        Opacity = track.Opacity,
                        Raster = rasters?.FirstOrDefault(r => r.Id == track.Raster?.Id),
                        Parent = scenarioUnit,
                        StartAt = scenarioUnit.StartAt,
                    };

                    scenarioTrack.RasterId = scenarioTrack.Raster?.Id ?? 0;

                    List<Talneto.ControlX.Entities.Scenarios.Effects.Effect> effects = new();
                    // Each entry is converted, and effect types that GetLightPlayerEffect does not
                    // handle are dropped.
                    foreach (var effect in track.StartToEntityDictionary)
                    {
                        token.ThrowIfCancellationRequested();
                        Talneto.ControlX.Entities.Scenarios.Effects.Effect? player_effect = GetLightPlayerEffect(effect.Value);
                        if (player_effect is not null)
                        {
                            player_effect.Parent = scenarioTrack;
                            player_effect.Raster = rasters?.FirstOrDefault(r => r.Id == effect.Value.Raster?.Id);
                            player_effect.RasterId = player_effect.Raster?.Id ?? 0;
                            // Dictionary keys are start times relative to the track and become
                            // absolute here. An effect keyed at 1000 on a track starting at 5000
                            // gets StartAt 6000.
                            player_effect.StartAt = effect.Key + scenarioTrack.StartAt;
                            effects.Add(player_effect);

                            var caption = $"{index}/{totalCount}";

                            //export videofiles
                            if (effect.Value is AlbeDor.Model.Entities.Playing.Effects.Avi a)
                            {
                                var fileName = Path.Combine(videoFolder, $"avi_{a.Id:00000}({a.FileName}){VIDEO_EXT}");
                                CreateAviFile(a, fileName, cadScenario.Name, caption, fps, token);
                            }

                            if (effect.Value is AlbeDor.Model.Entities.Playing.Effects.ShaderEffect s)
                            {
                                var fileName = Path.Combine(videoFolder, $"avi_{s.Id:00000}({s.ShaderName}){VIDEO_EXT}");
                                CreateAviFile(s, fileName, cadScenario.Name, caption, fps, token);
                            }
                            else
                            {
                                // Any effect that is not a ShaderEffect reports its caption at
                                // 100% here; rendered effects also report per-frame progress from
                                // CreateAviFile.
                                ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(60, new ScenarioProgressArgs()
                                {
                                    ScenarioName = cadScenario.Name,
                                    Progress = 100,
                                    Message = $"100% - {caption}",
                                }));
                            }
                        }

                        index++;
                    }

                    // Transitions are copied only when present. The type is cast by numeric value,
                    // so both enums must keep matching values; From and To are item ids.
                    if (track.Transitions is { Count: > 0 })
                    {
                        var list = new List<Transition>();
                        foreach (var t in track.Transitions)
                        {
                            var tr = new Transition()
                            {
                                TransitionType = (Talneto.ControlX.Entities.Scenarios.TransitionType)t.TransitionType,
                                From = t.GetFirstItemId(),
                                To = t.GetSecondItemId()
                            };
                            list.Add(tr);
                        }
                        scenarioTrack.Transitions = list;
                    }

                    scenarioTrack.Items.AddRange(effects);
                    tracks.Add(scenarioTrack);
                }

                scenarioUnit.Items.AddRange(tracks);

                // Mixings are keyed by the track's Id, the same Id given to the export track.
                scenarioUnit.TrackMixings = new Dictionary<int, MixingType>();

                foreach (var m in unit.TrackToMixingDictionary)
                {
                    scenarioUnit.TrackMixings.Add(m.Key.Id, (MixingType)m.Value);
                }

                prev = scenarioUnit;
                units.Add(scenarioUnit);
            }

            scenarioTask.Items.AddRange(units);
            scenarioTasks.Add(scenarioTask);
        }

        scenario.Items.AddRange(scenarioTasks);
        return scenario;
    }

    /// <summary>
    /// Collects the distinct ids of rasters set on the scenario, its tasks, units and tracks;
    /// rasters set only on effects are not included. ExportDmxStream passes the set to DmxScenario.
    /// </summary>
    private IEnumerable<int> GetUsedRasters(Scenario scenario)
    {
        HashSet<int> usedRasters = new();
        if (scenario.Raster is not null)
        {
            usedRasters.Add(scenario.Raster.Id);
        }

        foreach (var t in scenario.ScenarioTasks)
        {
            if (t.Raster is not null)
            {
                usedRasters.Add(t.Raster.Id);
            }

            foreach (var u in t.Entities)
            {
                if (u.Raster is not null)
                {
                    usedRasters.Add(u.Raster.Id);
                }

                foreach (var tr in u.Tracks)
                {
                    if (tr.Raster is not null)
                    {
                        usedRasters.Add(tr.Raster.Id);
                    }
                }
            }
        }

        return usedRasters;
    }

    /// <summary>
    /// Samples the scenario at fixed steps and writes {Name}.dmxs: first the header from
    /// DmxScenario, then, for each written tick, one buffer per universe in dmxScenario.Universes
    /// order. The step is 1000/fps ms in integer division, so 25 fps gives 40 and 30 fps gives 33,
    /// and fps 0 would throw DivideByZeroException. Ticks run from 0 up to but not including
    /// TotalTicks.
    /// </summary>
    private void ExportDmxStream(Scenario scenario, string path, List<Lamp>? lamps, CancellationToken token, int fps = 25)
    {
        var rasterIds = GetUsedRasters(scenario);
        var dmxScenario = new DmxScenario(scenario, _rasterManager, _addressingManager, lamps, rasterIds);
        var filename = Path.Combine(path, $"{scenario.Name}.dmxs");
        const int MS_IN_SEC = 1000;
        var msStep = MS_IN_SEC / fps;
        using BinaryWriter bw = new(File.Open(filename, FileMode.Create));

        var header = dmxScenario.GetHeader();
        bw.Write(header.ToArray());

        ScenarioFrame? lastFrame = null;
        for (long tick = 0; tick < scenario.TotalTicks; tick += msStep)
        {
            token.ThrowIfCancellationRequested();
            // When no frame exists at a tick, the last good frame is repeated. Ticks before the
            // first good frame write nothing, so the file can hold fewer samples than ticks.
            if (scenario.TryGetFrame(tick, out var frame) == false)
                frame = lastFrame;
            else
                lastFrame = frame;

            // Progress is sent only on whole-second ticks. At a 40 ms step that is every 25th
            // step, but at 33 ms only tick 0 and multiples of 33000, since 1000 is not a multiple
            // of 33.
            if (tick % MS_IN_SEC == 0)
            {
                var progress = (int)(100f * tick / scenario.TotalTicks);
                ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(60, new ScenarioProgressArgs()
                {
                    ScenarioName = scenario.Name,
                    Message = $"{progress}%",
                    Progress = progress
                }));
            }

            Dictionary<int, LightColor[]>? find = null;
            if (frame is not null)
            {
                find = frame.LampColorsMap;
            }
            else if (lastFrame is not null)
            {
                find = lastFrame.LampColorsMap;
            }

            if (find is not null)
            {
                // Every universe writes a buffer on every written tick, always in the same order.
                foreach (var uni in dmxScenario.Universes)
                {
                    var buff = uni.GetBuffer(find);
                    bw.Write(buff);
                }
            }
        }

        bw.Close();
    }

    /// <summary>
    /// Maps a model effect to its export counterpart by runtime type, copying the shared timing and
    /// dimming fields plus the type's own settings; colors pass through ToLightPlayerColor. Returns
    /// null for any other effect type, which ExportStructScenario then drops.
    /// </summary>
    private static Talneto.ControlX.Entities.Scenarios.Effects.Effect? GetLightPlayerEffect(AlbeDor.Model.Entities.Playing.Effects.Effect effect)
    {
        Talneto.ControlX.Entities.Scenarios.Effects.Effect GetEffect(AlbeDor.Model.Entities.Playing.Effects.Effect effect)
        {
            switch (effect)
            {
                case AlbeDor.Model.Entities.Playing.Effects.StaticColor col:
                    return new Talneto.ControlX.Entities.Scenarios.Effects.StaticColor()
                    {
                        Id = col.Id,
                        Name = col.DisplayName,
                        BackgroundColor = col.BackgroundColor.ToLightPlayerColor(),
                        Dimming = col.DimmingLevel,
                        Duration = col.TotalTicks,
                        Fade = col.FadeTime,
                        Rise = col.RiseTime,
                    };
                case AlbeDor.Model.Entities.Playing.Effects.Fill fill:
                    return new Talneto.ControlX.Entities.Scenarios.Effects.Fill()
                    {
                        Id = fill.Id,
                        Name = fill.DisplayName,
                        Dimming = fill.DimmingLevel,
                        Duration = fill.TotalTicks,
                        Fade = fill.FadeTime,
                        Rise = fill.RiseTime,

                        Angle = fill.Angle,
                        BackgroundColor = fill.BackgroundColor.ToLightPlayerColor(),
                        BlurFactor = fill.BlurFactor,
                        CompColor = fill.CompColor.ToLightPlayerColor(),
                        CyclicFadeTime = fill.CyclicFadeTime,
                        CyclicRiseTime = fill.CyclicRiseTime,
                        Direction = (Talneto.ControlX.Entities.Scenarios.Effects.Enums.InOutDirection)fill.Direction,
                        FillStyle = (Talneto.ControlX.Entities.Scenarios.Effects.Enums.FillStyles)fill.FillStyle,
                        Repeat = fill.Repeat,
                        IsRandomAngle = fill.IsRandomAngle,
                        IsRandomColor = fill.IsRandomColor,
                        IsRevertEven = fill.IsRevertEven,
                        Rotation = (Talneto.ControlX.Entities.Scenarios.Effects.Enums.Rotation)fill.Rotation,
                    };
                case AlbeDor.Model.Entities.Playing.Effects.Transit transit:
                    return new Talneto.ControlX.Entities.Scenarios.Effects.TransitionEffect()
                    {
                        Id = transit.Id,
                        Duration = transit.TotalTicks,
                        Name = transit.DisplayName,
                        Dimming = transit.DimmingLevel,
                        Rise = transit.RiseTime,
                        Fade = transit.FadeTime,
                        Repeat = transit.Repeat,
                        Speed = transit.Speed,
                        ColorStack = new List<CompositeColor>(transit.ColorStack.Select(c => c.ToLightPlayerColor())),
                    };
                case AlbeDor.Model.Entities.Playing.Effects.Gradient gradient:
                    return new Talneto.ControlX.Entities.Scenarios.Effects.GradientEffect()
                    {
                        ColorsPalette = new List<CompositeColor>(gradient.ColorsPalette.Select(c => c.ToLightPlayerColor())),
                        Id = gradient.Id,
                        Duration = gradient.TotalTicks,
                        Name = gradient.DisplayName,
                        Dimming = gradient.DimmingLevel,
                        Rise = gradient.RiseTime,
                        Fade = gradient.FadeTime,
                        Angle = gradient.Angle,
                        IsRandomAngle = gradient.IsRandomAngle,
                        Direction = (Talneto.ControlX.Entities.Scenarios.Effects.Enums.InOutDirection)gradient.Direction,
                        FillStyle = (Talneto.ControlX.Entities.Scenarios.Effects.Enums.FillStyles)gradient.FillStyle,
                        Rotation = (Talneto.ControlX.Entities.Scenarios.Effects.Enums.Rotation)gradient.Rotation,
                        Scale = gradient.Scale,
                        Speed = gradient.Speed,
                    };
                case AlbeDor.Model.Entities.Playing.Effects.Flash flash:
                    return new Talneto.ControlX.Entities.Scenarios.Effects.FlashEffect()
                    {
                        Id = flash.Id,
                        Name = flash.DisplayName,
                        Dimming = flash.DimmingLevel,
                        Duration = flash.TotalTicks,
                        Fade = flash.FadeTime,
                        Rise = flash.RiseTime,
                        BackgroundColor = flash.BackgroundColor.ToLightPlayerColor(),
                        CompColor = flash.CompColor.ToLightPlayerColor(),
                        CyclicFadeTime = flash.CyclicFadeTime,
                        CyclicRiseTime = flash.CyclicRiseTime,
                        IsRandomColor = flash.IsRandomColor,
                        Repeat = flash.Repeat,
                    };
                case AlbeDor.Model.Entities.Playing.Effects.Texture texture:
                    return new Talneto.ControlX.Entities.Scenarios.Effects.TextureEffect()
                    {
                        Id = texture.Id,
                        Name = texture.DisplayName,
                        Dimming = texture.DimmingLevel,
                        Duration = texture.TotalTicks,
                        Fade = texture.FadeTime,
                        Rise = texture.RiseTime,
                        IsFloatingAngle = texture.IsFloatingAngle,
                        IsStretched = texture.IsStretched,
                        Speed = texture.Speed,
                        Angle = texture.Angle,
                        FullFilePath = $"{Path.GetFileNameWithoutExtension(texture.FullFilePath)}_{texture.Id}{TEXTURE_EXT}",
                    };
                case AlbeDor.Model.Entities.Playing.Effects.Avi avi:
                    return new Talneto.ControlX.Entities.Scenarios.Effects.AviEffect()
                    {
                        Id = avi.Id,
                        Name = avi.DisplayName,
                        Dimming = avi.DimmingLevel,
                        Duration = avi.TotalTicks,
                        Fade = avi.FadeTime,
                        Rise = avi.RiseTime,
                        FitToRaster = avi.FitToRaster,
                        FromFrame = avi.FromFrame,
                        ToFrame = avi.ToFrame,
                        VideoDuration = avi.VideoDuration,
                        VideoHeight = avi.VideoHeight,
                        VideoWidth = avi.VideoWidth,
                        VideoMaxFrame = avi.VideoMaxFrame,
                        VideoRate = avi.VideoRate,
                    };
                // Shader effects are exported as AviEffect with only base fields and FitToRaster.
                // Their frames reach the archive as the .video file that CreateAviFile writes.
                case AlbeDor.Model.Entities.Playing.Effects.ShaderEffect shader:
                    return new Talneto.ControlX.Entities.Scenarios.Effects.AviEffect()
                    {
                        Id = shader.Id,
                        Name = shader.DisplayName,
                        Dimming = shader.DimmingLevel,
                        Duration = shader.TotalTicks,
                        Fade = shader.FadeTime,
                        Rise = shader.RiseTime,
                        FitToRaster = shader.FitToRaster,
                    };
                case AlbeDor.Model.Entities.Playing.Effects.Stars stars:
                    return new Talneto.ControlX.Entities.Scenarios.Effects.StarsEffect()
                    {
                        Id = stars.Id,
                        Name = stars.DisplayName,
                        Dimming = stars.DimmingLevel,
                        Duration = stars.TotalTicks,
                        Fade = stars.FadeTime,
                        Rise = stars.RiseTime,
                        Background = stars.Background.ToLightPlayerColor(),
                        Filling = stars.Filling,
                        IsColorMix = stars.IsColorMix,
                        LifeTime = stars.LifeTime,
                        Modulation = stars.Modulation,
                        ColorStack = stars.ColorStack.Select(c => c.ToLightPlayerColor()).ToList()
                    };
                case AlbeDor.Model.Entities.Playing.Effects.Flame flame:
                    return new Talneto.ControlX.Entities.Scenarios.Effects.FlameEffect()
                    {
                        Id = flame.Id,
                        Name = flame.DisplayName,
                        Dimming = flame.DimmingLevel,
                        Duration = flame.TotalTicks,
                        Fade = flame.FadeTime,
                        Rise = flame.RiseTime,
                        Floating = flame.Floating,
                        Height = flame.Height,
                        Speed = flame.Speed,
                        Stability = flame.Stability,
                        ColorList = flame.ColorStack.Get.Select(c => c.ToLightPlayerColor()).ToList()
                    };
                default:
                    return null;
            }
        }

        return GetEffect(effect);
    }

    /// <summary>
    /// Sums the entity counts of every track in every unit of every task; this is the total shown
    /// in progress captions.
    /// </summary>
    private int GetEffectsCount(Scenario scenario)
    {
        return scenario.ScenarioTasks
            .SelectMany(task => task.Entities, (task, unit) => new { task, unit })
            .SelectMany(a => a.unit.Tracks, (a, track) => track.Entities.Count).Sum();
    }

    /// <summary>
    /// Renders an effect frame by frame into a .video file, all little-endian. The layout is a
    /// 4-byte frame size in bytes, a 4-byte lamp-table size (lamp count × 8), then each lamp's
    /// 4-byte LampId and 4-byte point count, then one frame buffer per tick. Two lamps make a
    /// 24-byte header. Later frames carry no size of their own, so a reader takes the header's size
    /// for all of them.
    /// </summary>
    private void CreateAviFile(AlbeDor.Model.Entities.Playing.Effects.Effect avi, string filename, string scenario, string caption,
        int fps = 25, CancellationToken token = default)
    {
        const int MS_IN_SEC = 1000;
        var msStep = MS_IN_SEC / fps;
        bool headerWritten = false;
        byte[]? lastFrame = null;

        using BinaryWriter bw = new(File.Open(filename, FileMode.Create));
        // Unlike ExportDmxStream, the end tick is included. TotalTicks 1000 at 25 fps samples 0,
        // 40, …, 1000, which is 26 frames.
        for (long tick = 0; tick <= avi.TotalTicks; tick += msStep)
        {
            token.ThrowIfCancellationRequested();
            if (avi.TryGetFrame(tick, out var frame))
            {
                var progress = (int)(100f * tick / avi.TotalTicks);
                ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(60, new ScenarioProgressArgs()
                {
                    ScenarioName = scenario,
                    Message = $"'{avi.Name}' - {progress}% - {caption}",
                    Progress = progress
                }));

                var buff = frame.GetBytes();

                if (!headerWritten)
                {
                    Span<byte> span = new(new byte[8]);
                    BinaryPrimitives.WriteInt32LittleEndian(span, buff.Length);
                    BinaryPrimitives.WriteInt32LittleEndian(span[4..], frame.LampProjections.Count * 8);
                    bw.Write(span);
                    foreach (var proj in frame.LampProjections)
                    {
                        Span<byte> bufflamp = new byte[8];
                        BinaryPrimitives.WriteInt32LittleEndian(bufflamp, proj.LampId);
                        BinaryPrimitives.WriteInt32LittleEndian(bufflamp[4..], proj.Points.Count);
                        bw.Write(bufflamp);
                    }
                    headerWritten = true;
                }

                bw.Write(buff);
                lastFrame = buff;
            }
            else if (lastFrame is not null)
            {
                // A missing tick after the first frame repeats the last frame, keeping one frame
                // per step; ticks before the first frame are skipped.
                bw.Write(lastFrame);
            }
        }
        bw.Close();

        // A file that never got a frame has no header, so it is deleted and Save finds nothing to
        // copy for it.
        if (!headerWritten && File.Exists(filename))
        {
            File.Delete(filename);
        }
    }

    #endregion
}
