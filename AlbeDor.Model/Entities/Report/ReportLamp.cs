/*
 * Plain data for one lamp entry of the data sheets, kept in LCReportDataSheets.Lamps. As a report
 * child it starts visible and can take a Parent.
 */
namespace AlbeDor.Model.Entities.Report;
public class ReportLamp : LCBaseReportChild
{
    public string Series { get; set; }
    public string LightType { get; set; }
    public string LightFlux { get; set; }
    public string Quantity { get; set; }
    public string Watt { get; set; }
    public string VoltageType { get; set; }
    public string ChangeMe { get; set; }
    /// <summary>
    /// Size and weight are floats, and every other value, including quantity and flux, is kept as a
    /// string.
    /// </summary>
    public float Height { get; set; }
    public float Width { get; set; }
    public float Weight { get; set; }
    public string LampShape { get; set; }
    public float Length { get; set; }
    public string IesImagePath { get; set; }
    public string Manufacturer { get; set; }
    public string LampImage { get; set; }
}
