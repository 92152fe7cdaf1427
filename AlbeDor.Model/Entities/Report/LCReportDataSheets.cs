/*
 * Data-sheets section holding a list of ReportLamp entries. Both constructors create the list, so
 * Lamps is never null, and callers fill it through the getter.
 */
using System.Collections.Generic;
using UIStrings = AlbeDor.UI.Strings.Resources;
namespace AlbeDor.Model.Entities.Report;
public class LCReportDataSheets : LCBaseReportChild
{
    public LCReportDataSheets()
    {
        Name = UIStrings.Datasheets;
        Lamps = new List<ReportLamp>();
    }

    public LCReportDataSheets(int id, string name, bool isVisible)
    {
        Id = id;
        Name = name;
        Visible = isVisible;
        Lamps = new List<ReportLamp>();
    }

    public List<ReportLamp> Lamps { get; }
}
