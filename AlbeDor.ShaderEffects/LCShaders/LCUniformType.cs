namespace AlbeDor.ShaderEffects.LCShaders
{
    /// <summary>
    /// The kind of control a uniform gets. The editor's view models, its templates and the model
    /// name the same kinds differently, so the names of one kind share a value.
    /// </summary>
    public enum LCUniformType
    {
        /// <summary>uniform float</summary>
        Float = 0,
        /// <summary>uniform int</summary>
        Int = 1,
        /// <summary>uniform bool</summary>
        Bool = 2,
        /// <summary>uniform vec2</summary>
        Point = 3,
        /// <summary>uniform vec4, edited as a colour</summary>
        Float4 = 4,
        /// <summary>uniform int with labelled values</summary>
        Enum = 5,
        /// <summary>uniform uint</summary>
        uint_ = 6,

        Integer = Int,
        Boolean = Bool,
        Color = Float4,

        float_ = Float,
        int_ = Int,
        bool_ = Bool,
        vec2 = Point,
        vec4 = Float4,
    }
}
