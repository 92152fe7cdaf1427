using System.Numerics;

namespace AlbeDor.Engine3D.Entities.Settings;

#nullable enable

/// <summary>
/// Default directional light of a scene: straight down, white.
/// </summary>
public static class SceneSettings
{
        public static readonly Vector4 DefaultLightDirection = new(0.0f, -1.0f, 0.0f, 0.0f);
        public static readonly Vector4 DefaultDirectionalLightColor = new(1.0f, 1.0f, 1.0f, 1.0f);
}
