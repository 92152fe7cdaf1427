// Stand-in for the AssimpNet library (its native Assimp is not served by any registry): a small reader
// of Wavefront OBJ models with MTL colours, written from this project's callers and the OBJ/MTL formats.
using System.Globalization;

namespace Assimp
{
    /// <summary>
    /// Reads an OBJ model as Assimp lays it out: a root node named after the file, one child node per
    /// object or group ("o"/"g"), one mesh per run of faces with one material ("usemtl"), and the
    /// materials of the "mtllib" files after a first "DefaultMaterial". Every face corner starts as a
    /// vertex of its own; the post-process steps then triangulate, add normals and join vertices.
    /// Only faces ("f") are read, not free-form curves, lines or points.
    /// </summary>
    internal class ObjReader
    {
        private const string DefaultObjectName = "defaultobject";
        private static readonly char[] Separators = { ' ', '\t' };

        private readonly string _directory;
        private readonly List<Vector3D> _positions = new List<Vector3D>();
        private readonly List<Color4D?> _colors = new List<Color4D?>();
        private readonly List<Vector3D> _textureCoordinates = new List<Vector3D>();
        private readonly List<Vector3D> _normals = new List<Vector3D>();
        private readonly List<Material> _materials = new List<Material>
        {
            new Material { Name = "DefaultMaterial", ColorDiffuseValue = new Color4D(0.6f, 0.6f, 0.6f, 1f) }
        };

        private struct Corner
        {
            public int Position, TextureCoordinate, Normal;
        }

        private class ObjMesh
        {
            public int MaterialIndex;
            public readonly List<Corner[]> Faces = new List<Corner[]>();
        }

        private class ObjObject
        {
            public string Name;
            public readonly List<ObjMesh> Meshes = new List<ObjMesh>();
        }

        /// <summary>
        /// Material libraries are looked up in this folder; null (a stream) skips them.
        /// </summary>
        public ObjReader(string directory)
        {
            _directory = directory;
        }

        public static bool LooksLikeObj(string text)
        {
            if (text.IndexOf('\0') >= 0)
            {
                return false;
            }
            var lines = text.Split('\n').Select(x => x.TrimStart()).ToList();
            return lines.Any(x => x.StartsWith("v ", StringComparison.Ordinal)) && lines.Any(x => x.StartsWith("f ", StringComparison.Ordinal));
        }

        public Scene Read(string text, string fileName, PostProcessSteps steps, float smoothingAngle)
        {
            var objects = new List<ObjObject>();
            ObjObject currentObject = null;
            ObjMesh currentMesh = null;
            int currentMaterial = 0;

            foreach (var rawLine in text.Split('\n'))
            {
                var commentStart = rawLine.IndexOf('#');
                var line = (commentStart >= 0 ? rawLine.Substring(0, commentStart) : rawLine).Trim();
                var tokens = line.Split(Separators, StringSplitOptions.RemoveEmptyEntries);
                if (tokens.Length == 0)
                {
                    continue;
                }
                var rest = line.Substring(tokens[0].Length).Trim();
                switch (tokens[0])
                {
                    case "v":
                        _positions.Add(ParseVector(tokens));
                        _colors.Add(tokens.Length >= 7 ? new Color4D(ParseFloat(tokens[4]), ParseFloat(tokens[5]), ParseFloat(tokens[6]), 1f) : (Color4D?)null);
                        break;
                    case "vt":
                        _textureCoordinates.Add(ParseVector(tokens));
                        break;
                    case "vn":
                        _normals.Add(ParseVector(tokens));
                        break;
                    case "o":
                    case "g":
                        currentObject = new ObjObject { Name = rest.Length > 0 ? rest : DefaultObjectName };
                        objects.Add(currentObject);
                        currentMesh = null;
                        break;
                    case "usemtl":
                        var index = _materials.FindIndex(x => x.Name == rest);
                        currentMaterial = index < 0 ? 0 : index;
                        currentMesh = null;
                        break;
                    case "mtllib":
                        if (_directory != null && File.Exists(Path.Combine(_directory, rest)))
                        {
                            ReadMaterialLibrary(File.ReadAllLines(Path.Combine(_directory, rest)));
                        }
                        break;
                    case "f":
                        if (currentObject == null)
                        {
                            currentObject = new ObjObject { Name = DefaultObjectName };
                            objects.Add(currentObject);
                        }
                        if (currentMesh == null)
                        {
                            currentMesh = new ObjMesh { MaterialIndex = currentMaterial };
                            currentObject.Meshes.Add(currentMesh);
                        }
                        currentMesh.Faces.Add(tokens.Skip(1).Select(ParseCorner).ToArray());
                        break;
                }
            }

            var scene = new Scene { RootNode = new Node(fileName) };
            scene.Materials.AddRange(_materials);
            foreach (var obj in objects)
            {
                var node = new Node(obj.Name);
                scene.RootNode.Children.Add(node);
                foreach (var objMesh in obj.Meshes)
                {
                    node.MeshIndices.Add(scene.Meshes.Count);
                    scene.Meshes.Add(BuildMesh(obj.Name, objMesh, steps, smoothingAngle));
                }
            }
            return scene;
        }

        private Mesh BuildMesh(string name, ObjMesh objMesh, PostProcessSteps steps, float smoothingAngle)
        {
            var corners = objMesh.Faces.SelectMany(x => x).ToList();
            bool hasNormals = corners.All(x => x.Normal >= 0);
            bool hasTextureCoordinates = corners.Any(x => x.TextureCoordinate >= 0);
            bool hasColors = corners.Any(x => _colors[x.Position].HasValue);

            var positions = new List<Vector3D>();
            var normals = new List<Vector3D>();
            var textureCoordinates = new List<Vector3D>();
            var colors = new List<Color4D>();
            var faces = new List<List<int>>();
            foreach (var face in objMesh.Faces)
            {
                var indices = new List<int>();
                foreach (var corner in face)
                {
                    indices.Add(positions.Count);
                    positions.Add(_positions[corner.Position]);
                    if (hasNormals) normals.Add(_normals[corner.Normal]);
                    if (hasTextureCoordinates) textureCoordinates.Add(corner.TextureCoordinate >= 0 ? _textureCoordinates[corner.TextureCoordinate] : default);
                    if (hasColors) colors.Add(_colors[corner.Position] ?? new Color4D(1f, 1f, 1f, 1f));
                }
                faces.Add(indices);
            }

            if (steps.HasFlag(PostProcessSteps.Triangulate))
            {
                faces = faces.SelectMany(Triangulate).ToList();
            }
            if (!hasNormals && (steps & (PostProcessSteps.GenerateNormals | PostProcessSteps.GenerateSmoothNormals)) != 0)
            {
                float maxAngle = steps.HasFlag(PostProcessSteps.GenerateSmoothNormals) ? smoothingAngle : 0f;
                normals = GenerateNormals(positions, faces, maxAngle);
            }
            if (steps.HasFlag(PostProcessSteps.JoinIdenticalVertices))
            {
                JoinIdenticalVertices(positions, normals, textureCoordinates, colors, faces);
            }
            if (steps.HasFlag(PostProcessSteps.MakeLeftHanded))
            {
                positions = positions.Select(x => new Vector3D(x.X, x.Y, -x.Z)).ToList();
                normals = normals.Select(x => new Vector3D(x.X, x.Y, -x.Z)).ToList();
            }
            if (steps.HasFlag(PostProcessSteps.FlipUVs))
            {
                textureCoordinates = textureCoordinates.Select(x => new Vector3D(x.X, 1 - x.Y, x.Z)).ToList();
            }
            if (steps.HasFlag(PostProcessSteps.FlipWindingOrder))
            {
                faces.ForEach(x => x.Reverse());
            }

            var mesh = new Mesh(name) { MaterialIndex = objMesh.MaterialIndex };
            mesh.Vertices.AddRange(positions);
            mesh.Normals.AddRange(normals);
            mesh.TextureCoordinateChannels[0].AddRange(textureCoordinates);
            mesh.VertexColorChannels[0].AddRange(colors);
            foreach (var face in faces)
            {
                mesh.Faces.Add(new Face(face));
                mesh.PrimitiveType |= face.Count == 1 ? PrimitiveType.Point
                    : face.Count == 2 ? PrimitiveType.Line
                    : face.Count == 3 ? PrimitiveType.Triangle
                    : PrimitiveType.Polygon;
            }
            return mesh;
        }

        private static IEnumerable<List<int>> Triangulate(List<int> face)
        {
            if (face.Count <= 3)
            {
                yield return face;
                yield break;
            }
            // The face is fanned from its first corner, which is right only for convex faces;
            // Assimp's Triangulate step cuts concave polygons by ear clipping, so a concave face
            // can come out differently here.
            for (int i = 1; i < face.Count - 1; i++)
            {
                yield return new List<int> { face[0], face[i], face[i + 1] };
            }
        }

        /// <summary>
        /// Each vertex belongs to one face. It gets the normals of all faces touching its position
        /// whose normal lies within maxAngle degrees of its own face's normal, averaged; with
        /// maxAngle 0 that is the face normal alone.
        /// </summary>
        private static List<Vector3D> GenerateNormals(List<Vector3D> positions, List<List<int>> faces, float maxAngle)
        {
            var faceNormals = faces.Select(x => FaceNormal(positions, x)).ToList();
            // Positions are grouped here only when their floats are exactly equal, whereas
            // Assimp's smooth-normal step groups positions lying within a small distance, so
            // nearly equal positions are not smoothed together here.
            var facesAtPosition = new Dictionary<(float, float, float), List<int>>();
            for (int f = 0; f < faces.Count; f++)
            {
                foreach (var index in faces[f])
                {
                    var key = (positions[index].X, positions[index].Y, positions[index].Z);
                    if (!facesAtPosition.TryGetValue(key, out var list))
                    {
                        facesAtPosition[key] = list = new List<int>();
                    }
                    list.Add(f);
                }
            }

            float cosLimit = MathF.Cos(maxAngle * MathF.PI / 180f) - 1e-4f;
            var normals = new Vector3D[positions.Count];
            for (int f = 0; f < faces.Count; f++)
            {
                var own = faceNormals[f];
                foreach (var index in faces[f])
                {
                    float x = 0, y = 0, z = 0;
                    foreach (var other in facesAtPosition[(positions[index].X, positions[index].Y, positions[index].Z)].Distinct())
                    {
                        var n = faceNormals[other];
                        if (other == f || own.X * n.X + own.Y * n.Y + own.Z * n.Z >= cosLimit)
                        {
                            x += n.X;
                            y += n.Y;
                            z += n.Z;
                        }
                    }
                    normals[index] = Normalize(x, y, z);
                }
            }
            return normals.ToList();
        }

        /// <summary>
        /// Newell's method; faces with fewer than three corners get a zero normal.
        /// </summary>
        private static Vector3D FaceNormal(List<Vector3D> positions, List<int> face)
        {
            float x = 0, y = 0, z = 0;
            for (int i = 0; i < face.Count && face.Count >= 3; i++)
            {
                var a = positions[face[i]];
                var b = positions[face[(i + 1) % face.Count]];
                x += (a.Y - b.Y) * (a.Z + b.Z);
                y += (a.Z - b.Z) * (a.X + b.X);
                z += (a.X - b.X) * (a.Y + b.Y);
            }
            return Normalize(x, y, z);
        }

        private static Vector3D Normalize(float x, float y, float z)
        {
            float length = MathF.Sqrt(x * x + y * y + z * z);
            return length > 0 ? new Vector3D(x / length, y / length, z / length) : new Vector3D(0, 0, 0);
        }

        private static void JoinIdenticalVertices(List<Vector3D> positions, List<Vector3D> normals, List<Vector3D> textureCoordinates,
            List<Color4D> colors, List<List<int>> faces)
        {
            var unique = new Dictionary<(Vector3D, Vector3D, Vector3D, Color4D), int>();
            var remap = new int[positions.Count];
            var order = new List<int>();
            for (int i = 0; i < positions.Count; i++)
            {
                var key = (positions[i], normals.Count > 0 ? normals[i] : default, textureCoordinates.Count > 0 ? textureCoordinates[i] : default,
                    colors.Count > 0 ? colors[i] : default);
                if (!unique.TryGetValue(key, out var target))
                {
                    unique[key] = target = order.Count;
                    order.Add(i);
                }
                remap[i] = target;
            }
            Keep(positions, order);
            Keep(normals, order);
            Keep(textureCoordinates, order);
            Keep(colors, order);
            foreach (var face in faces)
            {
                for (int i = 0; i < face.Count; i++)
                {
                    face[i] = remap[face[i]];
                }
            }
        }

        private static void Keep<T>(List<T> list, List<int> order)
        {
            if (list.Count == 0)
            {
                return;
            }
            var kept = order.Select(x => list[x]).ToList();
            list.Clear();
            list.AddRange(kept);
        }

        private void ReadMaterialLibrary(IEnumerable<string> lines)
        {
            Material material = null;
            foreach (var rawLine in lines)
            {
                var line = rawLine.Trim();
                var tokens = line.Split(Separators, StringSplitOptions.RemoveEmptyEntries);
                if (tokens.Length == 0 || tokens[0].StartsWith("#", StringComparison.Ordinal))
                {
                    continue;
                }
                var keyword = tokens[0].ToLowerInvariant();
                if (keyword == "newmtl")
                {
                    material = new Material { Name = line.Substring(tokens[0].Length).Trim() };
                    _materials.Add(material);
                    continue;
                }
                if (material == null || tokens.Length < 2)
                {
                    continue;
                }
                // Only these keys are read; Assimp's MTL reader also takes others, such as d and
                // Tr for opacity, Ke for the emissive colour and map_Ka for the ambient texture,
                // which this stub skips.
                switch (keyword)
                {
                    case "ka": material.ColorAmbientValue = ParseColor(tokens); break;
                    case "kd": material.ColorDiffuseValue = ParseColor(tokens); break;
                    case "ks": material.ColorSpecularValue = ParseColor(tokens); break;
                    case "ns": material.ShininessValue = ParseFloat(tokens[1]); break;
                    case "map_kd": AddTexture(material, TextureType.Diffuse, tokens); break;
                    case "map_ks": AddTexture(material, TextureType.Specular, tokens); break;
                    case "map_d": AddTexture(material, TextureType.Opacity, tokens); break;
                    case "map_bump":
                    case "bump": AddTexture(material, TextureType.Height, tokens); break;
                }
            }
        }

        /// <summary>
        /// The file name is the last token, after any options.
        /// </summary>
        private static void AddTexture(Material material, TextureType type, string[] tokens)
        {
            material.AddMaterialTexture(new TextureSlot(tokens[^1], type));
        }

        private static Color4D ParseColor(string[] tokens)
        {
            float r = ParseFloat(tokens[1]);
            return tokens.Length >= 4 ? new Color4D(r, ParseFloat(tokens[2]), ParseFloat(tokens[3]), 1f) : new Color4D(r, r, r, 1f);
        }

        /// <summary>
        /// OBJ indices start at 1; negative ones count back from the last element read so far.
        /// </summary>
        private Corner ParseCorner(string token)
        {
            var parts = token.Split('/');
            return new Corner
            {
                Position = ResolveIndex(parts[0], _positions.Count, "vertex"),
                TextureCoordinate = parts.Length > 1 && parts[1].Length > 0 ? ResolveIndex(parts[1], _textureCoordinates.Count, "texture coordinate") : -1,
                Normal = parts.Length > 2 && parts[2].Length > 0 ? ResolveIndex(parts[2], _normals.Count, "normal") : -1
            };
        }

        private static int ResolveIndex(string value, int count, string what)
        {
            if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var index))
            {
                throw new AssimpException($"OBJ: invalid {what} index \"{value}\".");
            }
            var resolved = index < 0 ? count + index : index - 1;
            if (resolved < 0 || resolved >= count)
            {
                throw new AssimpException($"OBJ: {what} index {value} out of range.");
            }
            return resolved;
        }

        private static Vector3D ParseVector(string[] tokens)
        {
            return new Vector3D(
                tokens.Length > 1 ? ParseFloat(tokens[1]) : 0f,
                tokens.Length > 2 ? ParseFloat(tokens[2]) : 0f,
                tokens.Length > 3 ? ParseFloat(tokens[3]) : 0f);
        }

        private static float ParseFloat(string value)
        {
            if (!float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var result))
            {
                throw new AssimpException($"OBJ: invalid number \"{value}\".");
            }
            return result;
        }
    }
}
