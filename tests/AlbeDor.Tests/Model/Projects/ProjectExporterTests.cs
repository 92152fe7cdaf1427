using System.IO.Compression;
using AlbeDor.Core.Services.VersionControlEx;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.ExportProjects;
using AlbeDor.Model.Services.ProjectManager;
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
/// engine needs a Direct3D 11 device; here the package is given.)
/// </summary>
public class ProjectExporterTests
{
    [Fact]
    public void ExportedPackage_IsReadBackByTheController()
    {
        var folder = TestFolders.NewFolder();
        var versionControl = new VersionControlManager();
        // Save writes the project it is given; nothing in this package comes from a scene.
        var exporter = new ProjectExporter(ServiceDouble.Create<IProjectManager>(), new RasterManager(versionControl),
            ServiceDouble.Create<ILogicalTreeService>(), null, new ScenarioManager(versionControl, null));
        var lamp = new Lamp { Id = 7, PixelsCount = 1, ColorCodes = [ColorCodes.Red, ColorCodes.Green, ColorCodes.WarmWhite] };
        var raster = new Raster { Id = 3, Name = "Facade" };
        raster.AddLamp(lamp, [new CxPoint { X = 0, Y = 0 }]);
        // RasterId 3 points at the raster above, and the loader has to turn it into a reference.
        var scenario = new Scenario { Id = 11, Name = "Evening", RasterId = 3, Items = [new StaticColor { Id = 12, Duration = 1000 }] };
        var project = new AlbeDorProject
        {
            ProjectInfo = new AlbeDorProjectInfo { Title = "Bridge", Fps = 30 },
            Lamps = [lamp],
            Rasters = [raster],
            Scenarios = [scenario],
        };
        var fileName = Path.Combine(folder, "Bridge.cxp");

        exporter.Save(fileName, project, TestFolders.NewFolder(), new ExportProjectArgument { Filename = fileName });
        // The .cxp file is a zip archive, and the controller reads content.json at its root.
        ZipFile.ExtractToDirectory(fileName, Path.Combine(folder, "Bridge"));
        var loaded = AlbeDorProject.Load(Path.Combine(folder, "Bridge", "content.json"));

        Assert.Equal(("Bridge", 30), (loaded.ProjectInfo.Title, loaded.ProjectInfo.Fps));
        Assert.Equal(lamp.ColorCodes, Assert.Single(loaded.Lamps).ColorCodes);
        var loadedScenario = Assert.Single(loaded.Scenarios);
        Assert.Equal("Evening", loadedScenario.Name);
        // The scenario must hold the same loaded raster instance, not a second copy built for it.
        Assert.Same(Assert.Single(loaded.Rasters), loadedScenario.Raster);
        Assert.Equal(7, Assert.Single(loadedScenario.Raster.Lamps).Id);
    }
}
