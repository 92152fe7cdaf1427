/*
 * Creates a transparent sphere entity: BuildPrimitives.Sphere3D produces the colored triangle
 * list, the drawing data is built from it with the decor shader, and the resulting bounds are
 * copied onto Bounds.
 */
using AlbeDor.Engine3D.Entities.Utilities;
using AlbeDor.Mathematics;
using System.Collections.Generic;
using System.Numerics;

namespace AlbeDor.Engine3D.Entities
{
    public class Sphere : Entity
    {
        public BoundingBox Bounds { get; private set; }

        public Sphere(Vector4 color, float diameter = 2, int tessellation = 16)
        {
            List<float> elements = BuildPrimitives.Sphere3D(color, diameter, tessellation);

            EngineDrawingData engineDrawingData = EngineDrawingData;

            engineDrawingData.BuildTriangleListWithDecorShader(elements);

            Bounds = engineDrawingData.Bounds;

            SetTransparent(true);
        }
    }
}
