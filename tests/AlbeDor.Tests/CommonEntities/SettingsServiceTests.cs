/*
 * Each test sets the application settings path to its own temporary folder, and Dispose deletes
 * that folder, so files saved by one test never reach another. The tests cover three cases: saving
 * and reloading through a fresh service, an unregistered type that is neither found nor saved, and
 * project-located settings that follow ProjectSettingsPath.
 */
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Settings;
using Xunit;

namespace AlbeDor.Tests.CommonEntities;

public class SettingsServiceTests : IDisposable
{
    /// <summary>
    /// The "N" format gives a Guid without dashes, so each test instance gets a folder name of its
    /// own.
    /// </summary>
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "albedor-settings-" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        if (Directory.Exists(_folder))
        {
            Directory.Delete(_folder, true);
        }
    }

    private SettingsService CreateService() => new() { ApplicationSettingsPath = _folder };

    [Fact]
    public void ConverterSettings_ChangedAndSaved_AreLoadedBackWhenRegisteredAgain()
    {
        var service = CreateService();
        service.Register(SettingsType.Converter, new ConverterSettings(), nameof(ConverterSettings));
        var settings = (ConverterSettings)service.GetSettings(SettingsType.Converter);

        settings.FlipNormals.Value = true;
        settings.NormalSmoothingAngle.Value = 30;
        settings.PostConverterPreset.Value = PostConverterPresetTypes.ConvertToLeftHanded;
        Assert.True(settings.IsChanged);

        service.Save(SettingsType.Converter);
        Assert.False(settings.IsChanged);
        Assert.True(File.Exists(Path.Combine(_folder, "ConverterSettings.xml")));

        var reloaded = new ConverterSettings();
        // Registration alone loads the saved file: no load call follows, yet the values come back
        // and the loaded object counts as unchanged.
        CreateService().Register(SettingsType.Converter, reloaded, nameof(ConverterSettings));

        Assert.True(reloaded.FlipNormals.Value);
        Assert.Equal(30f, reloaded.NormalSmoothingAngle.Value);
        Assert.Equal(PostConverterPresetTypes.ConvertToLeftHanded, reloaded.PostConverterPreset.Value);
        Assert.False(reloaded.IsChanged);
    }

    [Fact]
    public void TypeNeverRegistered_IsNotFoundAndSavesNothing()
    {
        var service = CreateService();
        service.Register(SettingsType.Converter, new ConverterSettings(), nameof(ConverterSettings));

        Assert.False(service.IsRegister(SettingsType.ReportSettings));
        Assert.Null(service.GetSettings(SettingsType.ReportSettings));

        service.Save(SettingsType.ReportSettings);
        // Saving a type that was never registered must not even create the settings folder.
        Assert.False(Directory.Exists(_folder));
    }

    [Fact]
    public void ProjectSettings_FollowTheProjectPath_AndResetToDefaults()
    {
        var service = CreateService();
        var settings = new ConverterSettings { Location = SettingsLocation.Project };
        service.Register(SettingsType.Converter, settings, nameof(ConverterSettings));

        var projectA = Path.Combine(_folder, "A");
        // SaveAs stores the current values under project A. The change to 120 is then saved under
        // project B, so switching back to A reloads A's stored 66.
        service.SaveAs(SettingsLocation.Project, projectA);
        settings.NormalSmoothingAngle.Value = 120;
        service.ProjectSettingsPath = Path.Combine(_folder, "B");
        service.Save(SettingsType.Converter);

        service.ProjectSettingsPath = projectA;
        Assert.Equal(66f, settings.NormalSmoothingAngle.Value);

        settings.NormalSmoothingAngle.Value = 120;
        // The reset also brings the value back to 66, though the param was changed to 120.
        // SetAllSettingsAsUnchanged is still needed afterwards to clear IsChanged.
        service.ResetAllProjectSettings();
        Assert.Equal(66f, settings.NormalSmoothingAngle.Value);
        service.SetAllSettingsAsUnchanged();
        Assert.False(settings.IsChanged);
    }
}
