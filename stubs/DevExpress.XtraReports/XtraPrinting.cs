// Plain stand-in for DevExpress.XtraPrinting (not served by any registry): data holders that let
// the project's code compile and run; no vendor code. The printing system raises its build events
// around a document build; it lays out no pages, so its page count is 0 and its document has no
// bookmarks.
using System;
using System.Collections.Generic;

namespace DevExpress.XtraPrinting
{
    public enum ImageSizeMode
    {
        Normal,
        Squeeze
    }

    public enum ImageAlignment
    {
        Default,
        MiddleCenter
    }

    public enum TextAlignment
    {
        TopLeft,
        MiddleCenter
    }

    public class BookmarkNode
    {
        public BookmarkNode(string text, int pageIndex)
        {
            Text = text;
            PageIndex = pageIndex;
        }

        public string Text { get; }
        public int PageIndex { get; }
        public List<BookmarkNode> Nodes { get; } = new List<BookmarkNode>();
    }

    /// <summary>A built document: its page count and document map.</summary>
    public class Document
    {
        public int PageCount { get; internal set; }
        public List<BookmarkNode> BookmarkNodes { get; } = new List<BookmarkNode>();
    }

    public class PrintingSystemBase
    {
        public event EventHandler BeforeBuildPages;
        public event EventHandler AfterBuildPages;

        public Document PrintingDocument { get; private set; } = new Document();

        public int PageCount => PrintingDocument.PageCount;

        /// <summary>Starts a new, empty document between the two build events.</summary>
        internal void BuildPages()
        {
            BeforeBuildPages?.Invoke(this, EventArgs.Empty);
            PrintingDocument = new Document();
            AfterBuildPages?.Invoke(this, EventArgs.Empty);
        }
    }
}
