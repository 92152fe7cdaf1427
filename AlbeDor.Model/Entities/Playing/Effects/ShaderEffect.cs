/*
 * Renders a GLSL fragment shader as a playable effect and turns its pixel output into scenario
 * frames. Uniform values are changed through SetUniform or reloaded in bulk. Each change is queued
 * under a lock and only pushed to the shader at the start of the next TryFillFrame. The shader is
 * rebuilt from a .frag file in the project's Resources/Shaders folder by Load or RefreshShader,
 * and Save writes its source back there. Canvas size either follows the attached raster
 * (FitToRaster) or is kept at least as large as the raster's rotated size.
 */
using AlbeDor.CommonEntities.Color;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.Base;
using AlbeDor.Model.Interfaces;
using AlbeDor.ShaderEffects.Extensions;
using AlbeDor.ShaderEffects.Gl;
using AlbeDor.ShaderEffects.LCShaders;
using AlbeDor.ShaderEffects.ShaderManager;
using NLog;
using Silk.NET.OpenGL;
using Shader = AlbeDor.ShaderEffects.LCShaders.Shader;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Text.Json.Serialization;
using System.Threading;

namespace AlbeDor.Model.Entities.Playing.Effects
{
    public class ShaderEffect : Effect
    {
        private IGraphicApi _graphicApi;
        /// <summary>
        /// Null after the serialization constructor until Load builds it from the saved .frag file;
        /// TryFillFrame returns no frame while it is null.
        /// </summary>
        private Shader _shader;
        /// <summary>
        /// Accumulated shader time, advanced by the tick delta after each frame and passed to Draw
        /// divided by 1000.
        /// </summary>
        private long _shaderTicks;
        /// <summary>
        /// Guards _updatedUniforms, which SetUniform and UpdateAllUniforms fill and UpdateUniforms
        /// drains.
        /// </summary>
        private readonly Lock _lock = new();
        private readonly Queue<LCUniform> _updatedUniforms = new();
        /// <summary>
        /// Uniform values keyed by uniform name, taken from the serialized data or from the shader
        /// at construction, and applied by name in Load.
        /// </summary>
        private readonly Dictionary<string, string> _uniforms;
        private bool _fitToRaster;
        private IntPoint _canvasOffset = new(0, 0);
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Tick of the previous TryFillFrame call, used to compute how far shader time advances.
        /// </summary>
        private long _lastTick;
        public string ShaderName => _shader?.Name;
        public event EventHandler<LCUniform> UniformChanged;
        public event EventHandler FitToRasterChanged;

        public string FilenameInProject { get; private set; }

        /// <summary>
        /// List of Uniforms, which can be changed when using this shader.
        /// </summary>
        public List<LCUniform> Uniforms => _shader?.Uniforms;

        /// <summary>
        /// A short description of the shader.
        /// </summary>
        public string Description => _shader?.Description;

        /// <summary>
        /// A list of tags for the shader.
        /// </summary>
        public List<string> Tags => _shader.Tags;

        /// <summary>
        /// Indicates wether this shader is deliverd with the application or user-defined.
        /// </summary>
        public bool IsCustom { get; init; }

/// <summary>
/// If true, the shader will use the original raster size with its rotation and additional tracking live data of denitions/housings (e.g. media server library).
/// </summary>
        public bool FitToRaster
        {
            get => _fitToRaster;
            set
            {
                if (_fitToRaster != value)
                {
                    _fitToRaster = value;
                    // Notifies that the raster size is now used or no longer used, before the
                    // preview refresh and the FitToRasterChanged event.
                    UseRasterSizeChangedInvoke();
                    RequestPreviewUpdate();
                    FitToRasterChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public override IntPoint CanvasSize
        {
            get
            {
                // With FitToRaster the raster's size wins over any stored canvas size.
                if (_fitToRaster && Raster != null)
                    return Raster.Size;
                return _canvasSize;
            }
            set
            {
                if (!_canvasSize.Equals(value))
                {
                    // The stored size is never smaller than the raster's rotated size, or than the
                    // current size when there is no raster. Example: raster rotated to 640x480 and
                    // value 320x720 gives 640x720; with no raster, current 100x100 and value
                    // 50x200 gives 100x200.
                    var w = System.Math.Max(value.X, Raster?.RotatedWidth ?? _canvasSize.X);
                    var h = System.Math.Max(value.Y, Raster?.RotatedHeight ?? _canvasSize.Y);
                    _canvasSize = new IntPoint(w, h);
                    RequestPreviewUpdate();
                    CanvasSizeChangedInvoke();
                }
            }
        }

        public override IntPoint CanvasOffset
        {
            get => _canvasOffset;
            set
            {
                if (!_canvasOffset.Equals(value))
                {
                    _canvasOffset = value;
                    CanvasOffsetChangedInvoke();
                    RequestPreviewUpdate();
                }
            }
        }

        private byte[] _pixels = [];

        [JsonConstructor]
        private ShaderEffect()//needed for serialisation
        {
            FilenameInProject = string.Empty;
        }

        public ShaderEffect(Shader shader, IGraphicApi graphicApi)
            : this()
        {
            _graphicApi = graphicApi;
            _shader = shader;
            UpdateAllUniforms();
            // ToDictionary throws if two uniforms share a name.
            _uniforms = Uniforms.ToDictionary(key => key.UniformName, value => value.Value);
        }

        public ShaderEffect(int id, string name, int parentId, long totalTicks,
            long riseTime, long fadeTime, float dimmingLevel, IntPoint canvasSize,
            IntPoint canvasOffset, bool useRasterSize, Dictionary<string, string> uniforms, bool fitToRaster, bool isCustom)
        {
            Id = id;
            Name = name;
            _parentId = parentId;
            TotalTicks = totalTicks;
            RiseTime = riseTime;
            FadeTime = fadeTime;
            DimmingLevel = dimmingLevel;
            CanvasSize = canvasSize;
            CanvasOffset = canvasOffset;
            UseRasterSizeForCanvas = useRasterSize;
            _uniforms = uniforms;
            _fitToRaster = fitToRaster;
            IsCustom = isCustom;
            FilenameInProject = string.Empty;
        }

        private void UpdateUniforms()
        {
            // Pending changes are applied here, so a SetUniform call takes effect on the next
            // rendered frame.
            if (_updatedUniforms.Count == 0) return;
            using var scope = _lock.EnterScope();
            while (_updatedUniforms.TryDequeue(out var uniform))
            {
                switch (uniform.Type)
                {
                    // Unparsable text falls back to 0, false or a zero vector rather than
                    // throwing; other uniform types are dequeued without being set.
                    case LCUniformType.float_:
                        _shader.SetUniform(uniform.UniformName,
                            float.TryParse(uniform.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : 0);
                        break;
                    case LCUniformType.bool_:
                        _shader.SetUniform(uniform.UniformName,
                            bool.TryParse(uniform.Value.ToLower(), out var b) && b);
                        break;
                    // Both int and uint uniforms are parsed with int.TryParse and set as int.
                    case LCUniformType.int_ or LCUniformType.uint_:
                        _shader.SetUniform(uniform.UniformName, int.TryParse(uniform.Value, out var i) ? i : 0);
                        break;
                    case LCUniformType.vec2:
                        _shader.SetUniform(uniform.UniformName, uniform.Value.ToVector2(",") ?? Vector2.Zero);
                        break;
                    case LCUniformType.vec4:
                        _shader.SetUniform(uniform.UniformName, uniform.Value.ToVector4(",") ?? Vector4.Zero);
                        break;
                }
            }
        }

        public void SetUniform(string name, string value)
        {
            if (Uniforms != null)
            {
                // Unknown names are ignored without raising any event.
                var item = Uniforms.Find(u => u.UniformName == name);
                if (item == null) return;
                // The LCUniform object is changed in place before it is queued, so the queued item
                // and the Uniforms list hold the same value.
                item.Value = value;
                using (_lock.EnterScope())
                {
                    _updatedUniforms.Enqueue(item);
                }
                RequestPreviewUpdate();
                UniformChanged?.Invoke(this, item);
            }
        }

        public void SetDefaultUniforms()
        {
            if (Uniforms == null)
                return;

            foreach (var uniform in Uniforms)
            {
                SetUniform(uniform.UniformName, uniform.DefaultValue);
            }
        }

        public void RefreshShader()
        {
            // Nothing happens until Save or Load has set FilenameInProject to an existing file.
            if (string.IsNullOrEmpty(FilenameInProject) || !File.Exists(FilenameInProject))
                return;
            using var fs = new FileStream(FilenameInProject, FileMode.Open);
            // The field is replaced even when compilation reports errors; only the preview request
            // and the uniform queueing depend on an empty error list.
            _shader = Shader.CreateShader(FilenameInProject, fs, _graphicApi, out var errors);

            if (errors.Count == 0)
            {
                RequestPreviewUpdate();
                UpdateAllUniforms();
            }
        }

        private void UpdateAllUniforms()
        {
            using (_lock.EnterScope())
            {
                foreach (var uniform in _shader.Uniforms)
                {
                    _updatedUniforms.Enqueue(uniform);
                }
            }
        }

        /// <summary>
        /// The frame size comes from the raster or the canvas, Draw renders into the shader's pixel
        /// buffer, and the pixels are copied and scaled by level. Shader time then moves on by the
        /// tick delta.
        /// </summary>
        protected override bool TryFillFrame(long ticks, float level, bool isPreview, out ScenarioFrame frame)
        {
            if (_shader == null)
            {
                frame = null;
                return false;
            }
            UpdateUniforms();
            if (_fitToRaster && Raster != null)
            {
                _shader.SetSize(Raster.Size.X, Raster.Size.Y, PixelFormat.Bgra);
                frame = new ScenarioFrame(Raster.Size, CanvasOffset, Raster.Size, Raster.RotatedProjectionMapping, isPreview);
            }
            else
            {
                _shader.SetSize(CanvasSize.X, CanvasSize.Y, PixelFormat.Bgra);
                frame = new ScenarioFrame(CanvasSize,
                CanvasOffset,
                Raster?.Size ?? IntPoint.Zero,
                Raster?.RotatedProjectionMapping,
                isPreview
                );
            }
            // On a failed draw the frame is dropped, but shader time still advances below.
            if (!_shader.Draw(_shaderTicks / 1000f, TotalTicks / 1000f, ticks / 1000f))
            {
                frame = null;
            }
            else
            {
                // The same _pixels array is handed to every frame, so its contents are overwritten
                // on the next call.
                CopyBuffer(_shader.PixelBuffer);
                MultiplyArray(_pixels, level);
                frame.CanvasBytes = _pixels;
            }
            var d = ticks - _lastTick;
            // A negative delta means playback wrapped around; adding TotalTicks keeps time moving
            // forward. Example: last 900, now 100, TotalTicks 1000 gives d = -800 + 1000 = 200.
            if (d < 0)
            {
                d += TotalTicks;
            }
            _shaderTicks += d;
            _lastTick = ticks;
            return frame != null;
        }

        private void CopyBuffer(byte[] array)
        {
            // Reallocates only when the shader's buffer length changes, otherwise the buffer is
            // reused across frames.
            if (_pixels.Length != array.Length)
            {
                _pixels = new byte[array.Length];
            }
            var source = array.AsSpan();
            var target = _pixels.AsSpan();

            source.CopyTo(target);
        }

        public override void Save(string projectFolderPath)
        {
            if (!string.IsNullOrEmpty(_shader?.SourceCode))
            {
                try
                {
                    var resFolder = Path.Combine(projectFolderPath, "Resources", "Shaders");
                    if (!Directory.Exists(resFolder))
                    {
                        Directory.CreateDirectory(resFolder);
                    }
                    // Example: Id 7 gives Resources/Shaders/shader7.frag, the same path Load reads
                    // from.
                    var effectFile = Path.Combine(resFolder, $"shader{Id}{".frag"}");
                    File.WriteAllText(effectFile, _shader.SourceCode);
                    FilenameInProject = effectFile;
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "Could not save shader with Id {id}, Name {name}", Id, DisplayName);
                }
            }
            else
            {
                _logger.Error("Could not save shader with Id {id}, Name {name}", Id, DisplayName);
            }
            // The base data is saved whether or not the shader file could be written.
            base.Save(projectFolderPath);
        }

        /// <summary>
        /// Load and RefreshShader build shaders with this API, so it has to be set before they run
        /// on a deserialized effect.
        /// </summary>
        public void SetGraphicApi(IGraphicApi graphicApi)
        {
            _graphicApi = graphicApi;
        }

        public override void Load(List<ISaveLoad> primitives, int indexInPrimitives, string projectFolderPath)
        {
            var effectFile = Path.Combine(projectFolderPath, "Resources", "Shaders", $"shader{Id}{".frag"}");
            if (File.Exists(effectFile))
            {
                try
                {
                    using var fs = new FileStream(effectFile, FileMode.Open);
                    _shader = Shader.CreateShader(effectFile, fs, _graphicApi, out var errors);
                    // Saved values replace the shader's own uniform values by name before all
                    // uniforms are queued; names not in the shader are skipped.
                    if (errors.Count == 0 && _shader != null)
                    {
                        if (_uniforms != null)
                        {
                            foreach (var item in _shader.Uniforms)
                            {
                                if (_uniforms.TryGetValue(item.UniformName, out var value))
                                {
                                    item.Value = value;
                                }
                            }
                        }
                        UpdateAllUniforms();
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "Could not load shader with Id {id}, Name {name}", Id, DisplayName);
                }
                // Set whenever the file exists, even if creating the shader failed, so
                // RefreshShader can retry from it.
                FilenameInProject = effectFile;
            }
            else
            {
                _logger.Error("Could not load shader with Id {id}, Name {name}", Id, DisplayName);
            }
            base.Load(primitives, indexInPrimitives, projectFolderPath);
        }

        protected override Effect Clone(IPlayingEntity parent)
        {
            // Initializers run through the property setters, so FitToRaster and the canvas values
            // raise their change notifications on the new instance.
            var sh = new ShaderEffect()
            {
                Parent = parent,
                TotalTicks = TotalTicks,
                Name = Name,
                FitToRaster = FitToRaster,
                IsCustom = IsCustom,
                CanvasOffset = CanvasOffset,
                CanvasSize = CanvasSize,
                UseRasterSizeForCanvas = UseRasterSizeForCanvas,
                _shader = _shader.Clone(),
            };
            // Queues the cloned shader's uniforms so the first frame of the copy pushes all its
            // values.
            sh.UpdateAllUniforms();
            return sh;
        }
    }
}
