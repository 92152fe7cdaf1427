/*
 * Two IntPoint orderings for sorting, both ranking lower Y first; one sorts every row by ascending
 * X, the other alternates the X direction per row, giving a snake path.
 */
using System.Collections.Generic;
using AlbeDor.Model.Base;

namespace AlbeDor.Model.Tools
{
    public class IntPointComparer : IComparer<IntPoint>
    {
        public int Compare(IntPoint p1, IntPoint p2)
        {
            //这种比较方式得到的点是按照从上到下，从左到右顺序排列的
            if (p1.Y > p2.Y) return 1;
            if (p1.Y < p2.Y) return -1;
            if (p1.X == p2.X) return 0;
            if (p1.X > p2.X) return 1;
            return -1;
        }
    }
    public class IntPointSnakeComparer : IComparer<IntPoint>
    {
        public int Compare(IntPoint p1, IntPoint p2)
        {
            if (p1.Y == p2.Y)
            {
                if (p1.X == p2.X)
                    return 0;
                // Even rows sort X descending, other rows ascending: row 2 puts (5,2) before
                // (3,2), row 1 puts (3,1) before (5,1).
                if(p1.Y % 2 == 0)
                {
                    if (p1.X > p2.X)
                        return -1;
                    return 1;
                }
                if (p1.X > p2.X)
                    return 1;
                return -1;
            }
            // Different rows compare by Y alone, whatever their parity.
            if (p1.Y > p2.Y)
                return 1;
            return -1;
        }
    }
}
