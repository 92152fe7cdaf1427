/*
 * Extends the one-image visualization page view model with a second image. It refreshes when the
 * model reports a change to the second file name and unsubscribes in Dispose. Its override of
 * GetGeneralPropertyColl places the picker and caption for the second image after those for the
 * first, so the inherited preview entry stays last in the standard list.
 */
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.Entities.Report;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Services;
using AlbeDor.ViewModel.Utils;
using System;
using System.Collections.Generic;

namespace AlbeDor.ViewModel.PropertyGridItems.Report
{
    public class ReportVisualizationPage2VM<T> : ReportVisualizationPage1VM<T> where T : LCReportVisualizationPage2
    {
        public ReportVisualizationPage2VM(T model, IProjectManager projectManager, IInteractionService interactionService, ISettingsService settingsService) : base(model, projectManager, interactionService, settingsService)
        {
            model.ImageFileName2Changed += Model_ImageFileNameChanged;
        }

        public override void Dispose()
        {
            Model.ImageFileName2Changed -= Model_ImageFileNameChanged;
            base.Dispose();
        }
        /// <summary>
        /// This handler shares its name with the private handler in the base class, but it is a
        /// separate method. The base constructor attaches its own handler to the first image event,
        /// and this one handles only the second.
        /// </summary>
        private void Model_ImageFileNameChanged()
        {
            DoRefresh();
        }

        public string ImageFileName2
        {
            get => Model.ImageFileName2; set => Model.ImageFileName2 = value;
        }

        public string ImageTitle2
        {
            get => Model.ImageTitle2; set => Model.ImageTitle2 = value;
        }

        protected override List<ControlDescription> GetGeneralPropertyColl()
        {
            var properties = base.GetGeneralPropertyColl();
            properties.Add(new()
            {
                PropertyName = nameof(ImageFileName2),
                DisplayName = Resources.FileName,
                Control = ControlEnum.ComboBoxLoadFile,
                ItemSource = Images,
                Category = Resources.Image2,
                Action = SelectImageFile2
            });

            properties.Add(new()
            {
                PropertyName = nameof(ImageTitle2),
                DisplayName = Resources.Caption,
                Control = ControlEnum.MultilineTextEdit,
                Category = Resources.Image2
            });
            return properties;
        }

        protected override List<ControlDescription> GetAttachPropertyColl()
        {
            return GetStandardPropertyColl();
        }
        /// <summary>
        /// A null or empty result from SelectFile is ignored. Any other result is written to the
        /// model's second image file name.
        /// </summary>
        private async void SelectImageFile2()
        {
            var fileName = await SelectFile();
            if (!string.IsNullOrEmpty(fileName))
                ImageFileName2 = fileName;
        }
    }
}
