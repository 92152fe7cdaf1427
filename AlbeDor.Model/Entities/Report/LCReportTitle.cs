/*
 * Title section of a report, named with the localized documentation title unless id, name and
 * visibility are passed in.
 */
using UIStrings = AlbeDor.UI.Strings.Resources;
namespace AlbeDor.Model.Entities.Report;
public class LCReportTitle : LCBaseReportChild
{
    public LCReportTitle() : base()
    {
        Name = UIStrings.DocumentationTitle;
    }

    public LCReportTitle(int id, string name, bool isVisible)
    {
        Id = id;
        Name = name;
        Visible = isVisible;
    }
}
