/*
 * Adds a project-info button to the report title's property grid. The button entry calls
 * OpenProjectInfoDialog, which asks the interaction service to show project information and passes
 * it a callback. When that callback runs, the project is marked as changed and this view model
 * refreshes.
 */
using AlbeDor.Model.Entities.Report;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Services;
using AlbeDor.ViewModel.Utils;
using System.Collections.Generic;
using System;

namespace AlbeDor.ViewModel.PropertyGridItems.Report
{
    public class ReportTitleVM : BaseReportChildVM<LCReportTitle>
    {
        private readonly IProjectManager _projectManager;
        private readonly IInteractionService _interactionService;

        public ReportTitleVM(LCReportTitle model, IProjectManager projectManager, IInteractionService interactionService) : base(model)
        {
            _projectManager = projectManager;
            _interactionService = interactionService;
        }
        /// <summary>
        /// The button entry below binds to this property through nameof, and its value is the same
        /// localized text used as the button caption.
        /// </summary>
        public string ProjectInfoButton => Resources.Menu_ProjectInfo;

        protected override List<ControlDescription> GetStandardPropertyColl()
        {
            var coll = base.GetStandardPropertyColl();

            coll.Add(new()
            {
                PropertyName = nameof(ProjectInfoButton),
                DisplayName = Resources.Menu_ProjectInfo,
                Control = ControlEnum.StandaloneButton,
                Category = Resources.Section,
                Action = OpenProjectInfoDialog,
                ActionTitle = Resources.Menu_ProjectInfo
            });
            return coll;
        }

        private void OpenProjectInfoDialog()
        {
            _interactionService.ShowProjectInfo(() =>
            {
                // Runs only when the interaction service invokes the callback. It sets the
                // project's changed flag first and then refreshes this view model.
                _projectManager.IsProjectChanged = true;
                DoRefresh();
            });
        }
    }
}
