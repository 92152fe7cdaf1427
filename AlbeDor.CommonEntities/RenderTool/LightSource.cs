/*
 * Describes a light by reference number, light type and three-component color.
 */
using System.Numerics;

namespace AlbeDor.CommonEntities.RenderTool
{
    public class LightSource
    {
        public int Ref { get; set; }
        public LightSourceType LuminaryType { get; set; }
        public Vector3 Color { get; set; }
    }
}
