namespace AlbeDor.Engine3D.Entities.Settings;

#nullable enable

/// <summary>
/// Rendering constants shared across the renderer.
/// </summary>
public static class RenderingSettings_Common
{
        /// <summary>
        /// Задает желаемое количество кадров в секунду
        /// </summary>
        public const long DesiredFps = 60;

        /// <summary>
        /// Задает смещение глубины для VCL объектов
        /// </summary>
        public const int DepthBias = -10000;
}
