/*
 * Light settings with only the base parameters, kept in the local settings location instead of the
 * project.
 */
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Settings;
using AlbeDor.CommonEntities.UniParams;
using AlbeDor.Engine3D.Core.Selection;
using AlbeDor.Engine3D.Resources;
using ResourcesUI = AlbeDor.UI.Strings.Resources;

namespace AlbeDor.Engine3D.Core.Settings;

public class EnvironmentViewerOnlyLightSettings : BaseLightSettings
{
    public EnvironmentViewerOnlyLightSettings()
    {
        Location = SettingsLocation.Local;
    }
}
