/*
 * Lays out the title page as one detail band, 1000 high, holding four multi-line labels. Each
 * label is bound to a field of the data source and placed by AddField at a fixed top.
 */
using System.Drawing;
using DevExpress.XtraReports.UI;

namespace AlbeDor.ViewModel.Reports
{
    /// <summary>
    /// The title page of the project report, filled from the ProjectInfo given as data source.
    /// </summary>
    public class LampTitle : XtraReport
    {
        public LampTitle()
        {
            ReportUnit = ReportUnit.WpfPixels;

            // The tops step by 60 while each label is 50 high, so the first three labels leave a
            // 10-pixel gap; the date sits lower, at 900.
            var detail = new DetailBand { HeightF = 1000 };
            AddField(detail, "Title", 300, 24f);
            AddField(detail, "ObjectAddress", 360, 14f);
            AddField(detail, "Description", 420, 12f);
            AddField(detail, "Date", 900, 12f);

            Bands.Add(new TopMarginBand());
            Bands.Add(detail);
            Bands.Add(new BottomMarginBand());
        }

        private static void AddField(Band band, string field, float top, float fontSize)
        {
            var label = new XRLabel { TopF = top, WidthF = 750, HeightF = 50, Multiline = true, Font = new Font("Segoe UI", fontSize, FontStyle.Regular) };
            label.DataBindings.Add(new XRBinding("Text", null, field));
            band.Controls.Add(label);
        }
    }
}
