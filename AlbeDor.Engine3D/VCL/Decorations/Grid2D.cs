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
    /// Grid drawn as a line list with the decor shader; unlike Grid3D it rebuilds without checking
    /// whether CreateGrid produced vertices.
    /// </summary>
    public class Grid2D : BaseGrid
    {
        public Grid2D() {}

        public Grid2D(float cellSize, int widthInCells, float elevation, CoordinatePlane plane, Vector4 color)
            : base(cellSize, widthInCells, elevation, plane, color)
        {
            // Only this constructor builds geometry; the parameterless one leaves the grid empty
            // until Update or SetViewport runs.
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
            CreateGrid(out var vertices);
            
            EngineDrawingData.BuildLineListWithDecorShader(vertices);
        }
    }
}
