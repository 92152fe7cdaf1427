using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace AlbeDor.ShaderEffects.LCShaders
{
    /// <summary>
    /// Reads the comments a shader file describes itself with:
    /// <code>
    /// /* LCMETA Name 'New AlbeDor shader' */
    /// /* LCMETA Description 'A short description' */
    /// /* LCMETA Categories 'Abstract, Color' */
    /// uniform type uniformName; /* LCCONTROL 'Name' value maxValue minValue 'Description' */
    /// uniform vec2 CenterPos;   /* LCCONTROL 'CenterPosition' &lt;0.5, 0.5&gt; &lt;1, 1&gt; &lt;0, 0&gt; 'Center position' */
    /// uniform vec4 BACKGR;      /* LCCONTROL 'Background' &lt;1, 1, 1, 1&gt; 'Background color' */
    /// uniform bool INVERT;      /* LCCONTROL 'Invert' false 'Invert colors' */
    /// uniform int MODE;         /* LCCONTROL 'Mode' 1 ['Off', 'On', 'Blink'] [0, 1, 2] 'Mode' */
    /// </code>
    /// An int control with a list of labels and a list of values is an Enum. Lines commented out with
    /// // are not read.
    /// </summary>
    internal static class LCShaderParser
    {
        internal record Header(string Name, string Description, List<string> Tags, List<LCUniform> Uniforms);

        private static readonly Regex MetaRegex = new(@"^\s*/\*\s*LCMETA\s+(\w+)\s+'([^']*)'\s*\*/", RegexOptions.Multiline);
        private static readonly Regex ControlRegex = new(@"^\s*uniform\s+(\w+)\s+(\w+)\s*(?:=[^;]*)?;\s*/\*\s*LCCONTROL\s+(.*?)\*/", RegexOptions.Multiline);
        private static readonly Regex TokenRegex = new(@"'(?<text>[^']*)'|<(?<vector>[^>]*)>|\[(?<list>[^\]]*)\]|(?<word>[^\s'<\[]+)");

        internal static Header Parse(string source)
        {
            var meta = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (Match match in MetaRegex.Matches(source))
            {
                meta[match.Groups[1].Value] = match.Groups[2].Value;
            }
            var tags = meta.TryGetValue("Categories", out var categories)
                ? categories.Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries).ToList()
                : [];
            var uniforms = new List<LCUniform>();
            foreach (Match match in ControlRegex.Matches(source))
            {
                var uniform = ParseControl(match.Groups[1].Value, match.Groups[2].Value, match.Groups[3].Value);
                if (uniform != null)
                    uniforms.Add(uniform);
            }
            return new Header(meta.GetValueOrDefault("Name", string.Empty), meta.GetValueOrDefault("Description", string.Empty), tags, uniforms);
        }

        /// <summary>
        /// Null for GLSL types that have no control (vec3, matrices, samplers).
        /// </summary>
        private static LCUniform? ParseControl(string glslType, string uniformName, string control)
        {
            LCUniformType type;
            switch (glslType)
            {
                case "float": type = LCUniformType.Float; break;
                case "int": type = LCUniformType.Int; break;
                case "uint": type = LCUniformType.uint_; break;
                case "bool": type = LCUniformType.Bool; break;
                case "vec2": type = LCUniformType.Point; break;
                case "vec4": type = LCUniformType.Float4; break;
                default: return null;
            }
            var texts = new List<string>();
            var values = new List<string>();
            var lists = new List<List<string>>();
            foreach (Match token in TokenRegex.Matches(control))
            {
                if (token.Groups["text"].Success)
                    texts.Add(token.Groups["text"].Value);
                else if (token.Groups["vector"].Success)
                    values.Add($"<{token.Groups["vector"].Value.Trim()}>");
                else if (token.Groups["list"].Success)
                    lists.Add(token.Groups["list"].Value.Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries)
                        .Select(item => item.Trim('\'')).ToList());
                else
                    values.Add(token.Groups["word"].Value);
            }
            var uniform = new LCUniform
            {
                UniformName = uniformName,
                Type = type,
                Name = texts.Count > 0 ? texts[0] : uniformName,
                Label = texts.Count > 1 ? texts[^1] : string.Empty,
                Value = values.ElementAtOrDefault(0) ?? string.Empty,
                MaxValue = values.ElementAtOrDefault(1) ?? string.Empty,
                MinValue = values.ElementAtOrDefault(2) ?? string.Empty,
            };
            if (type == LCUniformType.Int && lists.Count >= 2)
            {
                uniform.Type = LCUniformType.Enum;
                uniform.Labels = lists[0];
                uniform.Values = lists[1].Select(v => int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i : 0).ToList();
            }
            uniform.DefaultValue = uniform.Value;
            return uniform;
        }
    }
}
