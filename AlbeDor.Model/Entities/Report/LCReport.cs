/*
 * Top-level report holding one instance of each of five section types. Load rebuilds the sections
 * from a flat list of loaded objects: it takes the first object of each type and points its Parent
 * back at this report. GetIndexOf gives each section a fixed position from 0 to 4.
 */
using System.Collections.Generic;
using System.Linq;

using AlbeDor.CommonEntities.Interfaces;
using UIStrings = AlbeDor.UI.Strings.Resources;


namespace AlbeDor.Model.Entities.Report;

public class LCReport : LCBaseReportObject, ISaveLoad
{
    public LCReport()
    {
        Name = UIStrings.Report;
    }

    public LCReport(int id, string name)
    {
        Id = id;
        Name = name;
    }

    public LCReportTitle ReportTitle { get; set; }
    public LCReportContents ReportContents { get; set; }
    public LCReportSpecification ReportSpecification { get; set; }
    public LCReportDataSheets ReportDataSheets { get; set; }
    public LCReportVisualization ReportVisualization { get; set; }

    public void Save(string projectFolderPath)
    {

    }

    public void Load(List<ISaveLoad> primitives, int indexInPrimitives, string projectFolderPath)
    {
        // A section type absent from primitives leaves its property null, and any further
        // instances of the same type are ignored.
        ReportTitle = primitives.OfType<LCReportTitle>().FirstOrDefault();
        if (ReportTitle != null)
            ReportTitle.Parent = this;

        ReportContents = primitives.OfType<LCReportContents>().FirstOrDefault();
        if (ReportContents != null)
            ReportContents.Parent = this;

        ReportSpecification = primitives.OfType<LCReportSpecification>().FirstOrDefault();

        if (ReportSpecification != null)
            ReportSpecification.Parent = this;

        ReportDataSheets = primitives.OfType<LCReportDataSheets>().FirstOrDefault();
        if (ReportDataSheets != null)
            ReportDataSheets.Parent = this;

        ReportVisualization = primitives.OfType<LCReportVisualization>().FirstOrDefault();
        if (ReportVisualization != null)
            ReportVisualization.Parent = this;

        // The name is reset to the localized default after loading, replacing any name set
        // earlier.
        Name = UIStrings.Report;
    }

    public int GetIndexOf(LCBaseReportChild reportChild)
    {
        // Any other child, such as a ReportLamp, or a null argument falls to the discard and gets
        // 0, the same as the title.
        return reportChild switch
        {
            LCReportTitle => 0,
            LCReportContents => 1,
            LCReportSpecification => 2,
            LCReportDataSheets => 3,
            LCReportVisualization => 4,
            _ => 0,
        };
    }
}
