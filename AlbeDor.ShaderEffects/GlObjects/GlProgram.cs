using System.Collections.Generic;
using System.Text.RegularExpressions;
using AlbeDor.ShaderEffects.LCShaders;
using Silk.NET.OpenGL;

namespace ShaderEffects.GlObjects
{
    /// <summary>
    /// A linked vertex and fragment program. Compile errors come from the driver's info log with the
    /// line of the source they are on.
    /// </summary>
    public class GlProgram
    {
        /// <summary>
        /// Mesa "0:12(5): error: ...", NVIDIA "0(12) : error C0000: ...", AMD and Intel "ERROR: 0:12: ...".
        /// </summary>
        private static readonly Regex[] LogLineRegexes =
        [
            new(@"^\s*\d+:(?<line>\d+)\(\d+\):\s*error:\s*(?<message>.*)$"),
            new(@"^\s*\d+\((?<line>\d+)\)\s*:\s*error\s*(?<message>.*)$"),
            new(@"^\s*ERROR:\s*\d+:(?<line>\d+):\s*(?<message>.*)$"),
        ];

        private readonly Dictionary<string, int> _locations = new();

        public uint Handle { get; }

        private GlProgram(uint handle)
        {
            Handle = handle;
        }

        /// <summary>
        /// Null when a stage does not compile or the program does not link; the reasons are added to
        /// <paramref name="errors"/>. The vertex stage gets attribute 0.
        /// </summary>
        public static GlProgram? Create(GL gl, string vertexSource, string fragmentSource, string vertexAttribute, List<LCShaderError> errors)
        {
            var vertex = CompileStage(gl, ShaderType.VertexShader, vertexSource, errors);
            var fragment = CompileStage(gl, ShaderType.FragmentShader, fragmentSource, errors);
            if (vertex == 0 || fragment == 0)
            {
                gl.DeleteShader(vertex);
                gl.DeleteShader(fragment);
                return null;
            }
            var handle = gl.CreateProgram();
            gl.AttachShader(handle, vertex);
            gl.AttachShader(handle, fragment);
            gl.BindAttribLocation(handle, 0, vertexAttribute);
            gl.LinkProgram(handle);
            gl.DetachShader(handle, vertex);
            gl.DetachShader(handle, fragment);
            gl.DeleteShader(vertex);
            gl.DeleteShader(fragment);
            gl.GetProgram(handle, ProgramPropertyARB.LinkStatus, out var linked);
            if (linked == 0)
            {
                AddLog(gl.GetProgramInfoLog(handle), errors);
                gl.DeleteProgram(handle);
                return null;
            }
            return new GlProgram(handle);
        }

        public int GetUniformLocation(GL gl, string name)
        {
            if (!_locations.TryGetValue(name, out var location))
            {
                location = gl.GetUniformLocation(Handle, name);
                _locations[name] = location;
            }
            return location;
        }

        public void Use(GL gl) => gl.UseProgram(Handle);

        public void Delete(GL gl) => gl.DeleteProgram(Handle);

        private static uint CompileStage(GL gl, ShaderType type, string source, List<LCShaderError> errors)
        {
            var handle = gl.CreateShader(type);
            gl.ShaderSource(handle, source);
            gl.CompileShader(handle);
            gl.GetShader(handle, ShaderParameterName.CompileStatus, out var compiled);
            if (compiled != 0)
                return handle;
            AddLog(gl.GetShaderInfoLog(handle), errors);
            gl.DeleteShader(handle);
            return 0;
        }

        /// <summary>
        /// One error per error line of the log; a log with no line it can place gives one error at
        /// line 0.
        /// </summary>
        private static void AddLog(string log, List<LCShaderError> errors)
        {
            var count = errors.Count;
            foreach (var rawLine in log.Split('\n'))
            {
                var line = rawLine.TrimEnd('\r', '\0');
                foreach (var regex in LogLineRegexes)
                {
                    var match = regex.Match(line);
                    if (match.Success)
                    {
                        errors.Add(new LCShaderError { LineNumber = match.Groups["line"].Value, Message = match.Groups["message"].Value.Trim() });
                        break;
                    }
                }
            }
            if (errors.Count == count)
                errors.Add(new LCShaderError { LineNumber = "0", Message = string.IsNullOrWhiteSpace(log) ? "Shader error" : log.Trim() });
        }
    }
}
