/*
 * Checks that a two-image report page panel stops following its page once it is disposed: setting
 * the first image's file name afterwards raises no Refresh.
 */
using AlbeDor.CommonEntities;
using AlbeDor.Model.Entities.Report;
using AlbeDor.Tests.Model.Projects;
using AlbeDor.ViewModel.PropertyGridItems.Report;
using Xunit;

namespace AlbeDor.Tests.ViewModel;

/// <summary>
/// The property panel of a two-image report page.
/// </summary>
public class ReportVisualizationPage2VMTests
{
    [Fact]
    public void DisposedPanel_NoLongerRefreshesWhenTheFirstImageChanges()
    {
        var folder = TestFolders.NewFolder();
        var page = new LCReportVisualizationPage2(folder) { Name = "Hall" };
        var panel = new ReportVisualizationPage2VM<LCReportVisualizationPage2>(page, ProjectInFolder.Create(folder), null, new SettingsService());
        var refreshes = 0;
        panel.Refresh += (_, _) => refreshes++;

        // Dispose comes before the change, so any Refresh raised by the change would leave the
        // counter above zero.
        panel.Dispose();
        page.ImageFileName1 = "hall.png";

        Assert.Equal(0, refreshes);
    }
}
