// Stand-in for the netDxf library (not served by any registry): a small reader of ASCII DXF drawings,
// written from this project's callers and the public DXF reference.
using netDxf.Blocks;

namespace netDxf.Entities
{
    /// <summary>
    /// Base of every drawing entity read from the ENTITIES or BLOCKS section.
    /// </summary>
    public abstract class EntityObject
    {
    }

    public class Line : EntityObject
    {
        public Vector3 StartPoint { get; set; }
        public Vector3 EndPoint { get; set; }
    }

    public class LwPolylineVertex
    {
        public LwPolylineVertex(Vector2 position, double bulge = 0)
        {
            Position = position;
            Bulge = bulge;
        }

        public Vector2 Position { get; set; }

        /// <summary>
        /// Tangent of a quarter of the arc angle up to the next vertex; 0 is a straight segment,
        /// a negative value turns clockwise.
        /// </summary>
        public double Bulge { get; set; }
    }

    /// <summary>
    /// LWPOLYLINE: 2D vertexes with bulges at one elevation.
    /// </summary>
    public class LwPolyline : EntityObject
    {
        public List<LwPolylineVertex> Vertexes { get; } = new List<LwPolylineVertex>();
        public bool IsClosed { get; set; }
        public double Elevation { get; set; }
    }

    public class PolylineVertex
    {
        public PolylineVertex(Vector3 position)
        {
            Position = position;
        }

        public Vector3 Position { get; set; }
    }

    /// <summary>
    /// POLYLINE with its VERTEX entities (bulges of old-style polylines are not kept).
    /// </summary>
    public class Polyline : EntityObject
    {
        public List<PolylineVertex> Vertexes { get; } = new List<PolylineVertex>();
        public bool IsClosed { get; set; }
    }

    public class Circle : EntityObject
    {
        public Vector3 Center { get; set; }
        public double Radius { get; set; }
    }

    /// <summary>
    /// Drawn counterclockwise from StartAngle to EndAngle, both in degrees.
    /// </summary>
    public class Arc : EntityObject
    {
        public Vector3 Center { get; set; }
        public double Radius { get; set; }
        public double StartAngle { get; set; }
        public double EndAngle { get; set; }
    }

    /// <summary>
    /// MajorAxis and MinorAxis are full lengths (twice the semi-axes); Rotation is the angle of the
    /// major axis in degrees; StartAngle and EndAngle are polar angles in degrees measured from the
    /// major axis.
    /// </summary>
    public class Ellipse : EntityObject
    {
        public Vector3 Center { get; set; }
        public double MajorAxis { get; set; }
        public double MinorAxis { get; set; }
        public double Rotation { get; set; }
        public double StartAngle { get; set; }
        public double EndAngle { get; set; } = 360;
        public bool IsFullEllipse => Math.Abs(Math.Abs(EndAngle - StartAngle) - 360) < 1e-9;
    }

    public class SplineVertex
    {
        public SplineVertex(Vector3 position, double weight = 1)
        {
            Position = position;
            Weight = weight;
        }

        public Vector3 Position { get; set; }
        public double Weight { get; set; }
    }

    /// <summary>
    /// A NURBS curve: control points with weights, a knot vector and a degree.
    /// </summary>
    public class Spline : EntityObject
    {
        public List<SplineVertex> ControlPoints { get; } = new List<SplineVertex>();
        public List<Vector3> FitPoints { get; } = new List<Vector3>();
        public double[] Knots { get; set; } = Array.Empty<double>();
        public short Degree { get; set; } = 3;

        /// <summary>
        /// Points along the curve, evenly spaced in the knot range; a spline given only by fit
        /// points returns those points.
        /// </summary>
        public List<Vector3> PolygonalVertexes(int precision)
        {
            int n = ControlPoints.Count;
            if (n == 0)
            {
                return new List<Vector3>(FitPoints);
            }
            int p = Math.Min(Degree, (short)(n - 1));
            double[] knots = Knots.Length == n + p + 1 ? Knots : ClampedKnots(n, p);
            double start = knots[p];
            double end = knots[n];
            var points = new List<Vector3>(precision);
            for (int i = 0; i < precision; i++)
            {
                double u = start + (end - start) * i / (precision - 1);
                points.Add(Evaluate(knots, p, u));
            }
            return points;
        }

        private static double[] ClampedKnots(int n, int p)
        {
            var knots = new double[n + p + 1];
            for (int i = 0; i < knots.Length; i++)
            {
                knots[i] = i <= p ? 0 : i >= n ? n - p : i - p;
            }
            return knots;
        }

        /// <summary>
        /// De Boor's algorithm in homogeneous coordinates.
        /// </summary>
        private Vector3 Evaluate(double[] knots, int p, double u)
        {
            int n = ControlPoints.Count;
            int k = p;
            while (k < n - 1 && u >= knots[k + 1])
            {
                k++;
            }
            var d = new double[p + 1, 4];
            for (int j = 0; j <= p; j++)
            {
                var cp = ControlPoints[j + k - p];
                d[j, 0] = cp.Position.X * cp.Weight;
                d[j, 1] = cp.Position.Y * cp.Weight;
                d[j, 2] = cp.Position.Z * cp.Weight;
                d[j, 3] = cp.Weight;
            }
            for (int r = 1; r <= p; r++)
            {
                for (int j = p; j >= r; j--)
                {
                    double denominator = knots[j + 1 + k - r] - knots[j + k - p];
                    double alpha = denominator == 0 ? 0 : (u - knots[j + k - p]) / denominator;
                    for (int c = 0; c < 4; c++)
                    {
                        d[j, c] = (1 - alpha) * d[j - 1, c] + alpha * d[j, c];
                    }
                }
            }
            return new Vector3(d[p, 0] / d[p, 3], d[p, 1] / d[p, 3], d[p, 2] / d[p, 3]);
        }
    }

    /// <summary>
    /// A block reference: the block's entities scaled, rotated (degrees about Z) and moved so that
    /// the block's origin lands on Position.
    /// </summary>
    public class Insert : EntityObject
    {
        public Insert(Block block)
        {
            Block = block;
        }

        public Block Block { get; internal set; }
        public Vector3 Position { get; set; }
        public Vector3 Scale { get; set; } = new Vector3(1, 1, 1);
        public double Rotation { get; set; }
    }
}
