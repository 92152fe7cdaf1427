using System.Collections.Generic;
using System.IO;
using System.Linq;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Settings;
using AlbeDor.Core.Services.Importer.Exceptions;
using AlbeDor.Mathematics;
using netDxf;
using netDxf.Entities;
using Matrix4x4 = System.Numerics.Matrix4x4;
using Vector2 = System.Numerics.Vector2;
using Vector3 = System.Numerics.Vector3;
using Vector4 = System.Numerics.Vector4;

namespace AlbeDor.Core.Services.Importer.Converters
{
    /// <summary>
    /// Reads a drawing's entities as outlines and stands every outline segment up as a wall
    /// LineThickness wide and StandardExtrusion high. Each entity type becomes one mesh and one node;
    /// block inserts are drawn with their blocks' entities under EntityType.Block.
    /// </summary>
    internal partial class DXFConverter
    {
        /// <summary>
        /// Segments per full turn when circles, arcs, ellipses and bulges are drawn as outlines;
        /// a spline is drawn with this many segments.
        /// </summary>
        private const int CurveSegments = 36;

        private static readonly Vector4 DefaultVertexColor = Vector4.One;

        /// <summary>
        /// Converter settings are not used for drawings.
        /// </summary>
        public LCModelData ImportFile(string fileName, ConverterSettings converterSettings = null)
        {
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException(fileName);
            }
            _dxf = DxfDocument.Load(fileName);
            return BuildModelData(Path.GetFileNameWithoutExtension(fileName));
        }

        public LCModelData ImportStream(Stream stream, string ext, ConverterSettings converterSettings = null)
        {
            _dxf = DxfDocument.Load(stream);
            // Stream imports have no file, so the root gets an empty name.
            return BuildModelData(string.Empty);
        }

        private LCModelData BuildModelData(string name)
        {
            if (_dxf == null)
            {
                throw new ImportSceneFromFileException("the file is not an ASCII DXF drawing");
            }

            var outlines = new Dictionary<EntityType, List<Vector3[]>>();
            AddOutlines(outlines, EntityType.Line, _dxf.Lines, Matrix4x4.Identity);
            AddOutlines(outlines, EntityType.PolyLine, _dxf.Polylines, Matrix4x4.Identity);
            AddOutlines(outlines, EntityType.LWPolyLine, _dxf.LwPolylines, Matrix4x4.Identity);
            AddOutlines(outlines, EntityType.Circle, _dxf.Circles, Matrix4x4.Identity);
            AddOutlines(outlines, EntityType.Ellipse, _dxf.Ellipses, Matrix4x4.Identity);
            AddOutlines(outlines, EntityType.Arc, _dxf.Arcs, Matrix4x4.Identity);
            AddOutlines(outlines, EntityType.Spline, _dxf.Splines, Matrix4x4.Identity);
            AddOutlines(outlines, EntityType.Block, _dxf.Inserts, Matrix4x4.Identity);

            // One material for the whole drawing.
            var material = new LCMaterial(DxfExtension, LCMaterial.DefaultAmbient, LCMaterial.DefaultDiffuse, LCMaterial.DefaultSpecular,
                LCMaterial.DefaultShiness, null, null, null);
            var rootNode = new LCDrawingDataNode { Name = name };
            var meshes = new List<LCMesh>();
            int done = 0;
            foreach (var pair in outlines)
            {
                var mesh = ExtrudeOutlines(pair.Key.ToString(), pair.Value);
                ProgressChanged?.Invoke(++done * 100 / outlines.Count);
                // Outlines of zero length give no walls and no node.
                if (mesh == null)
                {
                    continue;
                }
                meshes.Add(mesh);
                var node = new LCDrawingDataNode { Name = mesh.Name, DrawingData = new LCDrawingData(mesh, material) };
                node.Position = RecalculatePivot(mesh);
                rootNode.Children.Add(node);
            }

            return new LCModelData
            {
                RootNode = rootNode,
                Meshes = meshes,
                Materials = new List<LCMaterial> { material },
            };
        }

        private static void AddOutlines(Dictionary<EntityType, List<Vector3[]>> outlines, EntityType type, IEnumerable<EntityObject> entities, Matrix4x4 transform)
        {
            foreach (var entity in entities)
            {
                if (!outlines.TryGetValue(type, out var list))
                {
                    list = new List<Vector3[]>();
                    outlines.Add(type, list);
                }
                if (entity is Insert insert)
                {
                    // A block inside a block keeps the outer insert's placement on top of its own.
                    if (insert.Block != null)
                    {
                        AddOutlines(outlines, type, insert.Block.Entities, GetInsertTransform(insert) * transform);
                    }
                    continue;
                }
                var points = GetOutline(entity);
                if (points != null && points.Count > 1)
                {
                    list.Add(points.Select(x => Vector3.Transform(x, transform)).ToArray());
                }
            }
        }

        /// <summary>
        /// The block's origin goes to the insert's position after scaling and turning about Z.
        /// </summary>
        private static Matrix4x4 GetInsertTransform(Insert insert)
        {
            var origin = ToVector3(insert.Block.Origin);
            return Matrix4x4.CreateTranslation(-origin)
                   * Matrix4x4.CreateScale(ToVector3(insert.Scale))
                   * Matrix4x4.CreateRotationZ(((float)insert.Rotation).ToRadians())
                   * Matrix4x4.CreateTranslation(ToVector3(insert.Position));
        }

        /// <summary>
        /// Points of the entity in drawing coordinates; a closed outline ends on its first point.
        /// </summary>
        private static List<Vector3> GetOutline(EntityObject entity)
        {
            switch (entity)
            {
                case Line line:
                    return new List<Vector3> { ToVector3(line.StartPoint), ToVector3(line.EndPoint) };
                case LwPolyline lwPolyline:
                    return GetLwPolylineOutline(lwPolyline);
                case Polyline polyline:
                    var polylinePoints = polyline.Vertexes.Select(x => ToVector3(x.Position)).ToList();
                    if (polyline.IsClosed && polylinePoints.Count > 2)
                    {
                        polylinePoints.Add(polylinePoints[0]);
                    }
                    return polylinePoints;
                case Circle circle:
                    return GetCurvePoints(ToVector3(circle.Center), (float)circle.Radius, (float)circle.Radius, 0, 0, 2 * Math.PI);
                case Arc arc:
                    return GetCurvePoints(ToVector3(arc.Center), (float)arc.Radius, (float)arc.Radius, 0,
                        arc.StartAngle * Math.PI / 180, GetSweep((arc.EndAngle - arc.StartAngle) * Math.PI / 180));
                case Ellipse ellipse:
                    double a = ellipse.MajorAxis / 2, b = ellipse.MinorAxis / 2;
                    double start = ellipse.IsFullEllipse ? 0 : AngleToParameter(ellipse.StartAngle, a, b);
                    double sweep = ellipse.IsFullEllipse ? 2 * Math.PI : GetSweep(AngleToParameter(ellipse.EndAngle, a, b) - start);
                    return GetCurvePoints(ToVector3(ellipse.Center), (float)a, (float)b, ellipse.Rotation * Math.PI / 180, start, sweep);
                case Spline spline:
                    return spline.PolygonalVertexes(CurveSegments + 1).Select(ToVector3).ToList();
                default:
                    return null;
            }
        }

        /// <summary>
        /// A vertex with a bulge is joined to the next one by an arc instead of a straight segment.
        /// </summary>
        private static List<Vector3> GetLwPolylineOutline(LwPolyline polyline)
        {
            var points = new List<Vector3>();
            var vertexes = polyline.Vertexes;
            float elevation = (float)polyline.Elevation;
            int segments = polyline.IsClosed ? vertexes.Count : vertexes.Count - 1;
            for (int i = 0; i < vertexes.Count; i++)
            {
                var p0 = new Vector2((float)vertexes[i].Position.X, (float)vertexes[i].Position.Y);
                points.Add(new Vector3(p0, elevation));
                if (i >= segments || Math.Abs(vertexes[i].Bulge) < 1e-9)
                {
                    continue;
                }
                var next = vertexes[(i + 1) % vertexes.Count].Position;
                var p1 = new Vector2((float)next.X, (float)next.Y);
                var chord = p1 - p0;
                if (chord.Length() < 1e-6f)
                {
                    continue;
                }
                // The bulge is the tangent of a quarter of the swept angle; the centre lies on the
                // chord's perpendicular, to the left for a counterclockwise arc.
                double angle = 4 * Math.Atan(vertexes[i].Bulge);
                var left = new Vector2(-chord.Y, chord.X) / chord.Length();
                var center = (p0 + p1) / 2 + left * (float)(chord.Length() / (2 * Math.Tan(angle / 2)));
                var radius = Vector2.Distance(center, p0);
                double startAngle = Math.Atan2(p0.Y - center.Y, p0.X - center.X);
                var arcPoints = GetCurvePoints(new Vector3(center, elevation), radius, radius, 0, startAngle, angle);
                // The arc's ends are the two vertexes themselves.
                points.AddRange(arcPoints.Skip(1).Take(arcPoints.Count - 2));
            }
            if (polyline.IsClosed && points.Count > 2)
            {
                points.Add(points[0]);
            }
            return points;
        }

        /// <summary>
        /// Points along an ellipse with semi-axes a and b turned by rotation, from parameter start over
        /// sweep (radians, negative runs clockwise); a full turn gets CurveSegments segments.
        /// </summary>
        private static List<Vector3> GetCurvePoints(Vector3 center, float a, float b, double rotation, double start, double sweep)
        {
            int segments = Math.Max(1, (int)Math.Ceiling(CurveSegments * Math.Abs(sweep) / (2 * Math.PI)));
            var turn = Matrix4x4.CreateRotationZ((float)rotation);
            var points = new List<Vector3>(segments + 1);
            for (int i = 0; i <= segments; i++)
            {
                var point = LCMath.GetEllipsePoint(a, b, start + sweep * i / segments);
                points.Add(center + Vector3.Transform(new Vector3(point, 0), turn));
            }
            return points;
        }

        /// <summary>
        /// Counterclockwise sweep in (0, 2π]: an arc from 350° to 10° sweeps 20°.
        /// </summary>
        private static double GetSweep(double sweep)
        {
            sweep %= 2 * Math.PI;
            return sweep <= 0 ? sweep + 2 * Math.PI : sweep;
        }

        /// <summary>
        /// The drawing gives ellipse ends as polar angles from the major axis; the curve is drawn by
        /// its parameter.
        /// </summary>
        private static double AngleToParameter(double angleDegrees, double a, double b)
        {
            double angle = angleDegrees * Math.PI / 180;
            return Math.Atan2(a * Math.Sin(angle), b * Math.Cos(angle));
        }

        /// <summary>
        /// Every segment becomes two side faces and a top face. The drawing's X/Y plane becomes the
        /// floor: drawing X stays X, drawing Y runs along -Z and walls rise along Y.
        /// </summary>
        private static LCMesh ExtrudeOutlines(string name, List<Vector3[]> outlines)
        {
            var rectangles = new List<KeyValuePair<Vector3[], int>>();
            var up = Vector3.UnitY * StandardExtrusion;
            foreach (var outline in outlines)
            {
                for (int i = 0; i < outline.Length - 1; i++)
                {
                    var a = ToScene(outline[i]);
                    var b = ToScene(outline[i + 1]);
                    var along = new Vector3(b.X - a.X, 0, b.Z - a.Z);
                    if (along.Length() < 1e-6f)
                    {
                        continue;
                    }
                    var side = Vector3.Normalize(Vector3.Cross(along, Vector3.UnitY)) * (LineThickness / 2);
                    AddRectangle(rectangles, a + side, b + side, b + side + up, a + side + up);
                    AddRectangle(rectangles, b - side, a - side, a - side + up, b - side + up);
                    AddRectangle(rectangles, a + side + up, b + side + up, b - side + up, a - side + up);
                }
            }
            if (rectangles.Count == 0)
            {
                return null;
            }

            var mesh = new LCMesh(name, LCMeshDescription.Default);
            mesh.InsertTo(0, new LCMeshLod(Array.Empty<Vector3>(), null, null, null, null, Array.Empty<int>(),
                PrimitiveTypes.TriangleList, default(CullMode?), false, 0, mesh.Id, mesh.Name));
            mesh.AddRectangles(0, DefaultVertexColor, rectangles.ToArray());
            return mesh;
        }

        private static void AddRectangle(List<KeyValuePair<Vector3[], int>> rectangles, params Vector3[] corners)
        {
            rectangles.Add(new KeyValuePair<Vector3[], int>(corners, rectangles.Count * 4));
        }

        /// <summary>
        /// Moves the vertices so the mesh bounds centre on the origin and returns the old centre as
        /// the node position.
        /// </summary>
        private static Vector3 RecalculatePivot(LCMesh mesh)
        {
            var center = mesh.GetBounds().GetCenter();
            mesh.RecalculatePositions(center);
            return center;
        }

        private static Vector3 ToScene(Vector3 point) => new Vector3(point.X, point.Z, -point.Y);

        private static Vector3 ToVector3(netDxf.Vector3 vector) => new Vector3((float)vector.X, (float)vector.Y, (float)vector.Z);
    }
}
