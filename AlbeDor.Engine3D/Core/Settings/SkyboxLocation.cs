/*
 * Source of the skybox: the application folder, the project folder, or a plain colour.
 */
namespace AlbeDor.Engine3D.Core.Settings;

#nullable enable

public enum SkyboxLocation
{
        AppDirectory,
        ProjectDirectory,
        Color
}
