/*
 * Undoable command that swaps one page of a report visualization for another page at the same
 * position. Execute gives the incoming page the outgoing page's Id, Parent and Name. It then
 * removes the outgoing page and adds the incoming one through RemoveObjects and AddObjects
 * commands on the documentation manager, and finally replaces the page in the article at the saved
 * index. Undo reverses these steps in the opposite order, so Execute must run before Undo.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Report;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;

public class ChangeVisualizationPageType : IAppCommand {
    readonly DocumentationManager _documentationManager;
    readonly LCReportVisualization _visualizationArticle;
    readonly LCReportVisualizationPage _replaceableVisualizationPage;
    readonly LCReportVisualizationPage _visualizationPageToReplace;
    AddObjects _addObjectsCommand;
    RemoveObjects _removeObjectsCommand;
    int _itemIndex;

    public ChangeVisualizationPageType(DocumentationManager documentationManager,
        LCReportVisualization visualizationArticle,
        LCReportVisualizationPage replaceableVisualizationPage,
        LCReportVisualizationPage newVisualizationPage) {
        DisplayName = "Change Visualization Page Type";
        _documentationManager = documentationManager;
        _visualizationArticle = visualizationArticle;
        _replaceableVisualizationPage = replaceableVisualizationPage;
        _visualizationPageToReplace = newVisualizationPage;
    }

    public bool CommandChangesProject => true;
    public string DisplayName { get; set; }
    public void Execute() {
        // The index is taken before any removal so the replacement lands where the old page was; a
        // page at index 2 is replaced at index 2.
        _itemIndex = _visualizationArticle.IndexOfPage(_replaceableVisualizationPage);
        _visualizationPageToReplace.Id = _replaceableVisualizationPage.Id;
        _visualizationPageToReplace.Parent = _replaceableVisualizationPage.Parent;
        _visualizationPageToReplace.Name = _replaceableVisualizationPage.Name;
        _removeObjectsCommand = new RemoveObjects(_documentationManager, new LCReportVisualizationPage[]{_replaceableVisualizationPage}); 
        _removeObjectsCommand.Execute();
        _addObjectsCommand = new AddObjects(_documentationManager, new LCReportVisualizationPage[]{_visualizationPageToReplace});
        _addObjectsCommand.Execute();
        _visualizationArticle.RemovePage(_replaceableVisualizationPage);
        _visualizationArticle.InsertInto(_visualizationPageToReplace,_itemIndex);
    }

    public void Undo() {
        // Sub-commands are undone in reverse order of execution: the added page goes first, then
        // the removed page returns.
        _addObjectsCommand.Undo();
        _removeObjectsCommand.Undo();
        _visualizationArticle.RemovePage(_visualizationPageToReplace);
        _visualizationArticle.InsertInto(_replaceableVisualizationPage,
                                         _itemIndex);
    }
}
