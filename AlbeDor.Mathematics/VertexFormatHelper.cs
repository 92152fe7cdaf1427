using System.Collections.Generic;

namespace AlbeDor.Mathematics
{
    public static class VertexFormatHelper
    {
        /// <summary>
        /// Sums component counts: TextureCoordinate adds 2, ColorIndex adds 1, every other item
        /// adds 4. Empty input gives 0.
        /// </summary>
        public static int GetVertexElementsCount(IEnumerable<VertexFormatItem> coll)
        {
            var res = 0;
            foreach (var i in coll)
            {
                switch (i)
                {
                    case VertexFormatItem.TextureCoordinate: res += 2; break;
                    case VertexFormatItem.ColorIndex: res++; break;
                    default: res += 4; break;
                }
            }
            return res;
        }
    }
}
