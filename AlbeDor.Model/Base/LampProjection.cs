using System;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.Model.Base
{
    /// <summary>
    /// The cells of a raster that one lamp covers, one point per lamp pixel in pixel order. A
    /// lamp's colours are read from its points, so Points holds as many points as the lamp has
    /// pixels (a one-point projection of a many-pixel lamp repeats the point).
    /// </summary>
    public class LampProjection : ICloneable
    {
        public LampProjection(int lampId, int pixelsCount, int colorsCount)
        {
            LampId = lampId;
            PixelsCount = pixelsCount;
            ColorsCount = colorsCount;
            Points = new List<IntPoint>();
        }

        /// <summary>
        /// Settable, so lamp ids can be remapped when lamps are rebuilt.
        /// </summary>
        public int LampId { get; set; }

        public int PixelsCount { get; }

        public int ColorsCount { get; }

        public List<IntPoint> Points { get; private set; }

        public void AddPoint(IntPoint point)
        {
            Points.Add(point);
        }

        /// <summary>
        /// A copy with its own point list.
        /// </summary>
        public object Clone()
        {
            return new LampProjection(LampId, PixelsCount, ColorsCount) { Points = new List<IntPoint>(Points) };
        }

        /// <summary>
        /// "lampId|pixels|colors|x;y x;y ..." as the raster file keeps it.
        /// </summary>
        public override string ToString()
        {
            return $"{LampId}|{PixelsCount}|{ColorsCount}|{string.Join(" ", Points.Select(p => $"{p.X};{p.Y}"))}";
        }

        /// <summary>
        /// Reads what ToString wrote; a part that is missing or not a number reads as 0.
        /// </summary>
        public static LampProjection FromString(string input)
        {
            var parts = (input ?? string.Empty).Split('|');
            int.TryParse(parts.ElementAtOrDefault(0), out var lampId);
            int.TryParse(parts.ElementAtOrDefault(1), out var pixelsCount);
            int.TryParse(parts.ElementAtOrDefault(2), out var colorsCount);
            var projection = new LampProjection(lampId, pixelsCount, colorsCount);
            foreach (var point in (parts.ElementAtOrDefault(3) ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                projection.AddPoint(IntPoint.FromString(point));
            }
            return projection;
        }
    }

    public static class LampProjectionExtensions
    {
        /// <summary>
        /// A copy of the list with every projection copied, kept as the state before an edit.
        /// </summary>
        public static List<LampProjection> Clone(this List<LampProjection> projections)
        {
            return projections.Select(p => (LampProjection)p.Clone()).ToList();
        }
    }
}
