/*
 * Holds the 3D-view decorations, a solid axis gizmo and a primary grid on the Xz plane, and
 * adjusts them as the camera eye moves. Update rescales the gizmo by the eye's distance from the
 * world origin. It changes grid spacing once the eye's height above y = 0 has moved more than
 * DistanceStep since the last change. Show and Hide act on instance 0 of each component.
 */
using AlbeDor.Engine3D.Entities.Settings;
using AlbeDor.Engine3D.VCL.Decorations;
using AlbeDor.Mathematics;
using System;
using System.Collections.Generic;
using System.Numerics;

namespace AlbeDor.Engine3D.VCL.Decorations
{
    public class Decoration3D
    {
        private const float DistanceStep = 10.0f;

        /// <summary>
        /// Measured as |camEye.Y|, the eye's height above or below the Xz grid plane.
        /// </summary>
        private float distFromEyeToPlane;
        private float oldDistFromEyeToPlane;
        private readonly float secondaryGridOffDistance = GridSettings.DefaultSecondaryGridCutOffDistance;
        private bool secondary3DGridOn = true;

        private readonly List<Entities.Entity> items = new List<Entities.Entity>();

        public Axes3D Axes3D { get; }
        public Centroids3D Centroids3D { get; }
        public Grid3D Primary3DGrid { get; }
        public Decoration3D(Vector3 camEye)
        {
            Axes3D = new Axes3D();
            Primary3DGrid = new Grid3D(GridSettings.GridStep, GridSettings.GridWidthInCells, GridSettings.PrimaryGridElevation, CoordinatePlane.Xz, Entities.Settings.ColorSettings.Primary3DGridColor);

            distFromEyeToPlane = Math.Abs(camEye.Y);
            oldDistFromEyeToPlane = distFromEyeToPlane;

            items.Add(Axes3D);
            // Centroids3D is never assigned here, so it is added only when set.
            if (Centroids3D != null)
                items.Add(Centroids3D);
            items.Add(Primary3DGrid);
        }

        public void ShowAxes3D()
        {
            Axes3D?.ShowInstance(0);
        }

        public void ShowCentroids3D()
        {
            Centroids3D?.ShowInstance(0);
        }

        public void ShowPrimary3DGrid()
        {
            Primary3DGrid?.ShowInstance(0);
        }

        public void HideAxes3D()
        {
            Axes3D?.HideInstance(0);
        }

        public void HideCentroids3D()
        {
            Centroids3D?.HideInstance(0);
        }

        public void HidePrimary3DGrid()
        {
            Primary3DGrid?.HideInstance(0);
        }

        public List<Entities.Entity> GetItems()
        {
            return items;
        }
        public void Update(Vector3 camEye)
        {
            Update3DAxes(camEye);
            Update3DGrids(camEye);
        }

        private void Update3DAxes(Vector3 camEye)
        {
            var camDist = camEye.Length();
            // The scale grows linearly with eye distance; for example, a distance of 20 gives
            // 1.500001. The small addend keeps the scale above zero when the eye is at the origin.
            var localScale = 0.075f * camDist + 0.000001f;
            Axes3D?.UpdateInstanceScale(0, new Vector3(localScale, localScale, localScale));
        }

        private void Update3DGrids(Vector3 camEye)
        {
            // Update Primary3DGrid 
            distFromEyeToPlane = Math.Abs(camEye.Y);
            // Example: moving from height 5 to 30 exceeds 10 and sets CellSize to 0.1 × 30 + 1 =
            // 4. A later move to 38 changes nothing, because it is only 8 from 30.
            if (Math.Abs(distFromEyeToPlane - oldDistFromEyeToPlane) > DistanceStep)
            {
                Primary3DGrid.CellSize = 0.1f * distFromEyeToPlane + 1;
                oldDistFromEyeToPlane = distFromEyeToPlane;
            }

            // Update Secondary3DGrid
            if (distFromEyeToPlane > secondaryGridOffDistance)
            {
                secondary3DGridOn = false;
                return;
            }
            if (!secondary3DGridOn)
                secondary3DGridOn = true;
        }
    }
}
