/*
 * Sets the shown width of a raster turned by 90 degrees and checks that only the model's height
 * changes.
 */
using AlbeDor.Core.Services.VersionControlEx;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Tests.Model.Projects;
using AlbeDor.ViewModel.PropertyGridItems;
using Xunit;

namespace AlbeDor.Tests.ViewModel;

/// <summary>
/// The raster's property panel: width and height as shown, recorded through the history.
/// </summary>
[Collection(nameof(HistoryCommandBuilder))]
public class RasterVMTests
{
    [Fact]
    public void WidthOfAQuarterTurnedRaster_ChangesOnlyTheModelHeight()
    {
        var scenarios = new ScenarioManager(new VersionControlManager(), null);
        // The history has to exist before the panel records its change, even though the returned
        // room is not needed.
        TimelineRoom.WithHistory(scenarios, ServiceDouble.Create<IProjectManager>());
        // At 90°, the shown width is the model's DimensionY, so setting 5 turns (3, 2) into (3,
        // 5).
        var raster = new Raster { Id = 1, Name = "Grid", DimensionX = 3, DimensionY = 2, Angle = 90 };
        var panel = new RasterVM<Raster>(raster, new RasterManager(new VersionControlManager()));

        panel.DimensionX = 5;

        Assert.Equal((3, 5), (raster.DimensionX, raster.DimensionY));
    }
}
