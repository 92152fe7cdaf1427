/*
 * Configures the documentation room so that both its filter list and its selectable list come from
 * the types Helper.GetDerivedTypes returns for LCBaseReportObject.
 */
using AlbeDor.Global;
using AlbeDor.Model.Entities.Report;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Utils;
using System;
using System.Linq;

namespace AlbeDor.Model.Rooms
{
    public class DocumentationRoom : Room
    {
        public DocumentationRoom(SceneManager logicalTree, ILayoutManager layoutManager, IModeAnalyzer modeAnalyzer, IProjectManager projectManager) : base(logicalTree, layoutManager, modeAnalyzer, projectManager)
        {
            var list = Helper.GetDerivedTypes(typeof(LCBaseReportObject)).ToList();
            FilterTypes = [.. list];
            // Both properties refer to the same array instance, so changing an element through one
            // also shows through the other.
            SelectableTypes = FilterTypes;
        }

        public override Rooms Type => Rooms.Documentation;

    }
}
