/*
 * Contents section of a report. The parameterless form takes the localized default name, and the
 * other form sets id, name and visibility directly.
 */
using UIStrings = AlbeDor.UI.Strings.Resources;
namespace AlbeDor.Model.Entities.Report;
public class LCReportContents : LCBaseReportChild
{
    public LCReportContents() : base()
    {
        Name = UIStrings.Contents;
    }

    public LCReportContents(int id, string name, bool isVisible)
    {
        Id = id;
        Name = name;
        Visible = isVisible;
    }
}
