/*
 * Integer X/Y pixel position used to map lamps onto a raster.
 */
namespace Talneto.ControlX.Entities.Rasters;

public record struct CxPoint
{
    public int X;
    public int Y;
}
