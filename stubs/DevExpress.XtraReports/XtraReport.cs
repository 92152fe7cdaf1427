// Plain stand-in for DevExpress.XtraReports.UI (not served by any registry): data holders that let
// the project's code compile and run; no vendor code. A report is a tree of bands and controls with
// their texts, bookmarks, data bindings and data source; CreateDocument raises the printing
// system's build events but lays out no pages.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using DevExpress.Utils;
using DevExpress.XtraPrinting;

namespace DevExpress.XtraReports.UI
{
    public enum BandKind
    {
        TopMargin,
        ReportHeader,
        GroupHeader,
        Detail,
        ReportFooter,
        BottomMargin
    }

    public enum PageBreak
    {
        None,
        BeforeBand,
        AfterBand
    }

    public enum ReportUnit
    {
        HundredthsOfAnInch,
        WpfPixels
    }

    /// <summary>Binds a control property to a field of the report's data source.</summary>
    public class XRBinding
    {
        public XRBinding(string propertyName, object dataSource, string dataMember)
        {
            PropertyName = propertyName;
            DataSource = dataSource;
            DataMember = dataMember;
        }

        public string PropertyName { get; }
        public object DataSource { get; }
        public string DataMember { get; }
    }

    public class XRControlCollection : Collection<XRControl>
    {
        private readonly XRControl _owner;

        public XRControlCollection(XRControl owner) => _owner = owner;

        /// <summary>The child control with this name, or null.</summary>
        public XRControl this[string name] => this.FirstOrDefault(c => c.Name == name);

        protected override void InsertItem(int index, XRControl item)
        {
            item.Parent = _owner;
            base.InsertItem(index, item);
        }
    }

    public class XRControl : IDisposable
    {
        public XRControl()
        {
            Controls = new XRControlCollection(this);
        }

        public string Name { get; set; }
        public string Text { get; set; }
        public object Tag { get; set; }
        public bool Visible { get; set; } = true;
        public bool CanShrink { get; set; }
        public string Bookmark { get; set; }
        public XRControl BookmarkParent { get; set; }
        public Font Font { get; set; }
        public Color ForeColor { get; set; }
        public float WidthF { get; set; }
        public float HeightF { get; set; }
        public float LeftF { get; set; }
        public float TopF { get; set; }

        public PointF LocationF
        {
            get => new PointF(LeftF, TopF);
            set
            {
                LeftF = value.X;
                TopF = value.Y;
            }
        }

        public PointFloat LocationFloat
        {
            get => new PointFloat(LeftF, TopF);
            set
            {
                LeftF = value.X;
                TopF = value.Y;
            }
        }

        public XRControl Parent { get; internal set; }
        public XRControlCollection Controls { get; }
        public List<XRBinding> DataBindings { get; } = new List<XRBinding>();

        /// <summary>Raised after the control is printed; never raised here, as nothing is printed.</summary>
        public event EventHandler AfterPrint;

        /// <summary>The control with this name among the descendants, or null.</summary>
        public XRControl FindControl(string name, bool ignoreCase)
        {
            var comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            foreach (var control in Controls)
            {
                if (string.Equals(control.Name, name, comparison))
                    return control;
                var nested = control.FindControl(name, ignoreCase);
                if (nested != null)
                    return nested;
            }
            return null;
        }

        public virtual void Dispose()
        {
        }
    }

    public class XRLabel : XRControl
    {
        public bool Multiline { get; set; }
        public TextAlignment TextAlignment { get; set; } = TextAlignment.TopLeft;
    }

    public class XRLine : XRControl
    {
        public int LineWidth { get; set; } = 1;
    }

    public class XRPictureBox : XRControl
    {
        public string ImageUrl { get; set; }
        public ImageAlignment ImageAlignment { get; set; }
        public ImageSizeMode Sizing { get; set; }
    }

    public class XRSubreport : XRControl
    {
        public XtraReport ReportSource { get; set; }
    }

    public class XRTableOfContentsTitle
    {
        public string Text { get; set; }
    }

    public class XRTableOfContents : XRControl
    {
        public XRTableOfContentsTitle LevelTitle { get; } = new XRTableOfContentsTitle();
    }

    public abstract class Band : XRControl
    {
        protected Band(BandKind bandKind) => BandKind = bandKind;

        public BandKind BandKind { get; }
        public PageBreak PageBreak { get; set; }
    }

    public class TopMarginBand : Band
    {
        public TopMarginBand() : base(BandKind.TopMargin) { }
    }

    public class ReportHeaderBand : Band
    {
        public ReportHeaderBand() : base(BandKind.ReportHeader) { }
    }

    public class GroupHeaderBand : Band
    {
        public GroupHeaderBand() : base(BandKind.GroupHeader) { }
    }

    public class DetailBand : Band
    {
        public DetailBand() : base(BandKind.Detail) { }
    }

    public class ReportFooterBand : Band
    {
        public ReportFooterBand() : base(BandKind.ReportFooter) { }
    }

    public class BottomMarginBand : Band
    {
        public BottomMarginBand() : base(BandKind.BottomMargin) { }
    }

    public class BandCollection : Collection<Band>
    {
        private readonly XtraReport _owner;

        public BandCollection(XtraReport owner) => _owner = owner;

        /// <summary>The first band of this kind, or null.</summary>
        public Band this[BandKind bandKind] => this.FirstOrDefault(b => b.BandKind == bandKind);

        protected override void InsertItem(int index, Band item)
        {
            item.Parent = _owner;
            base.InsertItem(index, item);
        }
    }

    public class ReportPrintOptions
    {
        public bool PrintOnEmptyDataSource { get; set; }
    }

    public class XtraReport : XRControl
    {
        public XtraReport()
        {
            Bands = new BandCollection(this);
        }

        public BandCollection Bands { get; }
        public object DataSource { get; set; }
        public ReportUnit ReportUnit { get; set; } = ReportUnit.HundredthsOfAnInch;
        public ReportPrintOptions ReportPrintOptions { get; } = new ReportPrintOptions();
        /// <summary>
        /// CreateDocument never uses its buildPagesInBackground argument: both build events are
        /// raised synchronously before it returns, whereas DevExpress can go on building pages in
        /// the background when that argument is true.
        /// </summary>
        public PrintingSystemBase PrintingSystem { get; } = new PrintingSystemBase();

        /// <summary>Builds the document: raises BeforeBuildPages and AfterBuildPages; no pages are laid out.</summary>
        public void CreateDocument(bool buildPagesInBackground = true) => PrintingSystem.BuildPages();

        /// <summary>
        /// Writes the report as a PDF file. No pages are laid out here, so the file lists the
        /// visible texts of the bands and subreports in order, 50 lines a page, in Helvetica.
        /// </summary>
        public void ExportToPdf(string path)
        {
            var lines = new List<string>();
            void Collect(XRControl control)
            {
                if (!control.Visible) return;
                if (!string.IsNullOrEmpty(control.Text)) lines.Add(control.Text);
                if (control is XRSubreport { ReportSource: not null } sub) sub.ReportSource.Bands.ToList().ForEach(Collect);
                control.Controls.ToList().ForEach(Collect);
            }
            Bands.ToList().ForEach(Collect);
            var pages = lines.Select((l, i) => (l, i)).GroupBy(x => x.i / 50, x => x.l).Select(g => g.ToList()).DefaultIfEmpty(new List<string>()).ToList();
            string Escape(string s) => s.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)").Replace("\r", "").Replace("\n", " ");
            var objects = new List<string> { "<< /Type /Catalog /Pages 2 0 R >>", null, "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>" };
            var kids = new List<string>();
            foreach (var page in pages)
            {
                var content = "BT /F1 10 Tf 14 TL 50 800 Td " + string.Concat(page.Select(l => "(" + Escape(l) + ") ' ")) + "ET";
                objects.Add($"<< /Length {content.Length} >>\nstream\n{content}\nendstream");
                objects.Add($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents {objects.Count} 0 R >>");
                kids.Add($"{objects.Count} 0 R");
            }
            objects[1] = $"<< /Type /Pages /Kids [{string.Join(" ", kids)}] /Count {kids.Count} >>";
            var pdf = new System.Text.StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append($"xref\n0 {objects.Count + 1}\n0000000000 65535 f \n");
            offsets.ForEach(o => pdf.Append($"{o:D10} 00000 n \n"));
            pdf.Append($"trailer\n<< /Size {objects.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            System.IO.File.WriteAllBytes(path, System.Text.Encoding.Latin1.GetBytes(pdf.ToString()));
        }

        /// <summary>The control with this name in the report's bands, or null.</summary>
        public new XRControl FindControl(string name, bool ignoreCase)
        {
            var comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            foreach (var band in Bands)
            {
                if (string.Equals(band.Name, name, comparison))
                    return band;
                var found = band.FindControl(name, ignoreCase);
                if (found != null)
                    return found;
            }
            return base.FindControl(name, ignoreCase);
        }
    }
}
