/*
 * Shows the preview of a report visualization page: up to three image paths, their titles and
 * their visibility. The constructor subscribes to the change events of whichever page variants the
 * model is an instance of, and the handlers raise the matching property notifications. The getters
 * read the page on every call and return an empty string for variants the page is not. Dispose
 * removes exactly the handlers the constructor added.
 */
using AlbeDor.Model.Entities.Report;
using AlbeDor.ViewModel.Base;
using System;
using System.Windows;
namespace AlbeDor.ViewModel.Controls
{
    public class VisualizationPreviewViewModel : Notifier, IDisposable
    {
        private readonly LCReportVisualizationPage _model;
        public VisualizationPreviewViewModel(LCReportVisualizationPage visualizationPage)
        {
            _model = visualizationPage;
            // The three type checks are independent, not else-if, so a page that is an instance of
            // more than one variant subscribes to every matching set of events. Dispose repeats
            // the same checks so the subscriptions match.
            if (visualizationPage is LCReportVisualizationPage1 visualizationPage1)
            {
                visualizationPage1.ImageFileName1Changed += VisualizationPage1_ImageFileName1Changed;
                visualizationPage1.ImageTitle1Changed += VisualizationPage_ImageTitleChanged;
            }
            if (visualizationPage is LCReportVisualizationPage2 visualizationPage2)
            {
                visualizationPage2.ImageFileName2Changed += VisualizationPage2_ImageFileName2Changed;
                visualizationPage2.ImageTitle2Changed += VisualizationPage_ImageTitleChanged;
            }
            if (visualizationPage is LCReportVisualizationPage3 visualizationPage3)
            {
                visualizationPage3.ImageFileName3Changed += VisualizationPage3_ImageFileName3Changed;
                visualizationPage3.ImageTitle3Changed += VisualizationPage_ImageTitleChanged;
            }
        }

        private void VisualizationPage1_ImageFileName1Changed()
        {
            NotifyPropertyChanged(nameof(ImagePath1));
        }

        private void VisualizationPage2_ImageFileName2Changed()
        {
            NotifyPropertyChanged(nameof(ImagePath2));
        }

        private void VisualizationPage3_ImageFileName3Changed()
        {
            NotifyPropertyChanged(nameof(ImagePath3));
        }

        /// <summary>
        /// All three image title changes share this handler, so a change to any title re-notifies
        /// all three titles.
        /// </summary>
        private void VisualizationPage_ImageTitleChanged()
        {
            NotifyPropertyChanged(nameof(Image1Title));
            NotifyPropertyChanged(nameof(Image2Title));
            NotifyPropertyChanged(nameof(Image3Title));
        }

        public string ImagePath1
        {
            get
            {
                if (_model is LCReportVisualizationPage1 visualizationPage1)
                {
                    return visualizationPage1.ImageFile1FullPath;
                }
                return string.Empty;
            }
        }
        public string ImagePath2
        {
            get
            {
                if (_model is LCReportVisualizationPage2 visualizationPage2)
                {
                    return visualizationPage2.ImageFile2FullPath;
                }
                return string.Empty;
            }
        }
        public string ImagePath3
        {
            get
            {
                if (_model is LCReportVisualizationPage3 visualizationPage3)
                {
                    return visualizationPage3.ImageFile3FullPath;
                }
                return string.Empty;
            }
        }
        public string Image1Title
        {
            get
            {
                if (_model is LCReportVisualizationPage1 visualizationPage1)
                {
                    return visualizationPage1.ImageTitle1;
                }
                return string.Empty;
            }
        }

        public string Image2Title
        {
            get
            {
                if (_model is LCReportVisualizationPage2 visualizationPage2)
                {
                    return visualizationPage2.ImageTitle2;
                }
                return string.Empty;
            }
        }

        public string Image3Title
        {
            get
            {
                if (_model is LCReportVisualizationPage3 visualizationPage3)
                {
                    return visualizationPage3.ImageTitle3;
                }
                return string.Empty;
            }
        }

        public Visibility Image1Visibility => Visibility.Visible;
        /// <summary>
        /// Visibility follows the page type. Image 1 is always visible. Image 2 is collapsed only
        /// for Visualization1. Image 3 is visible only for Visualization3. Example: Visualization2
        /// shows images 1 and 2 and collapses image 3.
        /// </summary>
        public Visibility Image2Visibility => _model.PageType == LCReportVisualizationPage.PageTypes.Visualization1 ? Visibility.Collapsed : Visibility.Visible;
        public Visibility Image3Visibility => _model.PageType != LCReportVisualizationPage.PageTypes.Visualization3 ? Visibility.Collapsed : Visibility.Visible;
        /// <summary>
        /// The page's events hold delegates to this instance, so the page keeps the view model
        /// reachable and keeps calling its handlers until Dispose removes them.
        /// </summary>
        public void Dispose()
        {
            if (_model is LCReportVisualizationPage1 visualizationPage1)
            {
                visualizationPage1.ImageFileName1Changed -= VisualizationPage1_ImageFileName1Changed;
                visualizationPage1.ImageTitle1Changed -= VisualizationPage_ImageTitleChanged;
            }
            if (_model is LCReportVisualizationPage2 visualizationPage2)
            {
                visualizationPage2.ImageFileName2Changed -= VisualizationPage2_ImageFileName2Changed;
                visualizationPage2.ImageTitle2Changed -= VisualizationPage_ImageTitleChanged;
            }
            if (_model is LCReportVisualizationPage3 visualizationPage3)
            {
                visualizationPage3.ImageFileName3Changed -= VisualizationPage3_ImageFileName3Changed;
                visualizationPage3.ImageTitle3Changed -= VisualizationPage_ImageTitleChanged;
            }
        }
    }
}
