/*
 * Sums the per-vertex component count for a vertex layout, where each listed item adds a fixed
 * count.
 */
using System.Collections.Generic;

namespace AlbeDor.Mathematics
{
    public static class VertexFormatHelper
    {
        public static int GetVertexElementsCount(IEnumerable<VertexFormatItem> coll)
        {
            var count = 0;
            foreach (var i in coll)
            {
                switch (i)
                {
                    case VertexFormatItem.TextureCoordinate: count += 2; break;
                    case VertexFormatItem.ColorIndex: count++; break;
                    // Position, Color, Normal, Tangent, Bitangent and any other value each add
                    // four.
                    default: count += 4; break;
                }
            }
            return count;
        }
    }
}
