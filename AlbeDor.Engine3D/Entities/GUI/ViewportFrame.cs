/*
 * Draws a rectangular outline one window pixel thick as eight 2D triangles. Every setter stores
 * its value and rebuilds the geometry at once, mapping Origin and Size through Helper.Map2NDC with
 * the last window size. The constructor builds nothing, so there is no geometry until a setter or
 * Update(windowSize) runs.
 */
using System.Collections.Generic;
using System.Numerics;
using AlbeDor.Engine3D.Entities.Utilities;
using AlbeDor.Global;

namespace AlbeDor.Engine3D.Entities.GUI
{
    public class ViewportFrame: Entity
    {
        public const float Thickness = 1f;

        private Vector2 _windowSize;

        public Vector2 Origin { get; private set; }
        public Vector2 Size { get; private set; }
        public Vector4 Color { get; private set; }

        public ViewportFrame()
        {
            SetSceneObjectName("VIEWPORT_FRAME_2D");
            Origin = Vector2.Zero;
            Size = Vector2.One;
            Color = Vector4.One;
            // The window size starts at 1 by 1, so the thickness divisions in BuildFrame never
            // divide by zero before a real window size is set.
            _windowSize = Vector2.One;
        }

        public List<Entity> GetItems()
        {
            return new List<Entity> { this };
        }

        public void SetOrigin(Vector2 origin)
        {
            Origin = origin;
            Update();
        }

        public void SetSize(Vector2 size)
        {
            Size = size;
            Update();
        }

        public void SetColor(Vector4 color)
        {
            Color = color;
            Update();
        }

        /// <summary>
        /// Call this when the window size changes, because both the corner mapping and the pixel
        /// thickness depend on it.
        /// </summary>
        public void Update(Vector2 windowSize)
        {
            _windowSize = windowSize;
            Update();
        }

        private void Update()
        {
            Helper.Map2NDC(Origin, Size, _windowSize, out var minimum, out var maximum);

            var frame = BuildFrame(minimum, maximum);
            EngineDrawingData.BuildTriangleListWithDefaultShader(frame);
            EngineDrawingData.SetGeometryDirty(true);
        }

        private List<float> BuildFrame(Vector2 minimum, Vector2 maximum)
        {
            var frame = new List<float>();

            // The corners are in order: minimum, (min X, max Y), maximum, (max X, min Y). Each
            // edge runs from one corner to the next.
            var points = new[] { minimum, new Vector2(minimum.X, maximum.Y), maximum, new Vector2(maximum.X, minimum.Y) };
            // NDC spans 2 units across the window, so one pixel is 2/width. An 800-pixel-wide
            // window gives 0.0025.
            var xThickness = 2f * Thickness / _windowSize.X;
            var yThickness = 2f * Thickness / _windowSize.Y;

            // Each pair of triangles fills a strip that grows inward from its edge, so the frame
            // stays inside the minimum–maximum bounds. This strip is along the min-X edge,
            // followed by the max-Y, max-X and min-Y edges.
            Vector2 point1 = new(points[1].X + xThickness, points[1].Y);
            var point2 = new Vector2(points[0].X + xThickness, points[0].Y);
            BuildPrimitives.TriangleForDefaultShader2D(frame, points[0], points[1], point1, Color);
            BuildPrimitives.TriangleForDefaultShader2D(frame, points[0], point1, point2, Color);

            point1 = new Vector2(points[2].X, points[2].Y - yThickness);
            point2 = new Vector2(points[1].X, points[1].Y - yThickness);
            BuildPrimitives.TriangleForDefaultShader2D(frame, points[1], points[2], point1, Color);
            BuildPrimitives.TriangleForDefaultShader2D(frame, points[1], point1, point2, Color);

            point1 = new Vector2(points[3].X - xThickness, points[3].Y);
            point2 = new Vector2(points[2].X - xThickness, points[2].Y);
            BuildPrimitives.TriangleForDefaultShader2D(frame, points[2], points[3], point1, Color);
            BuildPrimitives.TriangleForDefaultShader2D(frame, points[2], point1, point2, Color);

            point1 = new Vector2(points[0].X, points[0].Y + yThickness);
            var point3 = new Vector2(points[3].X, points[3].Y + yThickness);
            BuildPrimitives.TriangleForDefaultShader2D(frame, points[3], points[0], point1, Color);
            BuildPrimitives.TriangleForDefaultShader2D(frame, point3, points[3], point1, Color);

            return frame;
        }
    }
}
