/*
 * A light id paired with a four-component colour.
 */
using System.Numerics;

namespace AlbeDor.CommonEntities.RenderTool;

public struct LightData
{
    public int Id;
    public Vector4 Color;
}
