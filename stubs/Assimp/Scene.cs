// Stand-in for the AssimpNet library (its native Assimp is not served by any registry): a small reader
// of Wavefront OBJ models with MTL colours, written from this project's callers and the OBJ/MTL formats.
namespace Assimp
{
    [Flags]
    public enum PrimitiveType
    {
        Point = 0x1,
        Line = 0x2,
        Triangle = 0x4,
        Polygon = 0x8
    }

    public enum TextureType
    {
        Diffuse = 1,
        Specular = 2,
        Height = 5,
        Opacity = 8
    }

    public class Scene
    {
        public Node RootNode { get; set; }
        public List<Mesh> Meshes { get; } = new List<Mesh>();
        public List<Material> Materials { get; } = new List<Material>();

        public void Clear()
        {
            RootNode = null;
            Meshes.Clear();
            Materials.Clear();
        }
    }

    public class Node
    {
        public Node(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
        public Matrix4x4 Transform { get; set; } = Matrix4x4.Identity;
        public List<Node> Children { get; } = new List<Node>();
        public int ChildCount => Children.Count;
        public List<int> MeshIndices { get; } = new List<int>();
        public bool HasMeshes => MeshIndices.Count > 0;
    }

    public class Face
    {
        public Face(List<int> indices)
        {
            Indices = indices;
        }

        public List<int> Indices { get; }
    }

    public class Mesh
    {
        public Mesh(string name)
        {
            Name = name;
            for (int i = 0; i < TextureCoordinateChannels.Length; i++)
            {
                TextureCoordinateChannels[i] = new List<Vector3D>();
                VertexColorChannels[i] = new List<Color4D>();
            }
        }

        public string Name { get; set; }

        /// <summary>
        /// Flags of every face size present: a mesh of triangles and quads is Triangle | Polygon.
        /// </summary>
        public PrimitiveType PrimitiveType { get; set; }

        public int MaterialIndex { get; set; }
        public List<Vector3D> Vertices { get; } = new List<Vector3D>();
        public List<Vector3D> Normals { get; } = new List<Vector3D>();
        public List<Vector3D>[] TextureCoordinateChannels { get; } = new List<Vector3D>[8];
        public List<Color4D>[] VertexColorChannels { get; } = new List<Color4D>[8];
        public List<Face> Faces { get; } = new List<Face>();
        public int VertexCount => Vertices.Count;
        public bool HasNormals => Normals.Count > 0;
        public bool HasVertexColors(int channel) => channel >= 0 && channel < VertexColorChannels.Length && VertexColorChannels[channel].Count > 0;
        public bool HasTextureCoords(int channel) => channel >= 0 && channel < TextureCoordinateChannels.Length && TextureCoordinateChannels[channel].Count > 0;

        /// <summary>
        /// The indices of all faces in order, flattened.
        /// </summary>
        public int[] GetIndices() => Faces.SelectMany(x => x.Indices).ToArray();
    }

    /// <summary>
    /// This stub's slot holds only a file path and a texture type, while the AssimpNet slot also
    /// carries the texture index, mapping, UV channel, blend factor, operation and wrap modes.
    /// </summary>
    public struct TextureSlot
    {
        public TextureSlot(string filePath, TextureType textureType)
        {
            FilePath = filePath;
            TextureType = textureType;
        }

        public string FilePath { get; }
        public TextureType TextureType { get; }
    }

    /// <summary>
    /// A colour or shininess counts as present only when the material file gives it.
    /// </summary>
    public class Material
    {
        private readonly Dictionary<TextureType, List<TextureSlot>> _textures = new Dictionary<TextureType, List<TextureSlot>>();

        public string Name { get; set; }
        internal Color4D? ColorAmbientValue { get; set; }
        internal Color4D? ColorDiffuseValue { get; set; }
        internal Color4D? ColorSpecularValue { get; set; }
        internal float? ShininessValue { get; set; }

        public bool HasColorAmbient => ColorAmbientValue.HasValue;
        public Color4D ColorAmbient => ColorAmbientValue ?? new Color4D(0, 0, 0, 1);
        public bool HasColorDiffuse => ColorDiffuseValue.HasValue;
        public Color4D ColorDiffuse => ColorDiffuseValue ?? new Color4D(0, 0, 0, 1);
        public bool HasColorSpecular => ColorSpecularValue.HasValue;
        public Color4D ColorSpecular => ColorSpecularValue ?? new Color4D(0, 0, 0, 1);
        public bool HasShininess => ShininessValue.HasValue;
        public float Shininess => ShininessValue ?? 0;

        public bool HasTextureDiffuse => GetMaterialTextureCount(TextureType.Diffuse) > 0;
        public bool HasTextureSpecular => GetMaterialTextureCount(TextureType.Specular) > 0;
        public bool HasTextureOpacity => GetMaterialTextureCount(TextureType.Opacity) > 0;
        public bool HasTextureHeight => GetMaterialTextureCount(TextureType.Height) > 0;

        internal void AddMaterialTexture(TextureSlot slot)
        {
            if (!_textures.TryGetValue(slot.TextureType, out var slots))
            {
                _textures[slot.TextureType] = slots = new List<TextureSlot>();
            }
            slots.Add(slot);
        }

        public int GetMaterialTextureCount(TextureType type) => _textures.TryGetValue(type, out var slots) ? slots.Count : 0;

        public bool GetMaterialTexture(TextureType type, int index, out TextureSlot slot)
        {
            if (_textures.TryGetValue(type, out var slots) && index >= 0 && index < slots.Count)
            {
                slot = slots[index];
                return true;
            }
            slot = default;
            return false;
        }
    }
}
