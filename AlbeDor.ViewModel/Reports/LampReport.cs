using System.Drawing;
using DevExpress.XtraReports.UI;
using AlbeDor.UI.Strings;

namespace AlbeDor.ViewModel.Reports
{
    /// <summary>
    /// The project report: the table of contents in the report header, the fixture list (one
    /// detail row per ReportLamp of the data source) under its group header, and the data sheets
    /// subreport in the footer. DocumentationRoomVM finds the parts by the control names set here.
    /// </summary>
    public class LampReport : XtraReport
    {
        /// <summary>
        /// How many front pages (title, contents) come before the numbered pages.
        /// </summary>
        public int shownumpagefrom;

        public LampReport()
        {
            ReportUnit = ReportUnit.WpfPixels;
            ReportPrintOptions.PrintOnEmptyDataSource = true;

            var header = new ReportHeaderBand();
            header.Controls.Add(new XRTableOfContents { Name = "xrTableOfContents1", WidthF = 750 });

            var group = new GroupHeaderBand { HeightF = 57f, PageBreak = PageBreak.BeforeBand };
            group.Controls.Add(new XRLabel { Name = "xrHeaderVedomost", Font = new Font("Segoe UI", 15.75f, FontStyle.Regular), WidthF = 700 });
            AddCaption(group, Resources.Name, 0, 30, 220);
            AddCaption(group, Resources.Manufacturer, 220, 30, 150);
            AddCaption(group, Resources.Series, 370, 30, 150);
            AddCaption(group, Resources.Power, 520, 30, 80);
            AddCaption(group, Resources.Flux, 600, 30, 80);

            var detail = new DetailBand();
            AddField(detail, "Name", 0, 220);
            AddField(detail, "Manufacturer", 220, 150);
            AddField(detail, "Series", 370, 150);
            AddField(detail, "Watt", 520, 80);
            AddField(detail, "LightFlux", 600, 80);
            AddField(detail, "Quantity", 680, 70);

            var footer = new ReportFooterBand();
            footer.Controls.Add(new XRSubreport { Name = "subreportpass", CanShrink = true });

            Bands.Add(new TopMarginBand());
            Bands.Add(header);
            Bands.Add(group);
            Bands.Add(detail);
            Bands.Add(footer);
            Bands.Add(new BottomMarginBand());
        }

        private static void AddCaption(Band band, string text, float left, float top, float width)
        {
            band.Controls.Add(new XRLabel { Text = text, LeftF = left, TopF = top, WidthF = width, HeightF = 25 });
        }

        private static void AddField(Band band, string field, float left, float width)
        {
            var label = new XRLabel { LeftF = left, WidthF = width, HeightF = 25 };
            label.DataBindings.Add(new XRBinding("Text", null, field));
            band.Controls.Add(label);
        }
    }
}
