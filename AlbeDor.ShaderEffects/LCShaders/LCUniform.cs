using System.Collections.Generic;

namespace AlbeDor.ShaderEffects.LCShaders
{
    /// <summary>
    /// A uniform with a control, as a shader file declares it:
    /// <c>uniform float RED; /* LCCONTROL 'Red color' 1.0 1.0 0.0 'Red color description' */</c>.
    /// Values are kept as text in the file's form ("0.5", "true", "&lt;0.5, 0.5&gt;").
    /// </summary>
    public class LCUniform
    {
        /// <summary>The GLSL name of the uniform.</summary>
        public string UniformName { get; set; } = string.Empty;

        /// <summary>The name shown for the control.</summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>The description shown for the control.</summary>
        public string Label { get; set; } = string.Empty;

        public LCUniformType Type { get; set; }

        public string Value { get; set; } = string.Empty;

        public string MaxValue { get; set; } = string.Empty;

        public string MinValue { get; set; } = string.Empty;

        /// <summary>The value the file gives.</summary>
        public string DefaultValue { get; set; } = string.Empty;

        /// <summary>The labels of an Enum uniform, one per value.</summary>
        public List<string> Labels { get; set; } = [];

        /// <summary>The values of an Enum uniform.</summary>
        public List<int> Values { get; set; } = [];

        public LCUniform Clone()
        {
            var clone = (LCUniform)MemberwiseClone();
            clone.Labels = [.. Labels];
            clone.Values = [.. Values];
            return clone;
        }
    }
}
