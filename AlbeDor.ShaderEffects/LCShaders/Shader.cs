using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Numerics;
using AlbeDor.ShaderEffects.Decorators.Attached;
using AlbeDor.ShaderEffects.Extensions;
using AlbeDor.ShaderEffects.Gl;
using ShaderEffects.GlEffects;
using Silk.NET.OpenGL;

namespace AlbeDor.ShaderEffects.LCShaders
{
    /// <summary>
    /// A GLSL fragment shader effect: the LCMETA and LCCONTROL comments of its source give its name,
    /// description, categories and the uniforms with controls; the program is compiled with the
    /// graphic API and drawn off screen into <see cref="PixelBuffer"/>.
    /// </summary>
    public class Shader
    {
        private readonly IGraphicApi _graphicApi;
        private GlEffect? _effect;
        private int _width;
        private int _height;
        private PixelFormat _pixelFormat = PixelFormat.Bgra;
        private bool _lastDrawOk;
        private byte[] _frontBuffer = [];
        private byte[] _backBuffer = [];
        private readonly object _uniformsLock = new();
        /// <summary>
        /// Every value set since creation by uniform name; the names in _dirtyUniforms reach the program
        /// on the next draw.
        /// </summary>
        private readonly Dictionary<string, Action<GL, int>> _uniformSetters = new();
        private readonly HashSet<string> _dirtyUniforms = new();

        public string Name { get; private set; } = string.Empty;

        public string Description { get; private set; } = string.Empty;

        public string Filename { get; private set; } = string.Empty;

        public List<string> Tags { get; private set; } = [];

        public List<LCUniform> Uniforms { get; private set; } = [];

        public string SourceCode { get; private set; } = string.Empty;

        /// <summary>
        /// The last drawn frame, top row first, in the pixel format given to SetSize.
        /// </summary>
        public byte[] PixelBuffer => _frontBuffer;

        private Shader(IGraphicApi graphicApi)
        {
            _graphicApi = graphicApi;
        }

        /// <summary>
        /// Reads the source from the stream and compiles it. A shader that does not compile is still
        /// returned with its name and uniforms; its errors are in <paramref name="errors"/> and it does
        /// not draw.
        /// </summary>
        public static Shader CreateShader(string name, Stream stream, IGraphicApi graphicApi, out List<LCShaderError> errors)
        {
            using var reader = new StreamReader(stream);
            var source = reader.ReadToEnd();
            var shader = new Shader(graphicApi)
            {
                Filename = name,
                SourceCode = source,
            };
            shader.Parse(source);
            errors = shader.Compile();
            foreach (var uniform in shader.Uniforms)
            {
                shader.SetUniformFromText(uniform);
            }
            return shader;
        }

        /// <summary>
        /// A copy with its own program and uniforms, holding the values set on this one.
        /// </summary>
        public Shader Clone()
        {
            var clone = new Shader(_graphicApi)
            {
                Name = Name,
                Description = Description,
                Filename = Filename,
                SourceCode = SourceCode,
                Tags = [.. Tags],
                _width = _width,
                _height = _height,
                _pixelFormat = _pixelFormat,
            };
            clone.Uniforms = Uniforms.ConvertAll(u => u.Clone());
            lock (_uniformsLock)
            {
                foreach (var setter in _uniformSetters)
                {
                    clone._uniformSetters[setter.Key] = setter.Value;
                    clone._dirtyUniforms.Add(setter.Key);
                }
            }
            clone.Compile();
            return clone;
        }

        /// <summary>
        /// Size and pixel format of the next frames; the frame buffer follows on the next draw.
        /// </summary>
        public void SetSize(int width, int height, PixelFormat pixelFormat)
        {
            _width = width;
            _height = height;
            _pixelFormat = pixelFormat;
        }

        public void SetUniform(string name, float value) =>
            SetUniform(name, (gl, location) => gl.Uniform1(location, value));

        public void SetUniform(string name, bool value) =>
            SetUniform(name, (gl, location) => gl.Uniform1(location, value ? 1 : 0));

        /// <summary>
        /// A uint uniform gets the value unsigned.
        /// </summary>
        public void SetUniform(string name, int value)
        {
            if (Uniforms.Find(u => u.UniformName == name)?.Type == LCUniformType.uint_)
                SetUniform(name, (gl, location) => gl.Uniform1(location, (uint)value));
            else
                SetUniform(name, (gl, location) => gl.Uniform1(location, value));
        }

        public void SetUniform(string name, Vector2 value) =>
            SetUniform(name, (gl, location) => gl.Uniform2(location, value.X, value.Y));

        public void SetUniform(string name, Vector4 value) =>
            SetUniform(name, (gl, location) => gl.Uniform4(location, value.X, value.Y, value.Z, value.W));

        /// <summary>
        /// Draws a frame with the time uniforms iTime, iDuration, iEffectTime (seconds), iResolution and
        /// iData; false when the shader did not compile, has no size or the draw failed. When the
        /// dispatcher queues the work, the frame arrives later and the last result is returned.
        /// </summary>
        public bool Draw(float iTime, float duration, float effectTime)
        {
            if (_effect == null || _width <= 0 || _height <= 0)
                return false;
            var result = _lastDrawOk;
            var width = _width;
            var height = _height;
            var pixelFormat = _pixelFormat;
            _graphicApi.Invoke(gl =>
            {
                result = DrawCore(gl, width, height, pixelFormat, iTime, duration, effectTime);
                _lastDrawOk = result;
            });
            return result;
        }

        private bool DrawCore(GL gl, int width, int height, PixelFormat pixelFormat, float iTime, float duration, float effectTime)
        {
            var effect = _effect;
            if (effect == null)
                return false;
            try
            {
                var length = width * height * GlService.GetBytesPerPixel(pixelFormat);
                if (_backBuffer.Length != length)
                    _backBuffer = new byte[length];
                effect.Use(gl);
                lock (_uniformsLock)
                {
                    foreach (var name in _dirtyUniforms)
                    {
                        var location = effect.Program.GetUniformLocation(gl, name);
                        if (location >= 0)
                            _uniformSetters[name](gl, location);
                    }
                    _dirtyUniforms.Clear();
                }
                AttachedUniforms.Apply(gl, effect.Program, width, height, iTime, duration, effectTime, DateTime.Now);
                if (!effect.Draw(gl, width, height, pixelFormat, _backBuffer))
                    return false;
                (_frontBuffer, _backBuffer) = (_backBuffer, _frontBuffer);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void SetUniform(string name, Action<GL, int> setter)
        {
            lock (_uniformsLock)
            {
                _uniformSetters[name] = setter;
                _dirtyUniforms.Add(name);
            }
        }

        /// <summary>
        /// Sends the value the file gives, so the program starts with its declared values.
        /// </summary>
        private void SetUniformFromText(LCUniform uniform)
        {
            switch (uniform.Type)
            {
                case LCUniformType.Float:
                    if (float.TryParse(uniform.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var f))
                        SetUniform(uniform.UniformName, f);
                    break;
                case LCUniformType.Bool:
                    if (bool.TryParse(uniform.Value, out var b))
                        SetUniform(uniform.UniformName, b);
                    break;
                case LCUniformType.Int or LCUniformType.Enum or LCUniformType.uint_:
                    if (int.TryParse(uniform.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i))
                        SetUniform(uniform.UniformName, i);
                    break;
                case LCUniformType.Point:
                    if (uniform.Value.ToVector2(",") is { } v2)
                        SetUniform(uniform.UniformName, v2);
                    break;
                case LCUniformType.Float4:
                    if (uniform.Value.ToVector4(",") is { } v4)
                        SetUniform(uniform.UniformName, v4);
                    break;
            }
        }

        private void Parse(string source)
        {
            var header = LCShaderParser.Parse(source);
            Name = string.IsNullOrEmpty(header.Name) ? Path.GetFileNameWithoutExtension(Filename) : header.Name;
            Description = header.Description;
            Tags = header.Tags;
            Uniforms = header.Uniforms;
        }

        /// <summary>
        /// Compiles the source through the graphic API; the old program is released.
        /// </summary>
        private List<LCShaderError> Compile()
        {
            var errors = new List<LCShaderError>();
            try
            {
                _graphicApi.Invoke(gl =>
                {
                    _effect = GlEffect.Create(gl, SourceCode, errors);
                });
            }
            catch (Exception ex)
            {
                errors.Add(new LCShaderError { LineNumber = "0", Message = ex.Message });
            }
            _lastDrawOk = _effect != null;
            return errors;
        }

        ~Shader()
        {
            var effect = _effect;
            if (effect != null && _graphicApi is GlService glService)
                glService.Release(effect.Delete);
        }
    }
}
