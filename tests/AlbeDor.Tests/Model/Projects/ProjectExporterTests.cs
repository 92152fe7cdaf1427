/*
 * Exports projects to the controller's .cxp package with ProjectExporter, unzips it and reads the
 * content.json inside back through AlbeDorProject.Load. The first test hands Save a ready
 * AlbeDorProject. The other two go through ExportCurrentProject on an exporter from ExporterOf.
 * One exports a scenario by name, and the other expects a failing scenario to cancel the export
 * and leave no package.
 */
using System.IO.Compression;
using System.Runtime.CompilerServices;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Core.Services.VersionControlEx;
using AlbeDor.Engine3D.Core;
using AlbeDor.Model.Entities;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.ExportProjects;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Tests.Model.Playing;
using Talneto.ControlX.Entities.CompositeColors;
using Talneto.ControlX.Entities.ImportProjects;
using Talneto.ControlX.Entities.Lamps;
using Talneto.ControlX.Entities.Rasters;
using Talneto.ControlX.Entities.Scenarios;
using Xunit;
using StaticColor = Talneto.ControlX.Entities.Scenarios.Effects.StaticColor;

namespace AlbeDor.Tests.Model.Projects;

/// <summary>
/// The controller package as ProjectExporter.Save writes it, read back by the controller's
/// AlbeDorProject.Load. (ExportCurrentProject builds the package from the scene manager, whose
/// engine needs a Direct3D 11 device; the first test gives the package, the others export an
/// empty scene.)
/// </summary>
public class ProjectExporterTests
{
    [Fact]
    public void ExportedPackage_IsReadBackByTheController()
    {
        var folder = TestFolders.NewFolder();
        var versionControl = new VersionControlManager();
        // Collaborators come in as ServiceDouble doubles or null. The RasterManager and the
        // ScenarioManager share one VersionControlManager.
        var exporter = new ProjectExporter(ServiceDouble.Create<IProjectManager>(), new RasterManager(versionControl),
            ServiceDouble.Create<ILogicalTreeService>(), null, new ScenarioManager(versionControl, null));
        // One pixel with three colour codes, placed on raster 3, the id that the scenario points
        // to through RasterId.
        var lamp = new Lamp { Id = 7, PixelsCount = 1, ColorCodes = [ColorCodes.Red, ColorCodes.Green, ColorCodes.WarmWhite] };
        var raster = new Raster { Id = 3, Name = "Facade" };
        raster.AddLamp(lamp, [new CxPoint { X = 0, Y = 0 }]);
        var scenario = new Scenario { Id = 11, Name = "Evening", RasterId = 3, Items = [new StaticColor { Id = 12, Duration = 1000 }] };
        var project = new AlbeDorProject
        {
            ProjectInfo = new AlbeDorProjectInfo { Title = "Bridge", Fps = 30 },
            Lamps = [lamp],
            Rasters = [raster],
            Scenarios = [scenario],
        };
        var fileName = Path.Combine(folder, "Bridge.cxp");

        // Save takes the target file, the project, a second fresh folder and an argument naming
        // the same file. The result is a zip archive, since ZipFile extracts it.
        exporter.Save(fileName, project, TestFolders.NewFolder(), new ExportProjectArgument { Filename = fileName });
        ZipFile.ExtractToDirectory(fileName, Path.Combine(folder, "Bridge"));
        var loaded = AlbeDorProject.Load(Path.Combine(folder, "Bridge", "content.json"));

        Assert.Equal(("Bridge", 30), (loaded.ProjectInfo.Title, loaded.ProjectInfo.Fps));
        Assert.Equal(lamp.ColorCodes, Assert.Single(loaded.Lamps).ColorCodes);
        var loadedScenario = Assert.Single(loaded.Scenarios);
        Assert.Equal("Evening", loadedScenario.Name);
        // Load binds the scenario's RasterId 3 to the loaded raster object itself, and that
        // raster's only lamp keeps Id 7.
        Assert.Same(Assert.Single(loaded.Rasters), loadedScenario.Raster);
        Assert.Equal(7, Assert.Single(loadedScenario.Raster.Lamps).Id);
    }

    [Fact]
    public void ExportCurrentProject_WithoutProgressHandler_ExportsTheScenario()
    {
        var scenarios = new ScenarioManager(new VersionControlManager(), null);
        // A scenario holding one static colour at time 0, built by the helper in
        // ScenarioFrameTests and added to the manager before the export.
        var (scenario, _) = ScenarioFrameTests.BuildScenario((new AlbeDor.Model.Entities.Playing.Effects.StaticColor { Id = 10 }, 0));
        scenarios.AddObjects(scenario);
        var folder = TestFolders.NewFolder();
        var fileName = Path.Combine(folder, "Bridge.cxp");

        // The argument sets only the file name and the one scenario to export, leaving the
        // progress handler unset.
        ExporterOf(scenarios).ExportCurrentProject(new ExportProjectArgument { Filename = fileName, Scenarios = [new ScenarioExportItem { ScenarioName = scenario.Name }] });
        ZipFile.ExtractToDirectory(fileName, Path.Combine(folder, "Bridge"));

        Assert.Equal(scenario.Name, Assert.Single(AlbeDorProject.Load(Path.Combine(folder, "Bridge", "content.json")).Scenarios).Name);
    }

    [Fact]
    public void ExportCurrentProject_ScenarioThatCannotBeWritten_FailsTheExport()
    {
        var scenarios = new ScenarioManager(new VersionControlManager(), null);
        var scenario = scenarios.CreateDefaultScenario();
        // The name holds "/", a path separator, and the scenario is requested as a DMX stream. The
        // export is expected to throw OperationCanceledException and leave no file at Filename.
        scenario.Name = "Day/Night";
        scenarios.AddObjects(scenario);
        var argument = new ExportProjectArgument
        {
            Filename = Path.Combine(TestFolders.NewFolder(), "Bridge.cxp"),
            Scenarios = [new ScenarioExportItem { ScenarioName = "Day/Night", ExportAsDmxStream = true }],
        };

        Assert.Throws<OperationCanceledException>(() => ExporterOf(scenarios).ExportCurrentProject(argument));
        Assert.False(File.Exists(argument.Filename));
    }

    /// <summary>
    /// An exporter over an empty scene, addressing and project. The scene's engine is left
    /// uninitialized, as a real one needs Direct3D 11 and the export draws nothing.
    /// </summary>
    private static ProjectExporter ExporterOf(ScenarioManager scenarios)
    {
        // SceneManager gets the uninitialized engine, null as its second argument and a settings
        // double. The logical tree double below is built around this scene.
        var scene = new SceneManager((Engine)RuntimeHelpers.GetUninitializedObject(typeof(Engine)), null, ServiceDouble.Create<ISettingsService>());
        // The project manager double wraps a new, empty Project, and the addressing manager is a
        // bare double.
        return new ProjectExporter(ServiceDouble.Create<IProjectManager>(new Project()), new RasterManager(new VersionControlManager()),
            ServiceDouble.Create<ILogicalTreeService>(scene), ServiceDouble.Create<IAddressingManager>(), scenarios);
    }
}
