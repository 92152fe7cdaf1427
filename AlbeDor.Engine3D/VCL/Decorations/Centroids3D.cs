/*
 * Draws a wireframe marker of three colored arrows crossing at Center, one per world axis, as a
 * line list. Each arrow is a shaft of BaseLength with Center at its midpoint and four short barbs
 * at its positive end. Geometry is built from the public properties in the constructors and
 * rebuilt on Update and on viewport changes. A property change therefore shows only after one of
 * those calls.
 */
using System.Numerics;
using AlbeDor.Engine3D.VCL.Base;
using static AlbeDor.Engine3D.Entities.Utilities.BuildPrimitives;
using System.Collections.Generic;
using static AlbeDor.Engine3D.Entities.Settings.ColorSettings;
using AlbeDor.Engine3D.Entities;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.VCL.Decorations
{
    public class Centroids3D : VisualComponent
    {
        /// <summary>
        /// These values are read only when the geometry is rebuilt, not when set.
        /// </summary>
        public Vector3 Center { get; set; } = Vector3.Zero;
        public float BaseLength { get; set; } = 1f;
        public float ArrowLength { get; set; } = 0.25f;
        public float ArrowShift { get; set; } = 0.1f;
        public Vector4 ColorX { get; set; } = X3DAxisColor;
        public Vector4 ColorY { get; set; } = Y3DAxisColor;
        public Vector4 ColorZ { get; set; } = Z3DAxisColor;

        public Centroids3D()
        {
            SetSceneObjectName("CENTROIDS3D");
            BuildCentroids3D();
        }

        public Centroids3D(Vector3 center, float baseLength, float arrowLength, float arrowShift, Vector4 colorX, Vector4 colorY, Vector4 colorZ)
        {
            // Properties are assigned before BuildCentroids3D, so the first geometry already uses
            // the given values instead of the initializer defaults.
            Center = center;
            BaseLength = baseLength;
            ArrowLength = arrowLength;
            ArrowShift = arrowShift;
            ColorX = colorX;
            ColorY = colorY;
            ColorZ = colorZ;

            BuildCentroids3D();
        }

        public override VCLAlpha Alpha => VCLAlpha.Centroids3D;

        public override IEnumerable<Entity> GetItems()
        {
            return new List<Entity>() { this };
        }

        public override void SetParameters(VisualComponentArgs vcArgs) { }

        public override void Update()
        {
            BuildCentroids3D();
            OnVisualStateChanged();
        }

        protected override void UpdateByViewportChanged()
        {
            BuildCentroids3D();
            OnViewportChanged();
        }

        private void BuildCentroids3D()
        {
            var vertexData = GenerateCentroids3D(Center, BaseLength, ArrowLength, ArrowShift, ColorX, ColorY, ColorZ);
            EngineDrawingData.BuildLineListWithDecorShader(vertexData);
        }

        /// <summary>
        /// Each shaft starts half a length below Center on its own axis. For example, Center at the
        /// origin with BaseLength 1 gives the X shaft from (-0.5,0,0) to (0.5,0,0).
        /// </summary>
        private static List<float> GenerateCentroids3D(Vector3 center, float baseLength, float arrowLength, float arrowShift, Vector4 colorX, Vector4 colorY, Vector4 colorZ)
        {
            var vertexBuffer = new List<float>();
            // The with-expression copies the struct and replaces one component, leaving the other
            // two at Center's values.
            var xStart = center with { X = center.X - baseLength / 2 };
            var yStart = center with { Y = center.Y - baseLength / 2 };
            var zStart = center with { Z = center.Z - baseLength / 2 };

            Centroid3D(vertexBuffer, Direction.X, xStart, baseLength, arrowLength, arrowShift, colorX);
            Centroid3D(vertexBuffer, Direction.Y, yStart, baseLength, arrowLength, arrowShift, colorY);
            Centroid3D(vertexBuffer, Direction.Z, zStart, baseLength, arrowLength, arrowShift, colorZ);
            return vertexBuffer;
        }

        /// <summary>
        /// Emits five lines per axis, fifteen in all: the shaft from start to the tip v0, then four
        /// barbs. Each barb runs from v0 back by arrowLength along the axis and out by arrowShift
        /// along one of the other two axes.
        /// </summary>
        private static void Centroid3D(List<float> vertexBuffer, Direction direction, Vector3 start, float baseLength, float arrowLength, float arrowShift, Vector4 color)
        {
            var zero = new Vector3(0, 0, 0);
            Vector3 v0, v1, v2, v3, v4;
            v0 = v1 = v2 = v3 = v4 = zero;
            switch (direction)
            {
                case Direction.X:
                    // With the defaults and the tip at (0.5,0,0), the X barbs end at (0.25, ±0.1,
                    // 0) and (0.25, 0, ±0.1).
                    v0 = new Vector3(start.X + baseLength, start.Y, start.Z);
                    v1 = new Vector3(v0.X - arrowLength, v0.Y - arrowShift, v0.Z);
                    v2 = new Vector3(v0.X - arrowLength, v0.Y + arrowShift, v0.Z);
                    v3 = new Vector3(v0.X - arrowLength, v0.Y, v0.Z - arrowShift);
                    v4 = new Vector3(v0.X - arrowLength, v0.Y, v0.Z + arrowShift);
                    break;
                case Direction.Y:
                    v0 = new Vector3(start.X, start.Y + baseLength, start.Z);
                    v1 = new Vector3(v0.X - arrowShift, v0.Y - arrowLength, v0.Z);
                    v2 = new Vector3(v0.X + arrowShift, v0.Y - arrowLength, v0.Z);
                    v3 = new Vector3(v0.X, v0.Y - arrowLength, v0.Z - arrowShift);
                    v4 = new Vector3(v0.X, v0.Y - arrowLength, v0.Z + arrowShift);
                    break;
                case Direction.Z:
                    v0 = new Vector3(start.X, start.Y, start.Z + baseLength);
                    v1 = new Vector3(v0.X - arrowShift, v0.Y, v0.Z - arrowLength);
                    v2 = new Vector3(v0.X + arrowShift, v0.Y, v0.Z - arrowLength);
                    v3 = new Vector3(v0.X, v0.Y - arrowShift, v0.Z - arrowLength);
                    v4 = new Vector3(v0.X, v0.Y + arrowShift, v0.Z - arrowLength);
                    break;
            }
            Line(vertexBuffer, start, v0, color, color);
            Line(vertexBuffer, v0, v1, color, color);
            Line(vertexBuffer, v0, v2, color, color);
            Line(vertexBuffer, v0, v3, color, color);
            Line(vertexBuffer, v0, v4, color, color);
        }
    }
}
