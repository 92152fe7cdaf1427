/*
 * Splits the window into two full-height panes side by side. The left pane shows a solid top view
 * and the right pane a wireframe front view. The constructor creates both viewports from the first
 * two layout settings entries, whose indexes match ViewportIds. It makes the left pane current and
 * active, sizes both panes, then applies the default view settings.
 */
using System.Numerics;
namespace AlbeDor.Engine3D.CameraManagement.Layouts;

public class TwoPanesVerticalLayout : BaseLayout
{
    public enum ViewportIds { Left, Right };

    public TwoPanesVerticalLayout(CameraFeatures cameraFeatures, Settings.LayoutSettings viewportLayout, UpdateViewportItemsCallback updateViewportItemsCallback)
        : base(cameraFeatures, viewportLayout)
    {
        ViewportDescription desc1 = DefaultTopLeft();
        ViewportDescription desc2 = DefaultTopRight();

        _viewports.Add(new(0, desc1, viewportLayout.ViewPortSettings[0], updateViewportItemsCallback));
        _viewports.Add(new(1, desc2, viewportLayout.ViewPortSettings[1], updateViewportItemsCallback));

        _currentViewport = _viewports[0];
        _activeViewport = _viewports[0];

        Restore();
        RestoreDefaultSettings();
    }

    /// <summary>
    /// Origins and sizes are taken from _windowSize before the base restore runs. A 1280×720 window
    /// gives two 640×720 panes, the right one starting at x 640.
    /// </summary>
    public override void Restore()
    {
        _viewports[0].SetOrigin(Vector2.Zero);
        _viewports[0].SetSize(new Vector2(0.5f * _windowSize.X, _windowSize.Y));

        _viewports[1].SetOrigin(new Vector2(0.5f * _windowSize.X, 0));
        _viewports[1].SetSize(new Vector2(0.5f * _windowSize.X, _windowSize.Y));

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
