/*
 * Wraps one compiled shader for the editor: Compile turns source text into a shader, collects its
 * errors and rebuilds metadata and uniform view models. SetSize stores the output size,
 * UpdateUniforms applies that size and pushes changed uniform values into the shader, and
 * DrawShader renders a frame and returns its pixels. Drawing works only while the last compile
 * produced no errors.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Reactive;
using System.Collections.ObjectModel;
using Silk.NET.OpenGL;
using Shader = AlbeDor.ShaderEffects.LCShaders.Shader;
using AlbeDor.ShaderEffects.Gl;
using AlbeDor.ShaderEffects.ShaderManager;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using AlbeDor.ShaderEffects.Extensions;
using AlbeDor.ShaderEffects.LCShaders;

namespace AlbeDor.ShaderEditor.ViewModels.LCShaders;

public partial class ShaderViewModel : ViewModelBase
{
    private readonly IGraphicApi _glService;
    private Shader? _glShader;
    private int _width;
    private int _height;
    private PixelFormat _pixelFormat;
    /// <summary>
    /// True only when the last Compile finished with an empty error list; DrawShader checks it
    /// before drawing.
    /// </summary>
    private bool _isCompiled;

    [Reactive] private string _name;
    [Reactive] private string _description;
    [Reactive] private List<string> _categories;
    [Reactive] private string _filename;
    [Reactive] private ObservableCollection<LCShaderError> _errors;
    [Reactive] private List<LCUniformViewModel> _uniforms;

    public ShaderViewModel(string text, GlService glService)
    {
        _glService = glService;

        Errors = [];

        Compile(text);
    }

    public byte[]? DrawShader(float iTime, float effectDuration, float effectTime)
    {
        // Returns null when nothing is compiled or Draw reports failure, so callers must handle a
        // missing frame.
        if (_glShader is not null && _isCompiled)
        {
            var isOk = _glShader.Draw(iTime, effectDuration, effectTime);

            if (isOk)
                return _glShader.PixelBuffer;
        }

        return null;
    }

    public void UpdateUniforms()
    {
        if (_glShader is not null)
        {
            // Size set by SetSize takes effect only here, and is reapplied on every call.
            _glShader.SetSize(_width, _height, _pixelFormat);

            foreach (var u in Uniforms)
            {
                // Only dirty uniforms are sent, each then cleared, so unchanged values are not
                // pushed again. Text that fails to parse sends zero, false or a zero vector
                // instead.
                if (u.IsDirty)
                {
                    switch (u.UniformType)
                    {
                        case LCUniformType.Float:
                            {
                                _glShader.SetUniform(u.UniformName,
                                    float.TryParse(u.Value, CultureInfo.InvariantCulture,
                                        out var f)
                                        ? f
                                        : 0.0f);
                                break;
                            }
                        case LCUniformType.Bool:
                            {
                                _glShader.SetUniform(u.UniformName,
                                    bool.TryParse(u.Value.ToLower(), out var b)
                                        ? b
                                        : false);
                                break;
                            }
                        case LCUniformType.Point:
                            {
                                _glShader.SetUniform(u.UniformName,
                                    u.Value.ToVector2(",") ?? Vector2.Zero);
                                break;
                            }
                        case LCUniformType.Float4:
                            {
                                _glShader.SetUniform(u.UniformName,
                                    u.Value.ToVector4(",") ?? Vector4.Zero);
                                break;
                            }
                        // Enum values are sent as their integer, as set from the selected option.
                        case LCUniformType.Int:
                        case LCUniformType.Enum:
                            {
                                _glShader.SetUniform(u.UniformName,
                                    int.TryParse(u.Value,
                                        out var i)
                                        ? i
                                        : 0);
                                break;
                            }
                    }

                    u.IsDirty = false;
                }
            }
        }
    }

    public void SetSize(int width, int height, PixelFormat pixelFormat)
    {
        _width = width;
        _height = height;
        _pixelFormat = pixelFormat;
    }

    /// <summary>
    /// Resets every uniform to its loaded default; each becomes dirty, so the next UpdateUniforms
    /// pushes them.
    /// </summary>
    [ReactiveCommand]
    private void ByDefault()
    {
        if (Uniforms is not null)
            foreach (var u in Uniforms)
            {
                u.SetByDefault();
            }
    }

    public bool Compile(string text)
    {
        _isCompiled = false;

        // Source text is fed to the shader factory as a UTF-8 stream.
        if (!string.IsNullOrEmpty(text))
        {
            using var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(text));

            _glShader = Shader.CreateShader("new", stream, _glService, out var errors);

            var items = new ObservableCollection<LCShaderError>();
            foreach (var glShaderError in errors)
            {
                items.Add(glShaderError);
            }

            Errors = items;
        }
        else
        {
            // Empty source returns at once with a single error, leaving the previous shader and
            // uniforms in place but marked not compiled.
            Errors =
                [
                    new()
                {
                    LineNumber = "0",
                    Message = "Source code is empty"
                }
                ];

            return false;
        }

        if (_glShader is not null)
        {
            Name = _glShader.Name;
            Description = _glShader.Description;
            Filename = _glShader.Filename;
            Categories = new List<string>(_glShader.Tags);

            // Old uniform view models are disposed before replacement so their subscriptions stop.
            if (Uniforms is not null)
            {
                foreach (var oldUniform in Uniforms)
                {
                    oldUniform.Dispose();
                }
            }

            Uniforms = _glShader.Uniforms.Select(x => new LCUniformViewModel(x)).ToList();
        }
        else
        {
            // A null shader from the factory is reported as one error, replacing any errors it
            // returned.
            Errors =
                [
                    new()
                {
                    LineNumber = "0",
                    Message = "Invalid shader"
                }
                ];
        }

        // A shader object that comes with any error still counts as not compiled, so DrawShader
        // will not use it.
        _isCompiled = Errors.Count == 0;

        return _isCompiled;
    }
}
