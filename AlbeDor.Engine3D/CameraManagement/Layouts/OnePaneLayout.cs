/*
 * Defines a layout with a single pane that fills the whole window. The pane is bound to
 * ViewportSettings key 0 and set up as a free, textured view.
 */
using System.Numerics;
using AlbeDor.Engine3D.CameraManagement.Settings;

namespace AlbeDor.Engine3D.CameraManagement.Layouts
{
    public class OnePaneLayout : BaseLayout
    {
        /// <summary>
        /// Contains the indexes for the different viewports that exist on this layout. Values are used as parameter
        /// for the method GetViewport
        /// </summary>
        public enum ViewportIds
        {
            Main = 0
        }

        public OnePaneLayout(CameraFeatures cameraFeatures, LayoutSettings viewportLayout,
            UpdateViewportItemsCallback updateViewportItemsCallback) : base(cameraFeatures, viewportLayout)
        {
            // Reuses the bottom-right description, the one that carries the perspective resource.
            var viewportDescription = DefaultBottomRight();

            _viewports.Add(new ViewPort(0, viewportDescription, viewportLayout.ViewPortSettings[0], updateViewportItemsCallback));
            _currentViewport = _viewports[0];
            _activeViewport = _viewports[0];

            Restore();
            RestoreDefaultSettings();
        }

        /// <summary>
        /// The origin is zero and the size equals the window. base.Restore then clears the
        /// maximized flag, so in this layout maximizing and restoring give the same rectangle.
        /// </summary>
        public override void Restore()
        {
            _viewports[0].SetOrigin(Vector2.Zero);
            _viewports[0].SetSize(_windowSize);

            base.Restore();
        }

        public override void RestoreDefaultSettings()
        {
            _viewports[0].GetSettings().ViewType.Value = CommonEntities.Enums.CameraViewType.Free;
            _viewports[0].GetSettings().FillMode.Value = CommonEntities.Enums.FillMode.Textured;
        }
    }
}
