/*
 * Loads a project from a JSON file, together with the info.json beside it and the Scenarios,
 * Videos, Textures and Devices folders next to it, then links the loaded pieces to each other.
 * Load reads info.json first, and if its ModelVersion is newer than this code supports, it returns
 * a project that holds only that info. Otherwise it reads the project file, collects scenarios
 * from *.json and *.dmxs files, builds video buffers and reads devices. It then binds rasters,
 * textures, video buffers and lamp footprints. SaveDevices and UpdateProject write into the
 * project directory that Load records, and UpdateProject copies files in from another folder laid
 * out the same way.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Talneto.ControlX.Entities.Devices;
using Talneto.ControlX.Entities.Exceptions;
using Talneto.ControlX.Entities.Lamps;
using Talneto.ControlX.Entities.Rasters;
using Talneto.ControlX.Entities.Scenarios;
using Talneto.ControlX.Entities.Scenarios.Effects;
using Talneto.ControlX.Entities.Universes;

namespace Talneto.ControlX.Entities.ImportProjects;

/// <summary>
/// Ligth Cad Project
/// </summary>
public class AlbeDorProject
{
    /// <summary>
    /// These subfolder names are resolved against the project file's folder, and UpdateProject
    /// expects the same names in the source folder it is given.
    /// </summary>
    private const string scenario_dir = "Scenarios";
    private const string cache_dir = "Cache";
    private const string videos_dir = "Videos";
    private const string textures_dir = "Textures";

    private const string devices_dir = "Devices";

    private const string VIDEO_EXT = ".video";
    private const string TEXTURE_EXT = ".texture";
    private const string DEVICES_FILENAME = "devices.json";

    /// <summary>
    /// Shared by every load and save. ReferenceHandler.Preserve writes an object referenced from
    /// several places once and restores it as one shared instance.
    /// </summary>
    static JsonSerializerOptions _options;
    /// <summary>
    /// Only Load sets this, from the project file's folder, and every later path in SaveDevices and
    /// UpdateProject is built from it.
    /// </summary>
    private string _projectDirectory = string.Empty;

    static AlbeDorProject()
    {
        // IncludeFields makes public fields serialize along with properties, and type metadata
        // comes from ControlXEntitiesSerializerContext.
        _options = new JsonSerializerOptions
        {
            WriteIndented = false,
            IncludeFields = true,
            TypeInfoResolver = new ControlXEntitiesSerializerContext()
        };
        _options.ReferenceHandler = ReferenceHandler.Preserve;
    }

    /// <summary>
    /// Kept out of the project file JSON. Load assigns it from info.json.
    /// </summary>
    [JsonIgnore]
    public AlbeDorProjectInfo ProjectInfo { get; set; } = new AlbeDorProjectInfo();

    /// <summary>
    /// Rasters
    /// </summary>
    public List<Raster> Rasters { get; set; } = [];

    /// <summary>
    /// After loading, lamps are grouped into Universes by matching UId in BindFootprint.
    /// </summary>
    public List<Lamp> Lamps { get; set; } = [];

    /// <summary>
    /// Not stored in the project file; Load fills this list from the Scenarios folder, one scenario
    /// per file.
    /// </summary>
    [JsonIgnore]
    public List<Scenario> Scenarios { get; set; } = [];

    /// <summary>
    /// Load rebuilds each universe's Footprint from Lamps that have the same UId.
    /// </summary>
    public List<Universe> Universes { get; set; } = [];

    /// <summary>
    /// Stored in Devices/devices.json instead: Load reads that file and SaveDevices writes it.
    /// </summary>
    [JsonIgnore]
    public List<ArtNetDevice> Devices { get; set; } = [];

    /// <summary>
    /// Save devices to devices.json in the project directory
    /// </summary>
    public void SaveDevices(IReadOnlyList<ArtNetDevice> devices)
    {
        // _projectDirectory is empty unless this instance came from Load, so the path is then
        // relative to the working directory. A missing Devices folder is created, and any
        // existing file is overwritten.
        CreateIfNotExist(Path.Combine(_projectDirectory, devices_dir));
        string filePath = Path.Combine(_projectDirectory, devices_dir, DEVICES_FILENAME);
        // This writes the list passed in, not the Devices property, which this method leaves
        // unchanged.
        string json = JsonSerializer.Serialize(devices, _options);

        using (StreamWriter writer = new StreamWriter(filePath, append: false))
        {
            writer.Write(json);
        }
    }

    /// <summary>
    /// Получить все эффекты
    /// </summary>
    public IEnumerable<Effect> GetEffects()
    {
        // Returns only the effects found inside each scenario tree, never the scenarios
        // themselves.
        return Scenarios.SelectMany(x => GetEffects(x));
    }

    /// <summary>
    /// Walks item.Items depth first: an Effect is collected and its own Items are not searched,
    /// while any other item is descended into. For example, scenario → group → [A, B] yields A and
    /// B. Each recursion level builds a new list.
    /// </summary>
    public IEnumerable<Effect> GetEffects(ScenarioItem item)
    {
        var result = new List<Effect>();

        foreach (var subitem in item.Items)
        {
            if (subitem is Effect effect)
            {
                result.Add(effect);
            }
            else
            {
                result.AddRange(GetEffects(subitem));
            }
        }

        return result;
    }

    /// <summary>
    /// Copies scenario (*.json, *.dmxs), video and texture files from dirPath's subfolders into the
    /// same subfolders of the project directory, overwriting files that have the same name. A
    /// missing source folder is skipped. Destination folders are not created here, so they must
    /// already exist.
    /// </summary>
    private void UpdateScenarios(string dirPath)
    {
        string scenariosDirPath = Path.Combine(dirPath, scenario_dir);
        string videosDirPath = Path.Combine(dirPath, videos_dir);
        string texturesDirPath = Path.Combine(dirPath, textures_dir);

        if (Directory.Exists(scenariosDirPath))
        {
            // Union drops any path that appears in both lists.
            var files = Directory.GetFiles(scenariosDirPath, "*.json").Union(Directory.GetFiles(scenariosDirPath, "*.dmxs"));
            string destDir = Path.Combine(_projectDirectory, scenario_dir);

            foreach (var file in files)
            {
                string destFilePath = Path.Combine(destDir, Path.GetFileName(file));
                File.Copy(file, destFilePath, true);
            }
        }

        if (Directory.Exists(videosDirPath))
        {
            var files = Directory.GetFiles(videosDirPath, "*" + VIDEO_EXT);
            string destDir = Path.Combine(_projectDirectory, videos_dir);

            foreach (var file in files)
            {
                string destFilePath = Path.Combine(destDir, Path.GetFileName(file));
                File.Copy(file, destFilePath, true);
            }
        }

        if (Directory.Exists(texturesDirPath))
        {
            var files = Directory.GetFiles(texturesDirPath, "*" + TEXTURE_EXT);
            string destDir = Path.Combine(_projectDirectory, textures_dir);

            foreach (var file in files)
            {
                string destFilePath = Path.Combine(destDir, Path.GetFileName(file));
                File.Copy(file, destFilePath, true);
            }
        }
    }

    /// <summary>
    /// Copies only devices.json, and unlike the scenario copy it creates the destination folder
    /// first.
    /// </summary>
    private void UpdateDevices(string dirPath)
    {
        string devicesFilePath = Path.Combine(dirPath, devices_dir, DEVICES_FILENAME);

        if (File.Exists(devicesFilePath))
        {
            CreateIfNotExist(Path.Combine(_projectDirectory, devices_dir));
            string destFilePath = Path.Combine(_projectDirectory, devices_dir, DEVICES_FILENAME);
            File.Copy(devicesFilePath, destFilePath, overwrite: true);
        }
    }

    /// <summary>
    /// This only copies files on disk; Scenarios, Devices and buffers already in memory are not
    /// reloaded, so call Load again to pick up the changes.
    /// </summary>
    public void UpdateProject(string dirPath)
    {
        UpdateScenarios(dirPath);
        UpdateDevices(dirPath);
    }

    public void AddStaticScenario(string name)
    {
        // Takes the highest existing scenario Id, or 1 when the list is null or empty. For
        // example, ids 3 and 7 give 7, so the new scenario gets Id 4103 and its effect gets Id
        // 8199.
        int lastScenarioId = Scenarios != null && Scenarios.Count > 0 ? Scenarios.Select(s => s.Id).OrderBy(s => s).LastOrDefault() : 1;

        var scen = new Scenario
        {
            Id = 4096 + lastScenarioId,
            Name = name,
            Dimming = 1f,
            SignalLevel = 1f,
            StartAt = 0
        };

        // The single StaticColor effect has Duration 10000, starts at 0, shares the scenario's
        // name and points back to the scenario through Parent.
        var effect = new StaticColor
        {
            Id = 512 * 16 + lastScenarioId,
            Name = name,
            Duration = 10000,
            Parent = scen,
            Dimming = 1f,
            StartAt = 0,
            BackgroundColor = CompositeColors.CompositeColor.MagentaColor
        };

        scen.Items.Add(effect);

        Scenarios?.Add(scen);
    }

    /// <summary>
    /// A null or empty path is ignored and an existing folder is left as it is; errors during
    /// creation reach the caller.
    /// </summary>
    private static void CreateIfNotExist(string directory)
    {
        if (string.IsNullOrEmpty(directory))
        {
            return;
        }
        if (Directory.Exists(directory))
        {
            return;
        }
        try
        {
            Directory.CreateDirectory(directory);
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Throws ArgumentException for an empty name, a missing file or a file path with no directory
    /// part. Throws LoadProjectException when info.json is absent or unreadable, or when the
    /// project JSON deserializes to null.
    /// </summary>
    public static AlbeDorProject Load(string filename)
    {
        try
        {
            if (string.IsNullOrEmpty(filename)
                || !File.Exists(filename))
            {
                throw new ArgumentException("Filename empty or file [" + filename + "] not found.");
            }

            // подргружаем информацию о проекте

            var paramsFileName = Path.Combine(Path.GetDirectoryName(filename) ?? "", "info.json");
            // info.json is looked up in the same folder as the project file.
            if (!File.Exists(paramsFileName))
            {
                throw new LoadProjectException("Can't deserialize project " + filename);
            }

            var info = JsonSerializer.Deserialize(File.ReadAllText(paramsFileName), typeof(AlbeDorProjectInfo), _options) as AlbeDorProjectInfo;

            if (info == null)
            {
                throw new LoadProjectException("Can't deserialize project " + filename);
            }

            // For example, ModelVersion 2 against MODEL_VERSION 1 stops here. The project file is
            // not parsed, the lists stay empty, and the Fps fallback and all binding are skipped.
            if (info.ModelVersion > AlbeDorProjectInfo.MODEL_VERSION)
            {
                return new AlbeDorProject()
                {
                    ProjectInfo = info
                };
            }

            // подгружаем проект

            using var streamReader = new StreamReader(filename);
            var albeDorProject = JsonSerializer.Deserialize(streamReader.ReadToEnd(), typeof(AlbeDorProject), _options) as AlbeDorProject;

            if (albeDorProject == null)
            {
                throw new LoadProjectException("Can't deserialize project " + filename);
            }

            albeDorProject.ProjectInfo = info;

            // Before the scenarios and AVI buffers below, which are set up with this Fps.
            if (albeDorProject.ProjectInfo.Fps == 0)
            {
                albeDorProject.ProjectInfo.Fps = 25;
            }

            // A bare file name such as project.json gives an empty directory and is rejected
            // below. The folder reads that follow and SaveDevices both depend on this directory.
            albeDorProject._projectDirectory = Path.GetDirectoryName(filename) ?? string.Empty;
            if (string.IsNullOrEmpty(albeDorProject._projectDirectory))
            {
                throw new ArgumentException("Invalid structure project. Filename - [" + filename + "]");
            }

            // Scenarios

            string dirScenario = Path.Combine(albeDorProject._projectDirectory, scenario_dir);

            List<Scenario> scenarios = [];

            if (Directory.Exists(dirScenario))
            {
                // Each JSON file must hold one Scenario. A file that fails to parse ends the whole
                // load, while one that parses to null is skipped.
                var jsons = Directory.GetFiles(dirScenario, "*.json");
                foreach (var file in jsons)
                {
                    try
                    {
                        using StreamReader sr = new StreamReader(file);
                        if (JsonSerializer.Deserialize(sr.ReadToEnd(), typeof(Scenario), _options) is Scenario scenario)
                        {
                            scenarios.Add(scenario);
                        }
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }

                // DmxScenario.Initialize reads each DMX scenario file, and any error it raises
                // also ends the load.
                var dmxs = Directory.GetFiles(dirScenario, "*.dmxs");
                foreach (var file in dmxs)
                {
                    try
                    {
                        var dmxScenario = new DmxScenario();
                        // Uses Fps after the 0 → 25 fallback above.
                        dmxScenario.Initialize(file, albeDorProject.ProjectInfo.Fps);

                        scenarios.Add(dmxScenario);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
            }

            // Avi

            string dirVideos = Path.Combine(albeDorProject._projectDirectory, videos_dir);

            List<BufferAviEffect> buffers = [];

            if (Directory.Exists(dirVideos))
            {
                // Only files named avi_<id>.video are taken.
                var videos = Directory.GetFiles(dirVideos, "avi_*" + VIDEO_EXT);
                foreach (var file in videos)
                {
                    try
                    {
                        var name = Path.GetFileNameWithoutExtension(file);
                        // Characters 4 to 8 of the name form the id, so avi_00012 gives 00012 and
                        // Id 12. A name shorter than nine characters throws in the slice, and that
                        // file is left out, just like a file whose id does not parse.
                        var sid = name[4..9];
                        if (!string.IsNullOrEmpty(sid) && int.TryParse(sid, out var id))
                        {
                            // BindAvi matches each buffer to an AviEffect through this Id.
                            buffers.Add(new BufferAviEffect(file) { Id = id, Fps = albeDorProject.ProjectInfo.Fps });
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // Devices (artnet)

            string devicesFilePath = Path.Combine(albeDorProject._projectDirectory, devices_dir, DEVICES_FILENAME);
            if (File.Exists(devicesFilePath))
            {
                using var streamReaderDevices = new StreamReader(devicesFilePath);
                // A file that contains only null leaves Devices empty, and invalid JSON throws out
                // of Load.
                var devices = JsonSerializer.Deserialize(streamReaderDevices.ReadToEnd(), typeof(List<ArtNetDevice>), _options) as List<ArtNetDevice>;
                albeDorProject.Devices = devices ?? [];
            }

            // привязывание данных

            if (albeDorProject != null)
            {
                // Scenarios has to be assigned before the binders run, because they all walk
                // project.Scenarios or GetEffects.
                albeDorProject.Scenarios = scenarios;

                BindRasters(albeDorProject);
                BindTextures(albeDorProject);
                BindAvi(albeDorProject, buffers);
                BindFootprint(albeDorProject.Universes, albeDorProject.Lamps);
            }

            return albeDorProject;
        }
        catch (Exception)
        {
            throw;
        }
    }

    private static void BindRasters(AlbeDorProject project)
    {
        foreach (var scen in project.Scenarios)
        {
            BindRastersCore(scen, project.Rasters);
        }
    }

    /// <summary>
    /// Recurses through every item, effects included, and resolves RasterId to the Raster that has
    /// that Id. A RasterId of 0 leaves Raster untouched, while an id with no match sets Raster to
    /// null.
    /// </summary>
    private static void BindRastersCore(ScenarioItem item, IEnumerable<Raster> rasters)
    {
        if (item.RasterId != 0)
        {
            item.Raster = rasters.FirstOrDefault(x => x.Id == item.RasterId);
        }

        foreach (var fragment in item.Items)
        {
            BindRastersCore(fragment, rasters);
        }
    }

    private static void BindTextures(AlbeDorProject project)
    {
        // Every TextureEffect in the scenario trees is handed the Textures folder path to load its
        // own buffer from.
        string dirTextures = Path.Combine(project._projectDirectory, textures_dir);

        foreach (var effect in project.GetEffects().OfType<TextureEffect>())
        {
            effect.InitTextureBufferFromFile(dirTextures);
        }
    }

    private static void BindAvi(AlbeDorProject project, List<BufferAviEffect> buffers)
    {
        // With no buffers loaded, each AviEffect keeps its current Buffer. Otherwise every
        // AviEffect gets the buffer with its Id, or null when none matches.
        if (buffers.Count > 0)
        {
            foreach (var avi in project.GetEffects().OfType<AviEffect>())
            {
                avi.Buffer = buffers.FirstOrDefault(x => x.Id == avi.Id);
            }
        }
    }

    /// <summary>
    /// Replaces each universe's Footprint with a new list of the lamps that share its UId. A lamp
    /// whose UId matches no universe appears in no footprint, and a universe with no matching lamps
    /// gets an empty list.
    /// </summary>
    private static void BindFootprint(List<Universe> universes, List<Lamp> lamps)
    {
        foreach (var universe in universes)
        {
            universe.Footprint = lamps.Where(lamp => lamp.UId == universe.UId).ToList();
        }
    }
}
