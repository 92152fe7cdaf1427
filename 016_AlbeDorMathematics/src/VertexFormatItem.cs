namespace AlbeDor.Mathematics
{
    /// <summary>
    /// Vertex format item.
    /// </summary>
    public enum VertexFormatItem : byte
    {
        /// <summary>
        /// Position.
        /// </summary>
        Position,
        /// <summary>
        /// Color.
        /// </summary>
        Color,
        /// <summary>
        /// Normal.
        /// </summary>
        Normal,
        /// <summary>
        /// Texture coordinate.
        /// </summary>
        TextureCoordinate,
        /// <summary>
        /// Tangent.
        /// </summary>
        Tangent,
        /// <summary>
        /// Bitangent.
        /// </summary>
        Bitangent,
        /// <summary>
        /// Color index.
        /// </summary>
        ColorIndex,

        // Other names the mesh and shader code use for the same items.
        POSITION = Position,
        Pos = Position,
        COLOR = Color,
        NORMAL = Normal,
        TEXCOORD = TextureCoordinate,
        TextureCoordinates = TextureCoordinate,
        Texture = TextureCoordinate,
        TextureUV = TextureCoordinate,
        Tex = TextureCoordinate,
        TANGENT = Tangent,
        Tangents = Tangent,
        Tan = Tangent,
        BITANGENT = Bitangent,
        Bitangents = Bitangent,
        BiTangent = Bitangent,
        Bitan = Bitangent,
        CIRCINDEX = ColorIndex,
        Selected = ColorIndex,
        Tex3 = ColorIndex
    }
}
