/*
 * Provides the fixed octant numbering used by the octree. It splits a cell at the midpoint of each
 * axis into eight child boxes and converts between lists of octant numbers and an 8-bit mask with
 * one bit per octant. GetChildBox defines the geometry behind every octant number, so GetBoxes,
 * GetByMask and the node builder all agree on which box a number means.
 */
using System.Collections.Generic;
using System.Numerics;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.SpatialIndex
{
    static class OctreeSplit
    {
        public const int OctantsCount = 8;

        /// <summary>
        /// Result index i is the box of octant i, which OctreeNode relies on when it indexes
        /// _childCells and _children by the same number.
        /// </summary>
        public static BoundingBox[] GetBoxes(ref BoundingBox parentCell)
        {
            var childBoxes = new BoundingBox[OctantsCount];
            for (int i = 0; i < OctantsCount; i++)
            {
                GetChildBox(in parentCell, i, out childBoxes[i]);
            }
            return childBoxes;
        }

        /// <summary>
        /// Tests bit octant of mask. Example: mask 0b00100100 yields boxes for octants 2 and 5
        /// only, and child is default for the rest.
        /// </summary>
        public static bool GetByMask(in BoundingBox parent, byte mask, int octant, out BoundingBox child)
        {
            mask >>= octant;
            if ((mask & 1) == 1)
            {
                GetChildBox(in parent, octant, out child);
                return true;
            }

            child = default;
            return false;
        }

        /// <summary>
        /// Each value is cut to its low three bits first, so 9 sets the same bit as 1, and repeated
        /// octants set the same bit once.
        /// </summary>
        public static byte GetMask(List<int> octants)
        {
            byte mask = 0;

            foreach (var octantRaw in octants)
            {
                var octant = octantRaw & 0b111; // 0..7
                mask |= (byte)(1 << octant);    // set bit
            }

            return mask;
        }

        /// <summary>
        /// Bit 2 of the octant (value 4) selects the upper Y half. The low two bits step around the
        /// X–Z quadrants in the order 0, 1, 2, 3. Example: parent (0,0,0)–(10,10,10) and octant 6
        /// give (5,5,5)–(10,10,10).
        /// </summary>
        public static void GetChildBox(in BoundingBox parentCell, int octant, out BoundingBox box)
        {
            float minX = parentCell.Minimum.X;
            float halfX = (parentCell.Minimum.X + parentCell.Maximum.X) / 2.0f;
            float maxX = parentCell.Maximum.X;

            float minY = parentCell.Minimum.Y;
            float halfY = (parentCell.Minimum.Y + parentCell.Maximum.Y) / 2.0f;
            float maxY = parentCell.Maximum.Y;

            float minZ = parentCell.Minimum.Z;
            float halfZ = (parentCell.Minimum.Z + parentCell.Maximum.Z) / 2.0f;
            float maxZ = parentCell.Maximum.Z;

            Vector3 leftBottomNear;
            Vector3 rightTopFar;

            switch (octant)
            {
                case 0: // L-B-N
                    leftBottomNear = new Vector3(minX, minY, minZ);
                    rightTopFar = new Vector3(halfX, halfY, halfZ);
                    break;

                case 1: // L-B-F
                    leftBottomNear = new Vector3(minX, minY, halfZ);
                    rightTopFar = new Vector3(halfX, halfY, maxZ);
                    break;

                case 2: // R-B-F
                    leftBottomNear = new Vector3(halfX, minY, halfZ);
                    rightTopFar = new Vector3(maxX, halfY, maxZ);
                    break;

                case 3: // R-B-N
                    leftBottomNear = new Vector3(halfX, minY, minZ);
                    rightTopFar = new Vector3(maxX, halfY, halfZ);
                    break;

                case 4: // L-T-N
                    leftBottomNear = new Vector3(minX, halfY, minZ);
                    rightTopFar = new Vector3(halfX, maxY, halfZ);
                    break;

                case 5: // L-T-F
                    leftBottomNear = new Vector3(minX, halfY, halfZ);
                    rightTopFar = new Vector3(halfX, maxY, maxZ);
                    break;

                case 6: // R-T-F
                    leftBottomNear = new Vector3(halfX, halfY, halfZ);
                    rightTopFar = new Vector3(maxX, maxY, maxZ);
                    break;

                case 7: // R-T-N
                    leftBottomNear = new Vector3(halfX, halfY, minZ);
                    rightTopFar = new Vector3(maxX, maxY, halfZ);
                    break;

                default:
                    // An invalid octant falls back to octant 0's bounding box.
                    leftBottomNear = new Vector3(minX, minY, minZ);
                    rightTopFar = new Vector3(halfX, halfY, halfZ);
                    break;
            }
            box = new BoundingBox(leftBottomNear, rightTopFar);
        }
    }
}
