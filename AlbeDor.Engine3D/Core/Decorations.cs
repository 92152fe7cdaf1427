/*
 * Creates the scene's axes, centroid markers and an XZ-plane grid, registers all three with the
 * given VclManager, and then sets their starting visibility. Only the grid can be shown or hidden
 * afterwards, through GridVisible.
 */
using AlbeDor.Engine3D.Entities.Settings;
using AlbeDor.Engine3D.VCL.Base;
using AlbeDor.Engine3D.VCL.Decorations;
using AlbeDor.Engine3D.VCL.VisualComponentsManagement;
using AlbeDor.Mathematics;
using System.Numerics;

namespace AlbeDor.Engine3D.Core
{
    public class Decorations
    {
        private Axes3D _axes;
        private Centroids3D _centroids;
        private Grid3D _gridXZ;

        private readonly VclManager _vclManager;

        public Decorations(VclManager vclManager)
        {
            _vclManager = vclManager;

            _axes = new Axes3D();
            _centroids = new Centroids3D();
            _gridXZ = new Grid3D(GridSettings.GridStep, GridSettings.GridWidthInCells, 0, CoordinatePlane.Xz, ColorSettings.Primary3DGridColor);

            _vclManager.RegisterComponents([_axes, _centroids, _gridXZ]);

            // Axes start shown and centroids hidden. These constants are the only place in this
            // class that sets their visibility.
            _axes.Visible = ShowAxes;
            _centroids.Visible = ShowCentroids;
        }

        private const bool ShowAxes = true;
        private const bool ShowCentroids = false;

        public bool GridVisible
        {
            get
            {
                return _gridXZ.Visible;
            }
            set
            {
                _gridXZ.Visible = value;
            }
        }
    }
}
