/*
 * Undoable command that deletes report visualization pages. It removes them from the documentation
 * manager through a nested RemoveObjects command and also takes each page out of its parent. The
 * nested command is created inside Execute, and Undo calls the one from the most recent Execute.
 * Undo therefore depends on Execute having run first.
 */
using System.Collections.Generic;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.Model.LT;
using AlbeDor.Model.Entities.Base;
using AlbeDor.UI.Strings;
using AlbeDor.Model.Entities.Report;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
    public class RemoveVisualizationPage : IAppCommand
    {
        #region Fields
        private readonly DocumentationManager _documentationManager;
        private readonly List<LCReportVisualizationPage> _visualizationPages;
        /// <summary>
        /// Set only in Execute. It stays null until the command has executed once.
        /// </summary>
        private RemoveObjects _removeObjectsCommand;
        #endregion

        public RemoveVisualizationPage(DocumentationManager documentationManager, List<LCReportVisualizationPage> visualizationPages)
        {
            _documentationManager = documentationManager;
            _visualizationPages = visualizationPages;
            DisplayName = Resources.Remove;
        }

        #region IAppCommand
        public bool CommandChangesProject => true;
        public string DisplayName { get; set; }
        public void Execute()
        {
            // A new nested command is built on every Execute, so a redo after an undo works from
            // fresh state.
            _removeObjectsCommand = new RemoveObjects(_documentationManager, _visualizationPages);
            _removeObjectsCommand.Execute();
            foreach (var page in _visualizationPages)
            {
                // Each page is also removed from its own parent, which the nested command does not
                // do here.
                page.Parent.RemovePage(page);
            }
        }

        public void Undo()
        {
            _removeObjectsCommand.Undo();
            foreach (var page in _visualizationPages)
            {
                // Pages go back into their parents after the manager has the objects again, in the
                // same order as Execute.
                page.Parent.AddPage(page);
            }
        }
        #endregion
    }
}
