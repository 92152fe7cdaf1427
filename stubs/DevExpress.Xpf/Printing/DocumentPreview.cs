// Plain stand-in for DevExpress.Xpf.DocumentViewer and DevExpress.Xpf.Printing (not served by any
// registry): thin WPF types that let the project's code compile and run; no vendor code. The
// preview holds its DocumentSource, zoom and page number and shows an empty scrollable page area;
// it draws, prints and lists no document pages.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Printing.PreviewControl.Native;

namespace DevExpress.Xpf.DocumentViewer
{
    public enum ZoomMode
    {
        Custom,
        ActualSize,
        PageLevel,
        FitToWidth,
        FitToVisible
    }

    /// <summary>The page area of a viewer: a ScrollViewer.</summary>
    public class DocumentPresenterControl : ContentControl
    {
        public DocumentPresenterControl()
        {
            ScrollViewer = new ScrollViewer { HorizontalScrollBarVisibility = ScrollBarVisibility.Auto };
            Content = ScrollViewer;
        }

        public ScrollViewer ScrollViewer { get; }
    }

    public class DocumentViewerControl : Control
    {
        public static readonly DependencyProperty DocumentSourceProperty = DependencyProperty.Register(nameof(DocumentSource), typeof(object),
            typeof(DocumentViewerControl), new PropertyMetadata(null, (d, e) => ((DocumentViewerControl)d).OnDocumentSourceChanged()));
        public static readonly DependencyProperty ZoomFactorProperty = DependencyProperty.Register(nameof(ZoomFactor), typeof(double),
            typeof(DocumentViewerControl), new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((DocumentViewerControl)d).RaiseEvent(new RoutedEventArgs(ZoomChangedEvent))));
        /// <summary>
        /// This stub only stores ZoomMode and never changes ZoomFactor from it, unlike the
        /// DevExpress viewer, which sets the zoom to fit the chosen mode.
        /// </summary>
        public static readonly DependencyProperty ZoomModeProperty = DependencyProperty.Register(nameof(ZoomMode), typeof(ZoomMode),
            typeof(DocumentViewerControl), new PropertyMetadata(ZoomMode.Custom));
        public static readonly DependencyProperty CurrentPageNumberProperty = DependencyProperty.Register(nameof(CurrentPageNumber), typeof(int),
            typeof(DocumentViewerControl), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((DocumentViewerControl)d).RaiseEvent(new RoutedEventArgs(CurrentPageNumberChangedEvent))));
        public static readonly DependencyProperty PageCountProperty = DependencyProperty.Register(nameof(PageCount), typeof(int),
            typeof(DocumentViewerControl));

        public static readonly RoutedEvent DocumentLoadedEvent = Register(nameof(DocumentLoaded));
        public static readonly RoutedEvent ZoomChangedEvent = Register(nameof(ZoomChanged));
        public static readonly RoutedEvent CurrentPageNumberChangedEvent = Register(nameof(CurrentPageNumberChanged));

        private static RoutedEvent Register(string name) =>
            EventManager.RegisterRoutedEvent(name, RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(DocumentViewerControl));

        static DocumentViewerControl()
        {
            var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
            presenter.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(DocumentPresenterProperty));
            TemplateProperty.OverrideMetadata(typeof(DocumentViewerControl),
                new FrameworkPropertyMetadata(new ControlTemplate(typeof(DocumentViewerControl)) { VisualTree = presenter }));
        }

        private static readonly DependencyProperty DocumentPresenterProperty = DependencyProperty.Register("DocumentPresenterElement",
            typeof(DocumentPresenterControl), typeof(DocumentViewerControl));

        public DocumentViewerControl()
        {
            SetValue(DocumentPresenterProperty, new DocumentPresenterControl());
            NavigateCommand = new NavigateToBookmarkCommand(this);
        }

        public object DocumentSource { get => GetValue(DocumentSourceProperty); set => SetValue(DocumentSourceProperty, value); }
        public double ZoomFactor { get => (double)GetValue(ZoomFactorProperty); set => SetValue(ZoomFactorProperty, value); }
        public ZoomMode ZoomMode { get => (ZoomMode)GetValue(ZoomModeProperty); set => SetValue(ZoomModeProperty, value); }
        public int CurrentPageNumber { get => (int)GetValue(CurrentPageNumberProperty); set => SetValue(CurrentPageNumberProperty, value); }
        public int PageCount { get => (int)GetValue(PageCountProperty); private set => SetValue(PageCountProperty, value); }

        public DocumentPresenterControl DocumentPresenter => (DocumentPresenterControl)GetValue(DocumentPresenterProperty);

        /// <summary>The shown document; it has no pages or bookmarks here.</summary>
        public DocumentViewModel Document { get; private set; } = new DocumentViewModel();

        /// <summary>Goes to a BookmarkNodeItem's page.</summary>
        public ICommand NavigateCommand { get; }

        public event RoutedEventHandler DocumentLoaded
        {
            add => AddHandler(DocumentLoadedEvent, value);
            remove => RemoveHandler(DocumentLoadedEvent, value);
        }

        public event RoutedEventHandler ZoomChanged
        {
            add => AddHandler(ZoomChangedEvent, value);
            remove => RemoveHandler(ZoomChangedEvent, value);
        }

        public event RoutedEventHandler CurrentPageNumberChanged
        {
            add => AddHandler(CurrentPageNumberChangedEvent, value);
            remove => RemoveHandler(CurrentPageNumberChangedEvent, value);
        }

        public void ScrollToVerticalOffset(double offset) => DocumentPresenter.ScrollViewer.ScrollToVerticalOffset(offset);

        /// <summary>
        /// Whatever DocumentSource is set, null included, this stub builds an empty document, sets
        /// PageCount to 0 and raises DocumentLoaded at once, while the DevExpress viewer loads the
        /// source and takes PageCount from its pages.
        /// </summary>
        private void OnDocumentSourceChanged()
        {
            Document = new DocumentViewModel();
            PageCount = 0;
            RaiseEvent(new RoutedEventArgs(DocumentLoadedEvent));
        }

        private sealed class NavigateToBookmarkCommand : ICommand
        {
            private readonly DocumentViewerControl _viewer;

            public NavigateToBookmarkCommand(DocumentViewerControl viewer) => _viewer = viewer;

            public event System.EventHandler CanExecuteChanged
            {
                add { }
                remove { }
            }

            public bool CanExecute(object parameter) => parameter is BookmarkNodeItem;

            public void Execute(object parameter)
            {
                if (parameter is BookmarkNodeItem bookmark)
                    _viewer.CurrentPageNumber = bookmark.PageIndex + 1;
            }
        }
    }
}

namespace DevExpress.Xpf.Printing
{
    /// <summary>A report preview; see DocumentViewerControl.</summary>
    public class DocumentPreviewControl : DevExpress.Xpf.DocumentViewer.DocumentViewerControl
    {
        public static readonly DependencyProperty ShowThumbnailsProperty = DependencyProperty.Register(nameof(ShowThumbnails), typeof(bool),
            typeof(DocumentPreviewControl));

        /// <summary>Stored only; no thumbnails are drawn.</summary>
        public bool ShowThumbnails { get => (bool)GetValue(ShowThumbnailsProperty); set => SetValue(ShowThumbnailsProperty, value); }

        /// <summary>Opens the print dialog; the stand-in has no pages to send.</summary>
        public void Print() => new PrintDialog().ShowDialog();
    }
}

namespace DevExpress.Xpf.Printing.PreviewControl.Native
{
    public class DocumentViewModel
    {
        private readonly List<BookmarkNodeItem> _bookmarks = new List<BookmarkNodeItem>();

        /// <summary>The bookmarks of the document, in document order (none here).</summary>
        public IEnumerable<BookmarkNodeItem> GetBookmarks() => _bookmarks;
    }

    public class BookmarkNodeItem
    {
        public string Title { get; set; }
        public int PageIndex { get; set; }
    }
}
