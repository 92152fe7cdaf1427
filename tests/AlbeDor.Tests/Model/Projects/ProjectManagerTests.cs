/*
 * Checks that the project manager's cleanup of unused repository items keeps a photometry file
 * that a lamp passed in as used still refers to. The manager is built with real settings and a
 * logical tree service double, and gets null for its other dependencies.
 */
using AlbeDor.CommonEntities;
using AlbeDor.Core.Services.RepositoryManager.Manager;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Serialization;
using Xunit;

namespace AlbeDor.Tests.Model.Projects;

public class ProjectManagerTests
{
    [Fact]
    public void DeletingUnusedRepositoryItems_KeepsThePhotometryOfLampsInTheScene()
    {
        var folder = TestFolders.NewFolder();
        Directory.CreateDirectory(Path.Combine(folder, "Photometry"));
        var iesFile = Path.Combine(folder, "Photometry", "spot.ies");
        File.WriteAllText(iesFile, "IESNA:LM-63-2002");
        var manager = new ProjectManager(null!, ServiceDouble.Create<ILogicalTreeService>(), null!, null!, null!, null!, null!, null!, null!, new SettingsService());
        // The IES path is relative to the project folder, so it points at the file written above
        // under folder/Photometry/spot.ies.
        var lamp = new LCLamp { Id = 1, Name = "Spot", IesRelativeFilePath = Path.Combine("Photometry", "spot.ies") };

        // The lamp list is what counts as used, so the file it names must stay on disk.
        manager.DeleteUnusedRepositoryItems([lamp], folder, new JsonFileRepositoryManager(new JsonSerializationManager()));

        Assert.True(File.Exists(iesFile));
    }
}
