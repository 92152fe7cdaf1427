/*
 * Draws a grid with the decor line shader. Geometry is rebuilt on Update or on a viewport change,
 * but only when CreateGrid reports that it produced vertices. After a rebuild the matching event
 * is raised.
 */
using System.Collections.Generic;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.Engine3D.CameraManagement;
using AlbeDor.Engine3D.Entities;
using AlbeDor.Engine3D.VCL.Base;
using AlbeDor.Mathematics;
using System.Numerics;

namespace AlbeDor.Engine3D.VCL.Decorations
{
    public class Grid3D : BaseGrid
    {
        public Grid3D() {}

        /// <summary>
        /// Builds no geometry here; the first build happens on Update or when a viewport is set.
        /// </summary>
        public Grid3D(float cellSize, int widthInCells, float elevation, CoordinatePlane plane, Vector4 color)
            : base(cellSize, widthInCells, elevation, plane, color)
        {
            SetSceneObjectName("GRID");
        }

        public override VCLAlpha Alpha => VCLAlpha.Grid3D;

        private void BuildGrid()
        {
            // When CreateGrid returns false, the existing geometry and dirty flag are left
            // untouched.
            if (!CreateGrid(out var vertices))  return;
            
            EngineDrawingData.BuildLineListWithDecorShader(vertices);
            
            EngineDrawingData.SetGeometryDirty(true);
        }
        
        public override IEnumerable<Entity> GetItems() => new List<Entity> { this };

        public override void SetParameters(VisualComponentArgs vcArgs) {}

        public override void Update()
        {
            BuildGrid();
            OnVisualStateChanged();
        }

        protected override void UpdateByViewportChanged()
        {
            BuildGrid();
            OnViewportChanged();
        }
    }
}
