// Stand-in for the netDxf library (not served by any registry): a small reader of ASCII DXF drawings,
// written from this project's callers and the public DXF reference.
using System.Globalization;
using System.Text;
using netDxf.Blocks;
using netDxf.Entities;

namespace netDxf
{
    /// <summary>
    /// A DXF drawing read from ASCII group code/value pairs. Only the BLOCKS and ENTITIES sections
    /// are read, and of those the entities LINE, LWPOLYLINE, POLYLINE (with VERTEX), CIRCLE, ARC,
    /// ELLIPSE, SPLINE and INSERT; every other entity is skipped.
    /// </summary>
    public class DxfDocument
    {
        private readonly List<Line> _lines = new List<Line>();
        private readonly List<LwPolyline> _lwPolylines = new List<LwPolyline>();
        private readonly List<Polyline> _polylines = new List<Polyline>();
        private readonly List<Circle> _circles = new List<Circle>();
        private readonly List<Arc> _arcs = new List<Arc>();
        private readonly List<Ellipse> _ellipses = new List<Ellipse>();
        private readonly List<Spline> _splines = new List<Spline>();
        private readonly List<Insert> _inserts = new List<Insert>();
        private readonly Dictionary<string, Block> _blocks = new Dictionary<string, Block>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<Insert, string> _insertBlockNames = new Dictionary<Insert, string>();

        public IEnumerable<Line> Lines => _lines;
        public IEnumerable<LwPolyline> LwPolylines => _lwPolylines;
        public IEnumerable<Polyline> Polylines => _polylines;
        public IEnumerable<Circle> Circles => _circles;
        public IEnumerable<Arc> Arcs => _arcs;
        public IEnumerable<Ellipse> Ellipses => _ellipses;
        public IEnumerable<Spline> Splines => _splines;
        public IEnumerable<Insert> Inserts => _inserts;

        /// <summary>
        /// Returns null when the file is not an ASCII DXF drawing.
        /// </summary>
        public static DxfDocument Load(string file)
        {
            using (var stream = File.OpenRead(file))
            {
                return Load(stream);
            }
        }

        /// <summary>
        /// Returns null when the stream is not an ASCII DXF drawing.
        /// </summary>
        public static DxfDocument Load(Stream stream)
        {
            // ReadPairs parses text lines only, so a binary DXF file fails the integer parse of
            // its first code line and gives null. netDxf reads binary drawings as well.
            var pairs = ReadPairs(stream);
            if (pairs == null || !pairs.Any(x => x.Code == 0 && x.Value == "SECTION"))
            {
                return null;
            }
            var document = new DxfDocument();
            document.ReadSections(pairs);
            return document;
        }

        private readonly struct CodePair
        {
            public CodePair(int code, string value)
            {
                Code = code;
                Value = value;
            }

            public int Code { get; }
            public string Value { get; }
        }

        private static List<CodePair> ReadPairs(Stream stream)
        {
            var pairs = new List<CodePair>();
            using (var reader = new StreamReader(stream, Encoding.UTF8, true, 4096, true))
            {
                string codeLine;
                while ((codeLine = reader.ReadLine()) != null)
                {
                    if (codeLine.Trim().Length == 0 && reader.Peek() < 0)
                    {
                        break;
                    }
                    var valueLine = reader.ReadLine();
                    if (valueLine == null || !int.TryParse(codeLine.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var code))
                    {
                        return null;
                    }
                    pairs.Add(new CodePair(code, valueLine.Trim()));
                    if (code == 0 && pairs[^1].Value == "EOF")
                    {
                        break;
                    }
                }
            }
            return pairs;
        }

        private void ReadSections(List<CodePair> pairs)
        {
            int i = 0;
            while (i < pairs.Count)
            {
                // HEADER, CLASSES, TABLES and OBJECTS sections are passed over one pair at a time.
                // Layers, line types, text styles and header variables are therefore never read,
                // unlike netDxf, which loads them into the document.
                if (pairs[i].Code == 0 && pairs[i].Value == "SECTION" && i + 1 < pairs.Count)
                {
                    var name = pairs[i + 1].Value;
                    i += 2;
                    if (name == "ENTITIES")
                    {
                        i = ReadEntities(pairs, i, AddToDocument, "ENDSEC");
                        continue;
                    }
                    if (name == "BLOCKS")
                    {
                        i = ReadBlocks(pairs, i);
                        continue;
                    }
                }
                i++;
            }

            // Blocks may be defined after the inserts that use them, so the names are resolved last.
            foreach (var pair in _insertBlockNames)
            {
                _blocks.TryGetValue(pair.Value, out var block);
                pair.Key.Block = block;
            }
        }

        private int ReadBlocks(List<CodePair> pairs, int i)
        {
            while (i < pairs.Count && !(pairs[i].Code == 0 && pairs[i].Value == "ENDSEC"))
            {
                if (pairs[i].Code == 0 && pairs[i].Value == "BLOCK")
                {
                    var header = ReadGroup(pairs, ref i);
                    var block = new Block(GetString(header, 2, string.Empty)) { Origin = GetVector3(header, 10) };
                    i = ReadEntities(pairs, i, block.Entities.Add, "ENDBLK");
                    _blocks[block.Name] = block;
                    continue;
                }
                i++;
            }
            return i;
        }

        /// <summary>
        /// Reads entities from pairs[i] (a code 0 pair) until the terminator, returning the index
        /// just past the terminator's own pairs.
        /// </summary>
        private int ReadEntities(List<CodePair> pairs, int i, Action<EntityObject> add, string terminator)
        {
            while (i < pairs.Count)
            {
                var type = pairs[i].Value;
                var group = ReadGroup(pairs, ref i);
                if (type == terminator)
                {
                    break;
                }
                var entity = CreateEntity(type, group, pairs, ref i);
                if (entity != null)
                {
                    add(entity);
                }
            }
            return i;
        }

        /// <summary>
        /// Returns the pairs after pairs[i] up to the next code 0 pair, and moves i onto that pair.
        /// </summary>
        private static List<CodePair> ReadGroup(List<CodePair> pairs, ref int i)
        {
            var group = new List<CodePair>();
            i++;
            while (i < pairs.Count && pairs[i].Code != 0)
            {
                group.Add(pairs[i]);
                i++;
            }
            return group;
        }

        private EntityObject CreateEntity(string type, List<CodePair> group, List<CodePair> pairs, ref int i)
        {
            switch (type)
            {
                case "LINE":
                    // Only geometry codes are read for each entity. Layer (8), colour (62) and
                    // line type (6) are ignored, whereas netDxf sets them on every entity it
                    // loads.
                    return new Line { StartPoint = GetVector3(group, 10), EndPoint = GetVector3(group, 11) };
                case "LWPOLYLINE":
                    return CreateLwPolyline(group);
                case "POLYLINE":
                    var polyline = new Polyline { IsClosed = (GetInt(group, 70) & 1) != 0 };
                    while (i < pairs.Count && pairs[i].Value == "VERTEX")
                    {
                        var vertex = ReadGroup(pairs, ref i);
                        polyline.Vertexes.Add(new PolylineVertex(GetVector3(vertex, 10)));
                    }
                    if (i < pairs.Count && pairs[i].Value == "SEQEND")
                    {
                        ReadGroup(pairs, ref i);
                    }
                    return polyline;
                case "CIRCLE":
                    return new Circle { Center = GetVector3(group, 10), Radius = GetDouble(group, 40) };
                case "ARC":
                    return new Arc
                    {
                        Center = GetVector3(group, 10),
                        Radius = GetDouble(group, 40),
                        StartAngle = GetDouble(group, 50),
                        EndAngle = GetDouble(group, 51)
                    };
                case "ELLIPSE":
                    return CreateEllipse(group);
                case "SPLINE":
                    return CreateSpline(group);
                case "INSERT":
                    var insert = new Insert(null)
                    {
                        Position = GetVector3(group, 10),
                        Scale = new Vector3(GetDouble(group, 41, 1), GetDouble(group, 42, 1), GetDouble(group, 43, 1)),
                        Rotation = GetDouble(group, 50)
                    };
                    _insertBlockNames[insert] = GetString(group, 2, string.Empty);
                    return insert;
                // TEXT, MTEXT, POINT, HATCH, SOLID, DIMENSION and every other unlisted type land
                // here and are dropped. netDxf builds objects for these types.
                default:
                    return null;
            }
        }

        private void AddToDocument(EntityObject entity)
        {
            switch (entity)
            {
                case Line line: _lines.Add(line); break;
                case LwPolyline lwPolyline: _lwPolylines.Add(lwPolyline); break;
                case Polyline polyline: _polylines.Add(polyline); break;
                case Circle circle: _circles.Add(circle); break;
                case Arc arc: _arcs.Add(arc); break;
                case Ellipse ellipse: _ellipses.Add(ellipse); break;
                case Spline spline: _splines.Add(spline); break;
                case Insert insert: _inserts.Add(insert); break;
            }
        }

        /// <summary>
        /// Each vertex starts at a code 10; a code 42 after it is that vertex's bulge.
        /// </summary>
        private static LwPolyline CreateLwPolyline(List<CodePair> group)
        {
            var polyline = new LwPolyline { IsClosed = (GetInt(group, 70) & 1) != 0, Elevation = GetDouble(group, 38) };
            LwPolylineVertex last = null;
            for (int k = 0; k < group.Count; k++)
            {
                switch (group[k].Code)
                {
                    case 10:
                        var y = k + 1 < group.Count && group[k + 1].Code == 20 ? ParseDouble(group[k + 1].Value) : 0;
                        last = new LwPolylineVertex(new Vector2(ParseDouble(group[k].Value), y));
                        polyline.Vertexes.Add(last);
                        break;
                    case 42:
                        if (last != null)
                        {
                            last.Bulge = ParseDouble(group[k].Value);
                        }
                        break;
                }
            }
            return polyline;
        }

        /// <summary>
        /// The file gives the major axis end point relative to the centre, the minor/major ratio
        /// and start/end parameters in radians; they are turned into lengths and polar angles.
        /// </summary>
        private static Ellipse CreateEllipse(List<CodePair> group)
        {
            var axis = GetVector3(group, 11);
            double major = Math.Sqrt(axis.X * axis.X + axis.Y * axis.Y + axis.Z * axis.Z);
            double ratio = GetDouble(group, 40, 1);
            double startParameter = GetDouble(group, 41);
            double endParameter = GetDouble(group, 42, 2 * Math.PI);
            var ellipse = new Ellipse
            {
                Center = GetVector3(group, 10),
                MajorAxis = 2 * major,
                MinorAxis = 2 * major * ratio,
                Rotation = Math.Atan2(axis.Y, axis.X) * 180 / Math.PI
            };
            if (Math.Abs(Math.Abs(endParameter - startParameter) - 2 * Math.PI) > 1e-9)
            {
                ellipse.StartAngle = ParameterToAngle(startParameter, ratio);
                ellipse.EndAngle = ParameterToAngle(endParameter, ratio);
            }
            return ellipse;
        }

        private static double ParameterToAngle(double parameter, double ratio)
        {
            double angle = Math.Atan2(ratio * Math.Sin(parameter), Math.Cos(parameter)) * 180 / Math.PI;
            return angle < 0 ? angle + 360 : angle;
        }

        private static Spline CreateSpline(List<CodePair> group)
        {
            var spline = new Spline
            {
                Degree = (short)GetInt(group, 71, 3),
                Knots = group.Where(x => x.Code == 40).Select(x => ParseDouble(x.Value)).ToArray()
            };
            var weights = group.Where(x => x.Code == 41).Select(x => ParseDouble(x.Value)).ToArray();
            for (int k = 0; k < group.Count; k++)
            {
                if (group[k].Code == 10 || group[k].Code == 11)
                {
                    var point = ReadPoint(group, k, group[k].Code);
                    if (group[k].Code == 10)
                    {
                        int index = spline.ControlPoints.Count;
                        spline.ControlPoints.Add(new SplineVertex(point, index < weights.Length ? weights[index] : 1));
                    }
                    else
                    {
                        spline.FitPoints.Add(point);
                    }
                }
            }
            return spline;
        }

        /// <summary>
        /// Reads the X code at k and the Y/Z codes (X+10, X+20) that follow it.
        /// </summary>
        private static Vector3 ReadPoint(List<CodePair> group, int k, int code)
        {
            double x = ParseDouble(group[k].Value), y = 0, z = 0;
            for (int j = k + 1; j < group.Count && j <= k + 2; j++)
            {
                if (group[j].Code == code + 10) y = ParseDouble(group[j].Value);
                else if (group[j].Code == code + 20) z = ParseDouble(group[j].Value);
            }
            return new Vector3(x, y, z);
        }

        private static Vector3 GetVector3(List<CodePair> group, int code)
        {
            return new Vector3(GetDouble(group, code), GetDouble(group, code + 10), GetDouble(group, code + 20));
        }

        private static string GetString(List<CodePair> group, int code, string defaultValue)
        {
            foreach (var pair in group)
            {
                if (pair.Code == code) return pair.Value;
            }
            return defaultValue;
        }

        private static double GetDouble(List<CodePair> group, int code, double defaultValue = 0)
        {
            var value = GetString(group, code, null);
            return value == null ? defaultValue : ParseDouble(value);
        }

        private static int GetInt(List<CodePair> group, int code, int defaultValue = 0)
        {
            var value = GetString(group, code, null);
            return value == null ? defaultValue : int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        private static double ParseDouble(string value)
        {
            return double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
