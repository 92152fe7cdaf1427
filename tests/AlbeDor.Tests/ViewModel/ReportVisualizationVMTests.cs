/*
 * Checks that the Add action of a visualization section, taken from the panel's Standart
 * appearance map, adds a new page on each call and names the first page from NewPageTitle.
 * ProjectInFolder answers IProjectManager calls through DispatchProxy: it returns a folder for the
 * project path and defaults for the rest.
 */
using System.Reflection;
using AlbeDor.CommonEntities;
using AlbeDor.Core.Services.VersionControlEx;
using AlbeDor.Model.Entities.Report;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Tools;
using AlbeDor.Tests.Model.Projects;
using AlbeDor.ViewModel.PropertyGridItems.Report;
using AlbeDor.ViewModel.Base;
using Xunit;

namespace AlbeDor.Tests.ViewModel;

/// <summary>
/// The property panel of a visualization section, whose Add button adds the page built in its fields.
/// </summary>
[Collection(nameof(HistoryCommandBuilder))]
public class ReportVisualizationVMTests
{
    [Fact]
    public void AddClickedTwice_AddsTwoPages_TheFirstWithTheEnteredTitle()
    {
        var scenarios = new ScenarioManager(new VersionControlManager(), null);
        var projectManager = ProjectInFolder.Create(TestFolders.NewFolder());
        var docs = new DocumentationManager(null, null);
        // The section takes its id from the documentation manager and is added to it before the
        // history is set up.
        var section = new LCReportVisualization { Id = docs.GetNewCurrentId(), Name = "Visualization" };
        docs.AddObjects(section);
        TimelineRoom.WithHistory(scenarios, projectManager, DispatchProxy.Create<ISelection, EmptySelection>(), docs);
        var panel = new ReportVisualizationVM<LCReportVisualization>(section, projectManager, null, new SettingsService(), docs);
        // The Add action is taken from the Standart map entry for AddButton, the same action the
        // view would call.
        var add = panel.GetVisualAppearenceMap(VisualAppearenceTypes.Standart).Single(x => x.PropertyName == nameof(panel.AddButton)).Action;

        panel.NewPageTitle = "Hall";
        add();
        add();

        // Distinct counts two separate pages, so the second call did not add the first page again.
        Assert.Equal(2, section.Pages.Distinct().Count());
        Assert.Equal("Hall", section.Pages.First().Name);
    }
}

/// <summary>
/// A project manager whose project lies in the given folder; other members answer defaults.
/// </summary>
public class ProjectInFolder : DispatchProxy
{
    private string? _folder;

    public static IProjectManager Create(string folder)
    {
        var manager = Create<IProjectManager, ProjectInFolder>();
        ((ProjectInFolder)(object)manager)._folder = folder;
        return manager;
    }

    protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
    {
        // Only GetProjectPath returns the folder.
        if (targetMethod!.Name == nameof(IProjectManager.GetProjectPath))
        {
            return _folder;
        }
        // typeof(void) counts as a value type, so it is excluded here; value types get their
        // default, such as 0 or false, and reference types get null.
        return targetMethod.ReturnType.IsValueType && targetMethod.ReturnType != typeof(void)
            ? Activator.CreateInstance(targetMethod.ReturnType)
            : null;
    }
}
