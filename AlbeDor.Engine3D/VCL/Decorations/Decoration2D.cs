/*
 * Holds the 2D-view decorations, an axes pair and two grids on the Xz plane, and keeps them fitted
 * to the camera. The constructor creates them from the camera eye, frustum extents and viewport
 * size. Update recomputes the axis endpoints on every call but changes grid spacing only when the
 * camera scale has drifted far enough from the last applied value. GetItems returns the same list
 * instance every time, ordered axes, primary grid, secondary grid.
 */
using AlbeDor.Engine3D.Entities.Settings;
using AlbeDor.Engine3D.VCL.Decorations;
using AlbeDor.Mathematics;
using System;
using System.Collections.Generic;
using System.Numerics;

namespace AlbeDor.Engine3D.VCL.Decorations
{
    public class Decoration2D
    {
        private const float DefaultScaleStep = 10.0f;
        private const float Axes2DProlongDist = 10.0f;

        private readonly float scaleStep = DefaultScaleStep;
        /// <summary>
        /// Camera scale at the last spacing change. Small scale changes add up against it until
        /// their total exceeds scaleStep.
        /// </summary>
        private float oldScale;
        private readonly List<Entities.Entity> items;

        public Axes2D Axes2D { get; }
        public Grid2D Primary2DGrid { get; }
        public Grid2D Secondary2DGrid { get; }

        public Decoration2D(Vector3 camEye, float camLeft, float camRight, float camTop, float camBottom, float camScale,
            float viewport2DWidth, float viewport2DHeight)
        {
            Axes2D = Add2DAxes(camEye, camLeft, camRight, camTop, camBottom, viewport2DWidth, viewport2DHeight);
            // The primary grid starts with ten times the secondary's cell size, and the secondary
            // sits below it by SecondaryGridElevation.
            Primary2DGrid = new Grid2D(GridSettings.GridStep * 10, GridSettings.GridWidthInCells, 0.0f, CoordinatePlane.Xz, Entities.Settings.ColorSettings.Primary2DGridColor);
            Secondary2DGrid = new Grid2D(GridSettings.GridStep, GridSettings.GridWidthInCells, -GridSettings.SecondaryGridElevation, CoordinatePlane.Xz, Entities.Settings.ColorSettings.Secondary2DGridColor);
            oldScale = camScale;

            items = new List<Entities.Entity>() { Axes2D, Primary2DGrid, Secondary2DGrid };
        }

        public List<Entities.Entity> GetItems()
        {
            return items;
        }

        public void Update(
            Vector3 camEye, float camLeft, float camRight, float camTop, float camBottom, float camScale,
            float viewport2DWidth, float viewport2DHeight)
        {
            Update2DAxes(camEye, camLeft, camRight, camTop, camBottom, viewport2DWidth, viewport2DHeight);
            Update2DGrids(camEye, camScale);
        }

        private static Axes2D Add2DAxes(
            Vector3 camEye, float camLeft, float camRight, float camTop, float camBottom, float viewportWidth, float viewportHeight)
        {
            var viewaspect = viewportWidth / viewportHeight;

            // The horizontal ends push eye X out by ten times the left or right extent and
            // multiply by the aspect ratio. For example, eye X 0, camLeft 1 and an 800x600
            // viewport give 1.333 × (0 − 10) ≈ −13.33. The vertical ends use eye Z without the
            // aspect factor.
            var axisLeft = viewaspect * (camEye.X - camLeft * Axes2DProlongDist);
            var axisRight = viewaspect * (camEye.X + camRight * Axes2DProlongDist);
            var axisBottom = camEye.Z - camBottom * Axes2DProlongDist;
            var axisTop = camEye.Z + camTop * Axes2DProlongDist;

            var xStart = new Vector3(axisLeft, 0, 0);
            var xEnd = new Vector3(axisRight, 0, 0);
            var zStart = new Vector3(0, 0, axisBottom);
            var zEnd = new Vector3(0, 0, axisTop);
            var axes2D = new Axes2D(xStart, xEnd, zStart, zEnd,
                ColorSettings.Horizontal2DAxisColor,
                ColorSettings.Vertical2DAxisColor);
            return axes2D;
        }

        private void Update2DAxes(
            Vector3 camEye, float camLeft, float camRight, float camTop, float camBottom, float viewportWidth, float viewportHeight)
        {
            // The extents must match Add2DAxes so the first Update does not move the axes. The
            // existing Axes2D is changed in place, so the entity already held in items stays
            // current.
            var viewaspect = viewportWidth / viewportHeight;

            var axisLeft = viewaspect * (camEye.X - camLeft * Axes2DProlongDist);
            var axisRight = viewaspect * (camEye.X + camRight * Axes2DProlongDist);
            var axisBottom = camEye.Z - camBottom * Axes2DProlongDist;
            var axisTop = camEye.Z + camTop * Axes2DProlongDist;

            Axes2D.HorizontalAxisStart = new Vector3(axisLeft, 0, 0);
            Axes2D.HorizontalAxisEnd = new Vector3(axisRight, 0, 0);
            Axes2D.VerticalAxisStart = new Vector3(0, 0, axisBottom);
            Axes2D.VerticalAxisEnd = new Vector3(0, 0, axisTop);
        }

        /// <summary>
        /// Spacing changes only once the scale has drifted more than 10 from the last applied
        /// value. Each whole step of 10 adds or removes ln(10) ≈ 2.303; for example, a delta of 25
        /// adds 2 × 2.303. A zoom-out step that would drive CellSize to zero or below is skipped.
        /// </summary>
        private void Update2DGrids(Vector3 camEye, float camScale)
        {
            float scaleDelta = camScale - oldScale;
            if (scaleDelta > 0 && scaleDelta > scaleStep)
            {
                // The cast truncates, so a delta of 19 counts as one step.
                int scaleRate = (int)(scaleDelta / scaleStep);
                Primary2DGrid.CellSize += (scaleRate * (float)Math.Log(scaleStep));
                // Recomputing the secondary from the primary after every change keeps the 10:1
                // ratio.
                Secondary2DGrid.CellSize = Primary2DGrid.CellSize / 10.0f;
                oldScale = camScale;
            }
            else if (scaleDelta < 0 && scaleDelta < -scaleStep)
            {
                int scaleRate = (int)(-scaleDelta / scaleStep);
                float newCellSize = Primary2DGrid.CellSize - (scaleRate * (float)Math.Log(scaleStep));
                if (newCellSize > 0)
                {
                    Primary2DGrid.CellSize = newCellSize;
                    Secondary2DGrid.CellSize = Primary2DGrid.CellSize / 10.0f;
                }
                // oldScale advances even when the zoom-out step is skipped, so that drift is not
                // applied again later.
                oldScale = camScale;
            }
        }
    }
}
