/*
 * Splits the window into a two-by-two grid of panes. Each pane is built from a base-class
 * description and bound to the ViewportSettings stored under the same key, 0 to 3, in the given
 * LayoutSettings. The constructor builds the panes, makes the first one both current and active,
 * then places them with Restore and assigns each pane's view and fill defaults. Later Resize calls
 * from the base class rerun Restore with the new window size.
 */
using System.Numerics;
using AlbeDor.Engine3D.CameraManagement.Settings;

namespace AlbeDor.Engine3D.CameraManagement.Layouts
{
    public class FourPanesLayout : BaseLayout
    {
        public enum ViewportIds
        {
            Top_Left = 0,
            Top_Right = 1,
            Bottom_Left = 2,
            Bottom_Right = 3
        }

        /// <summary>
        /// The settings dictionary must hold keys 0 to 3, or the indexing below throws. Pane ids
        /// equal their list positions, which the base class relies on when it looks panes up by id.
        /// </summary>
        public FourPanesLayout(CameraFeatures cameraFeatures, LayoutSettings viewportLayout,
            UpdateViewportItemsCallback updateViewportItemsCallback) : base(cameraFeatures, viewportLayout)
        {
            var dt0 = DefaultTopLeft();
            var dt1 = DefaultTopRight();
            var dt2 = DefaultBottomLeft();
            var dt3 = DefaultBottomRight();

            _viewports.Add(new ViewPort((int)ViewportIds.Top_Left, dt0, viewportLayout.ViewPortSettings[0], updateViewportItemsCallback));
            _viewports.Add(new ViewPort((int)ViewportIds.Top_Right, dt1, viewportLayout.ViewPortSettings[1], updateViewportItemsCallback));
            _viewports.Add(new ViewPort((int)ViewportIds.Bottom_Left, dt2, viewportLayout.ViewPortSettings[2], updateViewportItemsCallback));
            _viewports.Add(new ViewPort((int)ViewportIds.Bottom_Right, dt3, viewportLayout.ViewPortSettings[3], updateViewportItemsCallback));

            _currentViewport = _viewports[(int)ViewportIds.Top_Left];
            _activeViewport = _viewports[(int)ViewportIds.Top_Left];

            // _windowSize is still zero here because only Resize sets it, so every pane has zero
            // size until the first Resize.
            Restore();
            RestoreDefaultSettings();
        }

        /// <summary>
        /// Each pane takes half the width and half the height. For an 800 by 600 window, the
        /// bottom-right pane starts at (400, 300) and has size (400, 300). Calling base last clears
        /// the maximized flag.
        /// </summary>
        public override void Restore()
        {
            _viewports[(int)ViewportIds.Top_Left].SetOrigin(Vector2.Zero);
            _viewports[(int)ViewportIds.Top_Left].SetSize(0.5f * _windowSize);

            _viewports[(int)ViewportIds.Top_Right].SetOrigin(new Vector2(0.5f * _windowSize.X, 0));
            _viewports[(int)ViewportIds.Top_Right].SetSize(0.5f * _windowSize);

            _viewports[(int)ViewportIds.Bottom_Left].SetOrigin(new Vector2(0, 0.5f * _windowSize.Y));
            _viewports[(int)ViewportIds.Bottom_Left].SetSize(0.5f * _windowSize);

            _viewports[(int)ViewportIds.Bottom_Right].SetOrigin(0.5f * _windowSize);
            _viewports[(int)ViewportIds.Bottom_Right].SetSize(0.5f * _windowSize);

            base.Restore();
        }

        public override void RestoreDefaultSettings()
        {
            _viewports[0].GetSettings().ViewType.Value = CommonEntities.Enums.CameraViewType.Front;
            _viewports[0].GetSettings().FillMode.Value = CommonEntities.Enums.FillMode.HiddenLine;

            _viewports[1].GetSettings().ViewType.Value = CommonEntities.Enums.CameraViewType.Left;
            _viewports[1].GetSettings().FillMode.Value = CommonEntities.Enums.FillMode.HiddenLine;

            _viewports[2].GetSettings().ViewType.Value = CommonEntities.Enums.CameraViewType.Top;
            _viewports[2].GetSettings().FillMode.Value = CommonEntities.Enums.FillMode.HiddenLine;

            _viewports[3].GetSettings().ViewType.Value = CommonEntities.Enums.CameraViewType.Free;
            _viewports[3].GetSettings().FillMode.Value = CommonEntities.Enums.FillMode.Textured;
        }
    }
}
