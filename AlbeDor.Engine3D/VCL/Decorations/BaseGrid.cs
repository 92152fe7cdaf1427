/*
 * Produces a cached line-list vertex buffer for a square reference grid lying in the coordinate
 * plane that matches the camera view type. CreateGrid derives the plane from the view type. It
 * then derives a distance from either the 2D clip size or the camera coordinate normal to that
 * plane, and from the distance a step that thins the drawn lines. Step and plane form a key: a
 * repeat of the previous key returns nothing, otherwise a cached or newly generated buffer is
 * handed back. GridLine emits one perpendicular line pair per drawn position, and the center pair
 * gets axis colors.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Engine3D.Entities.Settings;
using AlbeDor.Engine3D.Entities.Utilities;
using AlbeDor.Engine3D.VCL.Base;
using AlbeDor.Mathematics;
using System;
using System.Collections.Generic;
using System.Numerics;
using AlbeDor.Global;

namespace AlbeDor.Engine3D.VCL.Decorations
{
    public abstract class BaseGrid : VisualComponent
    {
        /// <summary>
        /// Key of the most recent result, starting at 0; CreateGrid uses it to report "no change"
        /// when step and plane repeat.
        /// </summary>
        private int _hash;
        /// <summary>
        /// Buffers by key, never removed, so each step and plane combination is generated once per
        /// instance.
        /// </summary>
        private readonly Dictionary<int, List<float>> _gridCache = new();

        protected BaseGrid()
        {
            
        }

        protected BaseGrid(float cellSize, int widthInCells, float elevation, CoordinatePlane plane, Vector4 color)
        {
            CellSize = cellSize;
            WidthInCells = widthInCells;
            Elevation = elevation;
            Plane = plane;
            Color = color;
        }

        public float CellSize { get; set; }
        private int WidthInCells { get; }
        private float Elevation { get; }
        private CoordinatePlane Plane { get; set; }
        private Vector4 Color { get; }

        /// <summary>
        /// Returns true with a buffer when the caller should rebuild. Returns false with null when
        /// there is no viewport or the key equals the previous one.
        /// </summary>
        protected bool CreateGrid(out List<float> vertexBuffer)
        {
            if (Viewport == null)
            {
                vertexBuffer = null;
                return false;
            }
            bool is2DMode = Viewport.Is2DMode();

            var look = Viewport.GetCameraLook();
            float sceneSize = look.ClipSize;
            Vector3 cameraPosition = Viewport?.GetCameraLook().From ?? Vector3.Zero;
            float cameraDistance = 0;

            var viewType = Viewport?.GetViewType() ?? throw new ArgumentOutOfRangeException();
            // The Plane given to the constructor is replaced here on every call; the free camera
            // shares the Xz plane with the front and back views.
            Plane = viewType switch
            {
                CameraViewType.Top => CoordinatePlane.Xy,
                CameraViewType.Bottom => CoordinatePlane.Xy,
                CameraViewType.Left => CoordinatePlane.Yz,
                CameraViewType.Right => CoordinatePlane.Yz,
                CameraViewType.Front => CoordinatePlane.Xz,
                CameraViewType.Back => CoordinatePlane.Xz,
                CameraViewType.Free => CoordinatePlane.Xz,
                _ => throw new ArgumentOutOfRangeException()
            };

            // The center lines default to the X (primary) and Z (secondary) colors. Xy switches
            // secondary to Y and Yz switches primary to Y, so each center line takes the color of
            // the axis it runs along.
            var secondaryColor = ColorSettings.Z3DAxisColor;
            var primaryColor = ColorSettings.X3DAxisColor;
            switch (Plane)
            {
                case CoordinatePlane.Xy:
                    cameraDistance = is2DMode ? sceneSize : Math.Abs(cameraPosition.Z);
                    secondaryColor = ColorSettings.Y3DAxisColor;
                    break;
                case CoordinatePlane.Xz:
                    cameraDistance = is2DMode ? sceneSize : Math.Abs(cameraPosition.Y);
                    break;
                case CoordinatePlane.Yz:
                    cameraDistance = is2DMode ? sceneSize : Math.Abs(cameraPosition.X);
                    primaryColor = ColorSettings.Y3DAxisColor;
                    break;
            }

            float cellSize = CellSize;
            int widthInCells = WidthInCells;

            int numberOfSubdivisions;
            // Farther cameras draw fewer lines. For example, a distance of 75 gives a step of 10,
            // so only every tenth line position is emitted.
            if (cameraDistance< 20)
            {
                numberOfSubdivisions = 1;
            }
            else if (cameraDistance < 50)
            {
                numberOfSubdivisions = 5;
            }
            else if (cameraDistance < 100)
            {
                numberOfSubdivisions = 10;
            }
            else if (cameraDistance < 200)
            {
                numberOfSubdivisions = 20;
            }
            else if (cameraDistance < 300)
            {
                numberOfSubdivisions = 50;
            }
            else
            {
                numberOfSubdivisions = 100;
            }
            
            // The key combines only the step and the plane, so CellSize, width and colors take no
            // part in the cache or in the repeat check.
            int hash = Helper.CombineHashCodes(numberOfSubdivisions, (byte)Plane);

            if (_hash == hash)
            {
                vertexBuffer = null;
                return false;
            }
            _hash = hash;

            if (_gridCache.TryGetValue(hash, out var v))
            {
                vertexBuffer = v;
                return true;
            }

            // Worked example: cellSize 1 and 100 cells give the range -50..50. With a step of 10,
            // i runs 0, 10, ..., 100, drawing 11 line pairs at -50, -40, ..., 50.
            float startPos = -cellSize * (widthInCells / 2.0f);
            float minPos = -cellSize * (widthInCells / 2.0f);
            float maxPos = cellSize * (widthInCells / 2.0f);

            vertexBuffer = new List<float>();
            for (int i = 0; i <= widthInCells; i += numberOfSubdivisions)
            {
                // The colored center pair appears only when the step lands on widthInCells / 2.
                // With 100 cells and a step of 20, i never equals 50.
                Vector4 vcolor = (i == widthInCells / 2) ? secondaryColor : Color;
                Vector4 hcolor = (i == widthInCells / 2) ? primaryColor : Color;
                float currentPos = startPos + i * cellSize;
                GridLine(vertexBuffer, currentPos, minPos, maxPos, vcolor, hcolor );
            }

            _gridCache.Add(hash, vertexBuffer);
            return true;
        }
        /// <summary>
        /// The caller passes the lower bound as
        /// startPos and the upper bound as endPos. Each call draws one line parallel to each
        /// in-plane axis at currentPos.
        /// </summary>
        private void GridLine(List<float> vertexBuffer, float currentPos, float startPos, float endPos, Vector4 vcolor, Vector4 hcolor)
        {
            Vector3 hStart, hEnd, vStart, vEnd;

            // Elevation fixes the coordinate along the plane's normal. hStart..hEnd runs along the
            // plane's second axis and vStart..vEnd along its first.
            switch (Plane)
            {
                case CoordinatePlane.Xy:
                    hStart = new Vector3(currentPos, startPos, Elevation);
                    hEnd = new Vector3(currentPos, endPos, Elevation);
                    vStart = new Vector3(startPos, currentPos, Elevation);
                    vEnd = new Vector3(endPos, currentPos, Elevation);
                    break;
                case CoordinatePlane.Xz:
                    hStart = new Vector3(currentPos, Elevation, startPos);
                    hEnd = new Vector3(currentPos, Elevation, endPos);
                    vStart = new Vector3(startPos, Elevation, currentPos);
                    vEnd = new Vector3(endPos, Elevation, currentPos);
                    break;
                case CoordinatePlane.Yz:
                    hStart = new Vector3(Elevation, currentPos, startPos);
                    hEnd = new Vector3(Elevation, currentPos, endPos);
                    vStart = new Vector3(Elevation, startPos, currentPos);
                    vEnd = new Vector3(Elevation, endPos, currentPos);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // The line along the second axis takes vcolor (secondary) and the line along the first
            // takes hcolor (primary), matching the choices made in CreateGrid.
            BuildPrimitives.Line(vertexBuffer, hStart, hEnd, vcolor);
            BuildPrimitives.Line(vertexBuffer, vStart, vEnd, hcolor);
        }
    }
}
