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
        ColorIndex
    }
}
