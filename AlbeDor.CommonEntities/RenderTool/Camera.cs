/*
 * Holds a camera's reference number and its From and To positions.
 */
using System.Numerics;

namespace AlbeDor.CommonEntities.RenderTool
{
    public class Camera
    {
        public int Ref { get; set; }
        public Vector3 From { get; set; }
        public Vector3 To { get; set; }
    }
}
