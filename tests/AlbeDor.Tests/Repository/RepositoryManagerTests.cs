/*
 * Writes lamp records through RepositoryDirectoryManager into XML catalogue files in a temporary
 * folder and reads them back through a second manager's cache. It also feeds
 * RepositoryLamp.FromXml hand-made elements and checks when ReplaceRepositoryItem swaps an item.
 * Every test instance gets its own folder name, and Dispose deletes the folder if anything was
 * written there.
 */
using System.Xml.Linq;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Enums.LampData;
using AlbeDor.Core.Services.RepositoryManager;
using AlbeDor.Core.Services.RepositoryManager.Manager;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Controls;
using Xunit;

namespace AlbeDor.Tests.Repository;

public class RepositoryManagerTests : IDisposable
{
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "albedor-repo-" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        // The FromXml and replace tests never save, so the folder may not exist.
        if (Directory.Exists(_folder))
        {
            Directory.Delete(_folder, true);
        }
    }

    private static RepositoryLamp CreateLamp(string name)
    {
        var lamp = RepositoryLamp.CreateDefaultRepositoryLamp();
        lamp.Name = name;
        return lamp;
    }

    [Fact]
    public void LampSavedToCatalogue_IsReadBackByIdAndByName()
    {
        var lamp = CreateLamp("Downlight 12W");
        lamp.ManufactureName = "Maker";
        lamp.MountingType = MountingTypes.Pendant;
        lamp.GlassType = GlassTypes.Frosted;
        lamp.LightFlux = 1234.5f;
        lamp.Angle1 = 30f;
        lamp.VoltageType = VoltageType.AC;
        lamp.IPType = IngressProtections.IP65;
        lamp.Images = new List<string> { "a.png", "b.png" };
        lamp.PrimitiveDataPath = Path.Combine("Cat", "lamp.lcez");

        // The lamp goes into a catalogue named by the first argument, under the folder set as
        // DbDirectoryPath.
        var writer = new RepositoryDirectoryManager { DbDirectoryPath = _folder };
        writer.AddObjectsToRepository("Catalogue.xml", lamp);
        writer.Save();

        var reader = new RepositoryDirectoryManager { DbDirectoryPath = _folder };
        // The cache filled here is what both lookups below read from.
        reader.FillCache();

        var byId = Assert.IsType<RepositoryLamp>(reader.GetRepositoryItemByIdFromCache(lamp.Id));
        // The lower-case name still finds the lamp, and both lookups return one cached instance.
        var byName = reader.GetRepositoryItem<RepositoryLamp>("downlight 12w");
        Assert.Same(byId, byName);
        Assert.Equal("Downlight 12W", byId.Name);
        Assert.Equal("Maker", byId.ManufactureName);
        // Properties left at the default lamp's values are compared with the written lamp rather
        // than with literals.
        Assert.Equal(lamp.ApplicationType, byId.ApplicationType);
        Assert.Equal(lamp.ControlType, byId.ControlType);
        Assert.Equal(lamp.LampKind, byId.LampKind);
        Assert.Equal(lamp.LightSurface, byId.LightSurface);
        // The view model shows the default surface as the Tube resource text.
        Assert.Equal(Resources.Tube, new RepositoryItemVM(byId).LightSurface);
        Assert.Equal(lamp.Shape, byId.Shape);
        Assert.Equal(MountingTypes.Pendant, byId.MountingType);
        Assert.Equal(GlassTypes.Frosted, byId.GlassType);
        Assert.Equal(1234.5f, byId.LightFlux);
        Assert.Equal(30f, byId.Angle1);
        Assert.Equal(VoltageType.AC, byId.VoltageType);
        Assert.Equal(IngressProtections.IP65, byId.IPType);
        Assert.Equal(new[] { "a.png", "b.png" }, byId.Images);
        Assert.Equal(lamp.PrimitiveDataPath, byId.PrimitiveDataPath);
        // ResourcesFolderPath is expected to be the folder the catalogue was read from.
        Assert.Equal(_folder, byId.ResourcesFolderPath);
        // Compared in the "s" format, which stops at whole seconds, so any finer part of the time
        // is not checked.
        Assert.Equal(lamp.DateAdded.ToString("s"), byId.DateAdded.ToString("s"));
        // An unknown Id gives null rather than throwing.
        Assert.Null(reader.GetRepositoryItemByIdFromCache(Guid.NewGuid()));
    }

    [Fact]
    public void FillCache_SkipsBrokenCatalogue_AndLoadsTheOthers()
    {
        var good = CreateLamp("Good");
        var writer = new RepositoryDirectoryManager { DbDirectoryPath = _folder };
        writer.AddObjectsToRepository("Good.xml", good);
        writer.AddObjectsToRepository("Broken.xml", CreateLamp("Broken"));
        writer.Save();

        // An unknown name stops the load of that whole file (Enum.Parse throws).
        var brokenPath = Path.Combine(_folder, "Broken.xml");
        var broken = XDocument.Load(brokenPath);
        // Overwrites the stored ApplicationType value with a name that the enum lacks.
        broken.Descendants("param").Single(x => (string)x.Attribute("name") == "ApplicationType").SetAttributeValue("value", "Nowhere");
        broken.Save(brokenPath);

        var reader = new RepositoryDirectoryManager { DbDirectoryPath = _folder };
        reader.FillCache();

        // Only the good file's lamp is loaded, and the error in the broken file does not stop the
        // other file from being read.
        Assert.Equal("Good", Assert.Single(reader.GetRepositoryItems<RepositoryLamp>()).Name);
        Assert.Same(reader.GetRepositoryItemByIdFromCache(good.Id), reader.GetRepositoryItem<RepositoryLamp>("good"));
    }

    [Fact]
    public void FromXml_ReadsOlderIdParameters_AndFallsBackOnUnknownNames()
    {
        XElement Param(string name, string value) => new("param", new XAttribute("name", name), new XAttribute("value", value));

        var lamp = new RepositoryLamp();
        // An element in the older form, with Id-style parameters and lower-case or unknown names,
        // which FromXml still accepts.
        lamp.FromXml(new XElement("RepositoryLamp",
            Param("Id", Guid.Empty.ToString()),
            Param("FormFactorId", "2"),
            Param("LightTypeId", "1"),
            Param("GlassTypeId", "257"),
            Param("LightSurface", "point"),
            Param("ApplicationType", "indoor"),
            Param("Images", "a;;b")));

        Assert.Equal((LampShape)2, lamp.Shape);
        Assert.Equal(EmissionTypes.DirectView, lamp.EmissionType);
        Assert.Equal(GlassTypes.Matte, lamp.GlassType);
        Assert.Equal(LightSurfaces.Tube, lamp.LightSurface);
        Assert.Equal(LampApplicationTypes.Indoor, lamp.ApplicationType);
        // Splitting Images on semicolons keeps the empty entry between the two separators.
        Assert.Equal(new[] { "a", "", "b" }, lamp.Images);

        // The same lamp is read again with a current Shape parameter, and the number is taken as
        // the enum's value.
        lamp.FromXml(new XElement("RepositoryLamp", Param("Shape", "2")));
        Assert.Equal(LampShape.Square, lamp.Shape);
    }

    [Fact]
    public void ReplaceRepositoryItem_ReplacesOnlyWithNewerItem()
    {
        var current = CreateLamp("Lamp");
        var manager = new RepositoryDirectoryManager { DbDirectoryPath = _folder };
        manager.AddObjectsToRepository("Catalogue.xml", current);

        var older = (RepositoryLamp)current.Clone();
        older.DateAdded = current.DateAdded.AddDays(-1);
        manager.ReplaceRepositoryItem(current, older);
        // An item dated a day earlier leaves the cached one in place.
        Assert.Same(current, manager.GetRepositoryItemByIdFromCache(current.Id));

        var newer = (RepositoryLamp)current.Clone();
        newer.DateAdded = current.DateAdded.AddDays(1);
        manager.ReplaceRepositoryItem(current, newer);
        Assert.Same(newer, manager.GetRepositoryItemByIdFromCache(current.Id));
        // A later date replaces it under the same Id instead of adding a second lamp.
        Assert.Same(newer, Assert.Single(manager.GetRepositoryItems<RepositoryLamp>()));
    }
}
