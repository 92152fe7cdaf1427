/*
 * Integer 2D point as a readonly record struct. It can be built from a 64-bit value packing both
 * coordinates or from "x;y" text.
 */
using System;
using AlbeDor.Mathematics;

namespace AlbeDor.Model.Base
{
    //
    // Summary:
    //     Represents a system.int.vector that specifies a point in two-dimensional space.
    /// <summary>
    /// Точка с целыми координатами
    /// </summary>
    public readonly record struct IntPoint(int X, int Y) : IEquatable<IntPoint>
    {
        public static readonly IntPoint Zero = new IntPoint(0, 0);
        public static readonly IntPoint MinusOne = new IntPoint(-1, -1);

        public readonly int X = X;
        public readonly int Y = Y;

        public IntPoint() : this(0, 0) { }

        /// <summary>
        /// The upper 32 bits become X and the lower 32 bits become Y, so (3L &lt;&lt; 32) | 7 gives
        /// (3, 7).
        /// </summary>
        public IntPoint(long z) : this((int)(z >> 32), (int)(z & 0xffffffff))
        {
        }

        public IntPoint WithOffset(int dx, int dy) => 
            new IntPoint(X + dx, Y + dy);

        /// <summary>
        /// Reads at most the first two ';'-separated pieces. A piece that fails TryParse leaves 0,
        /// so "5;x" and "5" both give (5, 0).
        /// </summary>
        public static IntPoint FromString(string input)
        {
            int counter = 0;
            int x = 0;
            int y = 0;

            foreach (var str in FastSplit.SplitLines(input, ';'))
            {
                switch (counter)
                {
                    case 0:
                        int.TryParse(str, out x);
                        break;
                    case 1:
                        int.TryParse(str, out y);
                        break;
                }
                counter++;
                // Stops after two pieces, so any further pieces are ignored.
                if (counter == 2) break;
            }
            return new IntPoint(x, y);
        }
    }
}
