/*
 * View model for a visualization page with one image. It refreshes whenever the model reports a
 * change to the first image file name, and it unsubscribes in Dispose before the base cleanup
 * runs. GetGeneralPropertyColl appends the file picker and caption editor for the first image to
 * the base list. GetStandardPropertyColl then appends the preview entry last, and the attached
 * list is that same standard list.
 */
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.Entities.Report;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Controls;
using AlbeDor.ViewModel.Services;
using AlbeDor.ViewModel.Utils;
using System;
using System.Collections.Generic;

namespace AlbeDor.ViewModel.PropertyGridItems.Report
{
    public class ReportVisualizationPage1VM<T> : ReportVisualizationPageVM<T> where T : LCReportVisualizationPage1
    {
        public ReportVisualizationPage1VM(T model, IProjectManager projectManager, IInteractionService interactionService, ISettingsService settingsService) : base(model, projectManager, interactionService, settingsService)
        {
            // The removal in Dispose must match this subscription; without it, the model's event
            // keeps a reference to this view model and goes on calling DoRefresh after disposal.
            model.ImageFileName1Changed += Model_ImageFileNameChanged;

            PreviewViewModel = new(model);
        }

        public override void Dispose()
        {
            Model.ImageFileName1Changed -= Model_ImageFileNameChanged;
            base.Dispose();
        }

        private void Model_ImageFileNameChanged()
        {
            DoRefresh();
        }

        public string ImageFileName1
        {
            get => Model.ImageFileName1; set => Model.ImageFileName1 = value;
        }

        public string ImageTitle1
        {
            get => Model.ImageTitle1; set => Model.ImageTitle1 = value;
        }

        public VisualizationPreviewViewModel PreviewViewModel { get; }

        protected override List<ControlDescription> GetStandardPropertyColl()
        {
            var coll = GetGeneralPropertyColl();

            coll.Add(new()
            {
                PropertyName = nameof(PreviewViewModel),
                Control = ControlEnum.DocVisualizationPreview,
                DisplayName = Resources.Preview,
                Category = Resources.Preview,
            });
            return coll;
        }

        /// <summary>
        /// This virtual hook lets a subclass add more image fields while the preview entry, which
        /// GetStandardPropertyColl appends afterwards, stays at the end of the list.
        /// </summary>
        protected virtual List<ControlDescription> GetGeneralPropertyColl()
        {
            var properties = base.GetStandardPropertyColl();

            properties.Add(new()
            {
                PropertyName = nameof(ImageFileName1),
                DisplayName = Resources.FileName,
                Control = ControlEnum.ComboBoxLoadFile,
                ItemSource = Images,
                Category = Resources.Image1,
                Action = SelectImageFile1
            });

            properties.Add(new()
            {
                PropertyName = nameof(ImageTitle1),
                DisplayName = Resources.Caption,
                Control = ControlEnum.MultilineTextEdit,
                Category = Resources.Image1
            });
            return properties;
        }

        protected override List<ControlDescription> GetAttachPropertyColl()
        {
            return GetStandardPropertyColl();
        }
        /// <summary>
        /// A null or empty result from SelectFile leaves ImageFileName1 as it is. Any other result
        /// is written to the model through the property setter.
        /// </summary>
        private async void SelectImageFile1()
        {
            var fileName = await SelectFile();
            if (!string.IsNullOrEmpty(fileName))
                ImageFileName1 = fileName;
        }
    }
}
