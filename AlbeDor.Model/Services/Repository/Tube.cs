/*
 * Generates vertices for a capped prism along +Y, from 0 to Length, in an order a strip can walk.
 * The order is a top cap, then PixelCount + 1 side segments, then a bottom cap, each made of
 * nFaces + 1 vertex pairs. W holds an integer segment tag.
 */
using System.Numerics;

namespace AlbeDor.Model.Services.Repository
{
    using System;

    public class Tube {
        private readonly TubeParams _tubeParams;

        public Vector4[] Vertices { get; }

        public Tube(TubeParams tubeParams, int maxFaces) {
            _tubeParams = tubeParams;
            Vertices = GetVertices(maxFaces);
        }

        private Vector4[] GetVertices(int nFaces) {
            // With PixelCount 2 and 4 faces, sY is 3 and sX is 10, giving (3 + 2) * 10 = 50
            // vertices and segments of Length / 3.
            int sY = _tubeParams.PixelCount + 1;
            int sX = nFaces * 2 + 2;
            float sYLen = _tubeParams.Length / sY;

            var vertices = new Vector4[(sY + 2) * sX];

            Vector2[] circlePoints = GetCirclePoints(_tubeParams.Diameter, nFaces, (float)Math.PI / nFaces);

            //Делаем верхнюю плоскость
            int i = 0; int tag = 0;
            for (int x = 0; x < nFaces + 1; ++x) {
                vertices[i++] = new Vector4(0, 0, 0, tag);
                vertices[i++] = new Vector4(circlePoints[x].X, 0, circlePoints[x].Y, tag);
            }
            // Tags rise only across inner segments. With sY 3, segment 0 is tagged 0/0, segment 1
            // gets 0 below and 1 above, and segment 2 gets 1/1, so the caps are tagged 0 and 1.
            for (int y = 0; y < sY; ++y) {
                int flgY = 1;
                //Признак торцевой стороны должен быть false
                if (y == 0 || y >= sY - 1) {
                    flgY = 0;
                }
                for (int x = 0; x < nFaces + 1; ++x) {
                    vertices[i++] = new Vector4(circlePoints[x].X, sYLen * y, circlePoints[x].Y, tag);
                    vertices[i++] = new Vector4(circlePoints[x].X, sYLen * (y + 1), circlePoints[x].Y, tag + flgY);
                }
                tag += flgY;
            }
            //Делаем нижнюю плоскость
            for (int x = 0; x < nFaces + 1; ++x) {
                vertices[i++] = new Vector4(circlePoints[x].X, sYLen * sY, circlePoints[x].Y, tag);
                vertices[i++] = new Vector4(0, sYLen * sY, 0, tag);
            }
            return vertices;
        }

        /// <summary>
        /// Points start pi/count off the axis with decreasing angle, so 4 faces give an
        /// axis-aligned square, and the last point repeats the first to close the ring.
        /// </summary>
        private Vector2[] GetCirclePoints(float diameter, int count, float begAngle) {
            var pt = new Vector2[count + 1];
            for (int i = 0; i < count; ++i) {
                float angle = -(2.0f * (float)Math.PI * i) / count + begAngle;
                pt[i].X = diameter * (float)Math.Sin(angle) / 2.0f;
                pt[i].Y = diameter * (float)Math.Cos(angle) / 2.0f;
            }
            pt[count] = pt[0];
            return pt;
        }
    }
}
