using System.Collections.Generic;
using System.Numerics;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.Engine3D.CameraManagement;
using AlbeDor.Engine3D.Entities;
using AlbeDor.Engine3D.VCL.Base;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.VCL.Decorations
{
    /// <summary>
    /// Grid drawn as a line list with the decor shader; like Grid3D it rebuilds only when
    /// CreateGrid produced vertices.
    /// </summary>
    public class Grid2D : BaseGrid
    {
        public Grid2D() {}

        public Grid2D(float cellSize, int widthInCells, float elevation, CoordinatePlane plane, Vector4 color)
            : base(cellSize, widthInCells, elevation, plane, color)
        {
            // No viewport is set yet, so this builds nothing; the grid is built once Update or
            // SetViewport runs with a viewport.
            BuildGrid();
        }
        
        public override VCLAlpha Alpha => VCLAlpha.Grid2D;

        public override IEnumerable<Entity> GetItems() => new List<Entity> { this };

        public override void SetParameters(VisualComponentArgs vcArgs) { }

        public override void Update()
        {
            BuildGrid();
            OnVisualStateChanged();
        }

        /// <summary>
        /// Viewport changes rebuild the whole grid before listeners are told, so they always see
        /// the new vertices.
        /// </summary>
        protected override void UpdateByViewportChanged()
        {
            BuildGrid();
            OnViewportChanged();
        }

        private void BuildGrid()
        {
            if (!CreateGrid(out var vertices)) return;
            
            EngineDrawingData.BuildLineListWithDecorShader(vertices);
            EngineDrawingData.SetGeometryDirty(true);
        }
    }
}
