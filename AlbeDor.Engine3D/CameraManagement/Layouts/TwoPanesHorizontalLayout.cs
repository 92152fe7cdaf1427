/*
 * Splits the window into two full-width panes stacked one above the other. The top pane shows a
 * solid top view and the bottom pane a wireframe front view. The constructor creates both
 * viewports from the first two layout settings entries, whose indexes match ViewportIds. It makes
 * the top pane current and active, sizes both panes, then applies the default view settings.
 */
using System.Numerics;
namespace AlbeDor.Engine3D.CameraManagement.Layouts;

public class TwoPanesHorizontalLayout : BaseLayout
{
    public enum ViewportIds { Top, Bottom };

    public TwoPanesHorizontalLayout(CameraFeatures cameraFeatures, Settings.LayoutSettings viewportLayout, UpdateViewportItemsCallback updateViewportItemsCallback)
        : base(cameraFeatures, viewportLayout)
    {
        ViewportDescription desc1 = DefaultTopLeft();
        ViewportDescription desc2 = DefaultBottomLeft();

        _viewports.Add(new (0, desc1, viewportLayout.ViewPortSettings[0], updateViewportItemsCallback));
        _viewports.Add(new (1, desc2, viewportLayout.ViewPortSettings[1], updateViewportItemsCallback));

        _currentViewport = _viewports[0];
        _activeViewport = _viewports[0];

        Restore();
        RestoreDefaultSettings();
    }

    /// <summary>
    /// Origins and sizes are taken from _windowSize before the base restore runs. A 1280×720 window
    /// gives two 1280×360 panes, the lower one starting at y 360.
    /// </summary>
    public override void Restore()
    {
        _viewports[0].SetOrigin(Vector2.Zero);
        _viewports[0].SetSize(new Vector2(_windowSize.X, 0.5f * _windowSize.Y));

        _viewports[1].SetOrigin(new Vector2(0, 0.5f * _windowSize.Y));
        _viewports[1].SetSize(new Vector2(_windowSize.X, 0.5f * _windowSize.Y));

        base.Restore();
    }

    public override void RestoreDefaultSettings()
    {
        _viewports[0].GetSettings().ViewType.Value = CommonEntities.Enums.CameraViewType.Top;
        _viewports[0].GetSettings().FillMode.Value = CommonEntities.Enums.FillMode.Solid;
        _viewports[1].GetSettings().ViewType.Value = CommonEntities.Enums.CameraViewType.Front;
        _viewports[1].GetSettings().FillMode.Value = CommonEntities.Enums.FillMode.Wireframe;
    }
}
