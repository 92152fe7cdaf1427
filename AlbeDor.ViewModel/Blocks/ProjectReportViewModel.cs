/*
 * Hosts an XtraReport for a custom preview control and relays page, zoom, page-count and load
 * notifications to listeners through events. Assigning Report attaches one-shot handlers to the
 * report's printing system: before pages are built the preview's scroll offset is saved, after
 * they are built PageCount is stored and announced. When the preview reports the document loaded,
 * IsReportGenerated is set from PageCount and the saved offset is restored, so a rebuilt report
 * keeps its reading position. PreviewControl must be assigned before a report build or any preview
 * command, since these dereference it directly. Page and zoom events are raised only once a report
 * with pages exists.
 */
using DevExpress.Mvvm;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using AlbeDor.ViewModel.Services;
using AlbeDor.ViewModel.Controls;
using AlbeDor.Model.LT;
using DevExpress.Xpf.Printing.PreviewControl.Native;
using DevExpress.Xpf.DocumentViewer;

namespace AlbeDor.ViewModel.Blocks
{
    public class ProjectReportViewModel : Base.BlockVM
    {
        /// <summary>
        /// All events are raised with a null sender.
        /// </summary>
        public event EventHandler<int> PageNumberChanged;
        public event EventHandler<int> ZoomChanged;
        public event EventHandler<int> PageCountChanged;
        public event EventHandler PreviewLoaded;
        public event EventHandler DocumentGenerated;

        private Model.LT.DocumentationManager _documentationManager;
        private IInteractionService _interactionService;
        private int _pagenum;
        private int _pagecount;
        private double _zoomfactor;
        /// <summary>
        /// Vertical scroll offset captured just before a page build and restored when the rebuilt
        /// document loads.
        /// </summary>
        private double _oldoffset;
        private bool _isReportGenerated;

        public ProjectReportViewModel(Model.LT.DocumentationManager documentationManager, IInteractionService interactionService)
        {
            _interactionService = interactionService ?? throw new ArgumentNullException(nameof(interactionService));
            _documentationManager = documentationManager ?? throw new ArgumentNullException(nameof(documentationManager));
            _isReportGenerated = false;
            // Each command is always executable; the handlers ignore their argument and read the
            // view model's own properties instead.
            VmPageNumberChanged = new DelegateCommand<object>(VmPageNumberChangedExecute, true);
            VmZoomChanged = new DelegateCommand<object>(VmZoomChangedExecute, true);
            VmLoaded = new DelegateCommand<object>(VmWinLoaded, true);
            VmDocumentLoaded = new DelegateCommand<object>(VmWinDocumentLoaded, true);
        }
        public ICommand<object> VmPageNumberChanged { get; private set; }
        private void VmPageNumberChangedExecute(object obj)
        {
            // The PageNumber property is reported rather than the command argument, so it must
            // already hold the new page when the command fires.
            if (_isReportGenerated)
            {
                PageNumberChanged?.Invoke(null, PageNumber);
            }
        }
        public ICommand<object> VmZoomChanged { get; private set; }
        public ICommand<object> VmLoaded { get; private set; }
        public ICommand<object> VmDocumentLoaded { get; private set; }
        private void VmWinLoaded(Object obj)
        {
            PreviewLoaded?.Invoke(null, null);
        }

        private void VmWinDocumentLoaded(Object obj)
        {
            // A document with zero pages leaves IsReportGenerated false, which keeps the page and
            // zoom commands from raising events.
            IsReportGenerated = PageCount > 0;
            DocumentGenerated?.Invoke(null, EventArgs.Empty);
            // Restores the offset saved by the last BeforeBuildPages; it stays 0 until a build has
            // run.
            PreviewControl.SetVerticalOffset(_oldoffset);
        }
        private void VmZoomChangedExecute(object obj)
        {
             if (_isReportGenerated)
            {
                // ZoomFactor is a fraction and the event carries a truncated percent, e.g. 1.25
                // gives 125 and 0.333 gives 33.
                ZoomChanged?.Invoke(null, (int)(_zoomfactor * 100));
            }
        }
        /// <summary>
        /// Starts with an empty report so Report is not null before the first assignment.
        /// </summary>
        private DevExpress.XtraReports.UI.XtraReport _report = new DevExpress.XtraReports.UI.XtraReport();

        public XtraReport Report
        {
            get
            {
                return _report;
            }
            set
            {
                // Null is ignored and the current report stays in place.
                if (value is null)
                {
                    return;
                }
                _report = value;
                // Each handler removes itself when it first fires, so each assignment yields at
                // most one offset capture and one page-count update.
                _report.PrintingSystem.AfterBuildPages += PrintingSystemOnAfterBuildPages;
                _report.PrintingSystem.BeforeBuildPages += PrintingSystemOnBeforeBuildPages;
                // Starts building the document's pages, which fires the two handlers attached
                // above.
                _report.CreateDocument(false);
                NotifyPropertyChanged("Report");
            }
        }
        private void PrintingSystemOnBeforeBuildPages(object sender, EventArgs e)
        {
            _report.PrintingSystem.BeforeBuildPages -= PrintingSystemOnBeforeBuildPages;
            // Reads the offset before the preview shows the new pages, so PreviewControl must
            // already be set.
            _oldoffset = PreviewControl.VerticalOffset();
        }
        private void PrintingSystemOnAfterBuildPages(object sender, EventArgs e)
        {
            _report.PrintingSystem.AfterBuildPages -= PrintingSystemOnAfterBuildPages;
            // The page count comes from the printing system that raised the event.
            PageCount = ((PrintingSystemBase)sender).PageCount;
            PageCountChanged?.Invoke(null, PageCount);
        }
        public int PageNumber
        {
            get
            {
                return _pagenum;
            }
            set
            {
                _pagenum = value;
                NotifyPropertyChanged("PageNumber");
            }
        }
        public bool IsReportGenerated
        {
            get
            {
                return _isReportGenerated;
            }
            set
            {
                _isReportGenerated = value;
                NotifyPropertyChanged("IsReportGenerated");
            }
        }
        public int PageCount
        {
            get
            {
                return _pagecount;
            }
            set
            {
                _pagecount = value;
                NotifyPropertyChanged("PageCount");
            }
        }
        public double ZoomFactor
        {
            get
            {
                return _zoomfactor;
            }
            set
            {
                _zoomfactor = value;
                NotifyPropertyChanged("ZoomFactor");
            }
        }

        /// <summary>
        /// Searches the report's bookmark tree for the text of a bookmark on the given 1-based
        /// page, returning the first match over the top-level nodes or null; e.g. pagenum 3 matches
        /// a node whose PageIndex is 2.
        /// </summary>
        public string GetBookmarkByPageNum(int pagenum)
        {
            return Report.PrintingSystem.PrintingDocument.BookmarkNodes.Cast<BookmarkNode>()
                .Select(book => FindNode(book, pagenum))
                .FirstOrDefault(result => result != null);
        }

        public void Clear()
        {
            // The flag is reset through the field, so no notification is raised for it; the new
            // empty report then goes through the setter and is built like any other.
            Report.Dispose();
            _isReportGenerated = false;
            Report = new XtraReport();
        }
        public AlbeDor.ViewModel.Controls.CustomDocumentPreviewControl PreviewControl;
        private static string FindNode(DevExpress.XtraPrinting.BookmarkNode node, int pagenum)
        {
            foreach (DevExpress.XtraPrinting.BookmarkNode childNode in node.Nodes)
            {
                // Children are searched before their parent, so within one branch the deepest node
                // on that page wins.
                string result = FindNode(childNode, pagenum);
                if (result != null)
                {
                    return result;
                }
            }
            // PageIndex is 0-based, hence the pagenum - 1.
            return node.PageIndex == pagenum - 1 ? node.Text : null;
        }
        public void Print()
        {
            PreviewControl.Print();
        }
        /// <summary>
        /// Asks where to save and writes the generated report there as PDF.
        /// </summary>
        public void ExportReport()
        {
            _interactionService.ShowSelectSaveFileDialog(UI.Strings.Resources.ExportToPDF, "PDF (*.pdf)|*.pdf", "Report.pdf",
                path => Report.ExportToPdf(path));
        }
        public void Thumbnail()
        {
            bool showthumbnail = PreviewControl.ShowThumbnails;
            // Each call flips thumbnail visibility.
            PreviewControl.ShowThumbnails = !showthumbnail;
        }
        public void Scale(bool allpage)
        {
            // True fits a whole page in the view, false fits the page width.
            PreviewControl.ZoomMode = allpage ? ZoomMode.PageLevel : ZoomMode.FitToWidth;
        }
        /// <summary>
        /// Jumps to the first bookmark whose title matches exactly; nothing happens when there are
        /// no bookmarks or none matches.
        /// </summary>
        public void Navigate(string title)
        {
            var mapnodes = PreviewControl.Document.GetBookmarks().ToList();
            if (mapnodes.Count == 0) return;
            BookmarkNodeItem mapnode = mapnodes.FirstOrDefault(b => b.Title == title);
            if (mapnode != null)
            {
                PreviewControl.NavigateCommand.Execute(mapnode);
            }
        }
    }
}
