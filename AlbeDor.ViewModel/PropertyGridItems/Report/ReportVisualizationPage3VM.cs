/*
 * Adds a third image to the two-image report visualization page view model. The image's file name
 * and caption are pass-through properties on the model, and both appear in the general property
 * list under the third-image category. The constructor subscribes to the model's third-file-name
 * change so the view refreshes. Dispose must undo that subscription before the base cleans up the
 * rest.
 */
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.Entities.Report;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Services;
using AlbeDor.ViewModel.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace AlbeDor.ViewModel.PropertyGridItems.Report
{
    public class ReportVisualizationPage3VM<T> : ReportVisualizationPage2VM<T> where T : LCReportVisualizationPage3
    {
        public ReportVisualizationPage3VM(T model, IProjectManager projectManager, IInteractionService interactionService, ISettingsService settingsService) : base(model, projectManager, interactionService, settingsService)
        {
            // The model keeps a reference to this view model through this handler until Dispose
            // removes it.
            model.ImageFileName3Changed += Model_ImageFileNameChanged;
        }

        /// <summary>
        /// Detaches the third-image handler here; the base Dispose detaches the others.
        /// </summary>
        public override void Dispose()
        {
            Model.ImageFileName3Changed -= Model_ImageFileNameChanged;
            base.Dispose();
        }

        /// <summary>
        /// This handler is attached only to the third-image event, so only a change to the third
        /// file name triggers this refresh.
        /// </summary>
        private void Model_ImageFileNameChanged()
        {
            this.DoRefresh();
        }


        public string ImageFileName3
        {
            get => Model.ImageFileName3;
            set => Model.ImageFileName3 = value;
        }

        public string ImageTitle3
        {
            get => Model.ImageTitle3;
            set => Model.ImageTitle3 = value;
        }


        protected override List<ControlDescription> GetGeneralPropertyColl()
        {
            var collection = base.GetGeneralPropertyColl();

            // Images is read each time the list is built, so the combo box offers the image files
            // currently in the visualization folder. Action makes the load-file button run
            // SelectImageFile3.
            collection.Add(new ControlDescription() { PropertyName = "ImageFileName3", DisplayName = Resources.FileName, Control = ControlEnum.ComboBoxLoadFile, ItemSource = Images, Category = Resources.Image3, Action = SelectImageFile3 });
            collection.Add(new ControlDescription() { PropertyName = "ImageTitle3", DisplayName = Resources.Caption, Control = ControlEnum.MultilineTextEdit, Category = Resources.Image3 });

            return collection;
        }

        /// <summary>
        /// Replaces whatever the two-image base returns, so the attach grid shows only the standard
        /// section properties.
        /// </summary>
        protected override List<ControlDescription> GetAttachPropertyColl()
        {
            return GetStandardPropertyColl();
        }

        /// <summary>
        /// Async void, so an exception that escapes SelectFile is not caught here. SelectFile
        /// returns an empty string on cancel or failure, which leaves the current file name as it is.
        /// </summary>
        private async void SelectImageFile3()
        {
            var fileName = await SelectFile();
            if (!string.IsNullOrEmpty(fileName))
                ImageFileName3 = fileName;
        }
    }


}
