namespace AlbeDor.Engine3D.Core;

#nullable enable

/// <summary>
/// Light contributions taken apart into ambient, directional and luminous parts.
/// </summary>
public struct NormalizedLights
{
        public float Ambient; 	// Свет от окружения
        public float Directional; 	// Направленный свет (видимый свет + тень)
        public float LumCoeff; 	// Люменный
}
