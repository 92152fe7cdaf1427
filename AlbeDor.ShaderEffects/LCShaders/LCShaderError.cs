namespace AlbeDor.ShaderEffects.LCShaders
{
    /// <summary>
    /// A compile or link error of a shader; LineNumber is the line in the shader's source ("0" when
    /// the driver names none).
    /// </summary>
    public class LCShaderError
    {
        public string LineNumber { get; set; } = "0";

        public string Message { get; set; } = string.Empty;

        public override string ToString() => $"{LineNumber}: {Message}";
    }
}
