/*
 * Registers seven kinds of settings with a settings service whose path points at a fresh temporary
 * folder. It then builds a settings page for each kind, plus a transformation page, and collects
 * every enum parameter the pages expose. The layout enum parameter must list its enum's names in
 * declaration order. Every enum parameter must offer exactly as many items as its enum has names.
 * Dispose removes the folder.
 */
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Settings;
using AlbeDor.Engine3D.CameraManagement.Settings;
using AlbeDor.Engine3D.Core.Settings;
using AlbeDor.Model.Settings;
using AlbeDor.ViewModel.DialogWindows.Settings;
using AlbeDor.ViewModel.ParamVM;
using Xunit;

namespace AlbeDor.Tests.ViewModel;

/// <summary>
/// The settings pages wrap every parameter of their settings; an enum parameter offers each value
/// of its enum once.
/// </summary>
public class SettingsDialogVMTests : IDisposable
{
    /// <summary>
    /// A new GUID per test instance keeps parallel or repeated runs from sharing files.
    /// </summary>
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "albedor-settings-" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        // The folder exists only if something was written to it, so deletion is guarded.
        if (Directory.Exists(_folder))
            Directory.Delete(_folder, true);
    }

    [Fact]
    public void SettingsPages_Build_AndListEachEnumValueOnce()
    {
        var service = new SettingsService { ApplicationSettingsPath = _folder };
        var settings = new Dictionary<SettingsType, BaseSetting>
        {
            [SettingsType.Application] = new ApplicationSettings(),
            [SettingsType.Project] = new ProjectSettings(),
            [SettingsType.RenderingSettings_Project] = new RenderingSettings_Project(),
            [SettingsType.VideoMaker] = new VideoMakerSettings(),
            [SettingsType.ViewPortSettings] = new ViewportSettings(),
            [SettingsType.LightSettings] = new EnvironmentLightSettings(),
            [SettingsType.Converter] = new ConverterSettings(),
        };
        // The pages are built from the settings type and the service alone, so each setting is
        // registered first, under its enum name.
        foreach (var (type, setting) in settings)
            service.Register(type, setting, type.ToString());

        var pages = settings.Keys.Select(type => new BaseSettingsVM(type, service))
            .Append(new TransformationSettingsVM(SettingsType.Application, service)).ToList();
        var enumParams = pages.SelectMany(page => page.Collection).OfType<EnumParamVM>().ToList();

        // First throws if no page exposes a layout parameter, which also fails the test.
        var layouts = enumParams.First(param => param.Value is ViewportsLayoutType);
        // The sequences are compared element by element, so both order and names must match the
        // enum.
        Assert.Equal(Enum.GetNames<ViewportsLayoutType>(), layouts.ItemSource.Keys.Select(layout => layout.ToString()));
        Assert.All(enumParams, param =>
            Assert.Equal(Enum.GetNames(param.Value.GetType()).Length, param.ItemSource.Count));
    }
}
