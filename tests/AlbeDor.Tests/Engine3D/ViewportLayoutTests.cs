/*
 * Checks how layouts built from ViewportLayoutSettingsManager's defaults react to settings meant
 * for other pane counts. One test loads settings naming a maximized pane 5 into a four-pane layout
 * and expects the active pane to stay and nothing to be maximized. The other copies a one-pane
 * layout into a four-pane one and expects pane 0 to come out with the Free view type.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Engine3D.CameraManagement;
using AlbeDor.Engine3D.CameraManagement.Layouts;
using AlbeDor.Engine3D.CameraManagement.Settings;
using Xunit;

namespace AlbeDor.Tests.Engine3D;

public class ViewportLayoutTests
{
    [Fact]
    public void SettingsMaximizingAPaneTheLayoutLacksKeepItsActivePane()
    {
        var settings = new ViewportLayoutSettingsManager().Layouts.First(x => x.ViewportLayoutType == ViewportsLayoutType.FourPanes);
        var layout = new FourPanesLayout(CameraFeatures.Full, settings, _ => { });
        var active = layout.GetActiveViewport();

        // Saved by a layout with more panes than this one.
        settings.MaximizedViewPortId = 5;
        settings.RaiseSettingsLoaded();

        Assert.Same(active, layout.GetActiveViewport());
        Assert.False(layout.IsActiveViewportMaximized());
    }

    [Fact]
    public void CopyingFromALayoutWithFewerPanesCopiesThePanesItHas()
    {
        var manager = new ViewportLayoutSettingsManager();
        var four = new FourPanesLayout(CameraFeatures.Full, manager.Layouts.First(x => x.ViewportLayoutType == ViewportsLayoutType.FourPanes), _ => { });
        var one = new OnePaneLayout(CameraFeatures.Full, manager.Layouts.First(x => x.ViewportLayoutType == ViewportsLayoutType.OnePane), _ => { });

        four.CopyParams(one);

        four.GetViewport(0, out var pane);
        Assert.Equal(CameraViewType.Free, pane.GetSettings().ViewType.Value);
    }
}
