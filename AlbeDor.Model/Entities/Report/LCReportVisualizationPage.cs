/*
 * Base for visualization pages. Each page reports its layout through PageType, starts visible, and
 * reads ParentId from its owning visualization section, or 0 when none is set.
 */
using AlbeDor.Model.Entities.Base;

namespace AlbeDor.Model.Entities.Report;

public abstract class LCReportVisualizationPage : LCBaseReportObject
{
    /// <summary>
    /// Each value carries a Description attribute string.
    /// </summary>
    public enum PageTypes
    {
        [System.ComponentModel.Description("ReportVisualization1")]
        Visualization1,

        [System.ComponentModel.Description("ReportVisualization2")]
        Visualization2,

        [System.ComponentModel.Description("ReportVisualization3")]
        Visualization3,
    }

    public LCReportVisualizationPage() : base()
    {
        Visible = true;
    }

    public abstract PageTypes PageType { get; }

    public LCReportVisualization Parent { get; set; }

    public override int ParentId => Parent?.Id ?? 0;
}
