/*
 * Specification section. The parameterless constructor takes the localized name, and the other
 * sets id, name and visibility, overriding the visible default.
 */
using UIStrings = AlbeDor.UI.Strings.Resources;
namespace AlbeDor.Model.Entities.Report;
public class LCReportSpecification : LCBaseReportChild
{
    public LCReportSpecification() : base()
    {
        Name = UIStrings.Specification;
    }

    public LCReportSpecification(int id, string name, bool isVisible)
    {
        Id = id;
        Name = name;
        Visible = isVisible;
    }
}
