/*
 * Where settings are kept: Application (0), Project (1) or Local (2).
 */
namespace AlbeDor.CommonEntities.Settings
{
    public enum SettingsLocation
    {
        Application,
        Project,
        Local,
    }
}
