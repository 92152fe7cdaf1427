/*
 * Builds each lamp's data sheet in code. The constructor lays out a group header for the sheet
 * title and a detail band holding a series label, two pictures side by side and a two-column table
 * of captions and bound values. AddRow places each table row at a running top offset and then
 * moves that offset down, so the rows stack in the order they are added.
 */
using System.Drawing;
using DevExpress.XtraReports.UI;
using AlbeDor.UI.Strings;

namespace AlbeDor.ViewModel.Reports
{
    /// <summary>
    /// The data sheets: one detail band per ReportLamp of the data source, with the lamp image
    /// (xrImage), the photometry picture (xrPBright) and the lamp's data, under the group header
    /// xrHeaderPassport. DocumentationRoomVM binds the pictures and the LabelSeries bookmark by
    /// these names.
    /// </summary>
    public class LampPassport : XtraReport
    {
        public LampPassport()
        {
            ReportUnit = ReportUnit.WpfPixels;

            var group = new GroupHeaderBand { HeightF = 57f, PageBreak = PageBreak.BeforeBand };
            group.Controls.Add(new XRLabel { Name = "xrHeaderPassport", Font = new Font("Segoe UI", 15.75f, FontStyle.Regular), WidthF = 700 });

            // PageBreak.AfterBand starts each following lamp on a new page, and the group header's
            // BeforeBand puts the first sheet on a fresh page too.
            var detail = new DetailBand { PageBreak = PageBreak.AfterBand };
            var series = new XRLabel { Name = "LabelSeries", Font = new Font("Segoe UI", 12f, FontStyle.Regular), WidthF = 750, HeightF = 30 };
            series.DataBindings.Add(new XRBinding("Text", null, "Series"));
            detail.Controls.Add(series);
            detail.Controls.Add(new XRPictureBox { Name = "xrImage", TopF = 40, WidthF = 350, HeightF = 350 });
            detail.Controls.Add(new XRPictureBox { Name = "xrPBright", LeftF = 400, TopF = 40, WidthF = 350, HeightF = 350 });

            // The table starts at 400, just under the pictures, which start at 40 and are 350
            // high; ten rows of 25 end at 650.
            float top = 400;
            AddRow(detail, Resources.Name, "Name", ref top);
            AddRow(detail, Resources.Manufacturer, "Manufacturer", ref top);
            AddRow(detail, Resources.Power, "Watt", ref top);
            AddRow(detail, Resources.Flux, "LightFlux", ref top);
            AddRow(detail, Resources.Voltage, "VoltageType", ref top);
            AddRow(detail, Resources.Shape, "LampShape", ref top);
            AddRow(detail, Resources.Length, "Length", ref top);
            AddRow(detail, Resources.Width, "Width", ref top);
            AddRow(detail, Resources.Height, "Height", ref top);
            AddRow(detail, Resources.Weight, "Weight", ref top);

            Bands.Add(new TopMarginBand());
            Bands.Add(group);
            Bands.Add(detail);
            Bands.Add(new BottomMarginBand());
        }

        /// <summary>
        /// The caption sits at left 0 and is 300 wide, and the bound value sits at left 300 and is
        /// 450 wide, both 25 high. The top offset then grows by 25, so the next call lands below:
        /// for example, 400 in gives 425 out.
        /// </summary>
        private static void AddRow(Band band, string caption, string field, ref float top)
        {
            band.Controls.Add(new XRLabel { Text = caption, TopF = top, WidthF = 300, HeightF = 25 });
            var value = new XRLabel { LeftF = 300, TopF = top, WidthF = 450, HeightF = 25 };
            value.DataBindings.Add(new XRBinding("Text", null, field));
            band.Controls.Add(value);
            top += 25;
        }
    }
}
