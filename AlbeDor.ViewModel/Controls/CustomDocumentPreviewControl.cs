/*
 * Extends the DevExpress document preview with a getter and setter for its vertical scroll
 * position; until DocumentPresenter and its ScrollViewer exist, the getter returns 0 and the
 * setter does nothing.
 */
using DevExpress.Xpf.Printing;

namespace AlbeDor.ViewModel.Controls
{
    public class CustomDocumentPreviewControl : DocumentPreviewControl
    {
        public double VerticalOffset()
        {
            if (DocumentPresenter == null || DocumentPresenter.ScrollViewer == null)
                return 0.0;
            return DocumentPresenter.ScrollViewer.VerticalOffset;
        }

        public void SetVerticalOffset(double newoffset)
        {
            if (DocumentPresenter == null || DocumentPresenter.ScrollViewer == null)
                return;
            ScrollToVerticalOffset(newoffset);
        }
    }
}
