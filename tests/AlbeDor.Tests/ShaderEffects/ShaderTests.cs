/*
 * Checks that shader sources are read for their LCMETA name, description and categories and for
 * their LCCONTROL uniforms, that compile errors come back with their line, and that drawing gives
 * the pixels the code computes. Each test writes its source into its own temporary folder through
 * Open, which passes a stream of that file to Shader.CreateShader together with a GlService whose
 * dispatcher runs work at once. A shader needs SetSize before Draw, and the frame is then read
 * from PixelBuffer. A queueing dispatcher shows a frame arriving only when the queued work runs.
 */
using System.Numerics;
using System.Text;
using AlbeDor.ShaderEffects.Extensions;
using AlbeDor.ShaderEffects.Gl;
using AlbeDor.ShaderEffects.Interfaces;
using AlbeDor.ShaderEffects.LCShaders;
using AlbeDor.ShaderEffects.ShaderManager;
using Silk.NET.OpenGL;
using Xunit;
using Shader = AlbeDor.ShaderEffects.LCShaders.Shader;

namespace AlbeDor.Tests.ShaderEffects;

/// <summary>
/// Shader files parsed, compiled and drawn off screen through Mesa's EGL (no display needed).
/// </summary>
public class ShaderTests : IDisposable
{
    /// <summary>
    /// The editor's new-shader form: red pulses with iTime, green rises from the bottom row to the top.
    /// </summary>
    private const string PulseShader = """
        #version 330 core

        /* LCMETA Name 'Pulse' */
        /* LCMETA Description 'Red pulse over a green ramp' */
        /* LCMETA Categories 'Abstract, Color' */

        out vec4 fragColor;

        uniform vec3 iResolution;
        uniform float iTime;

        uniform float RED;       /* LCCONTROL 'Red color' 1.0 1.0 0.0 'Red color description' */
        uniform vec2 CenterPos;  /* LCCONTROL 'CenterPosition' <0.5, 0.5> <1, 1> <0, 0> 'Center position' */
        uniform vec4 BACKGR;     /* LCCONTROL 'Background' <1, 1, 1, 1> 'Background color' */
        uniform bool INVERT;     /* LCCONTROL 'Invert' false 'Invert colors' */
        uniform int MODE;        /* LCCONTROL 'Mode' 1 ['Off', 'On', 'Blink'] [0, 1, 2] 'Mode of the pulse' */

        void main()
        {
           fragColor = vec4(RED * (.75 - 0.5 * sin(2. * iTime)), gl_FragCoord.y / iResolution.y, 0.0, 1.0);
        }

        // uniform vec2 Commented; /* LCCONTROL 'Commented' <0.5, 0.5> <1, 1> <0, 0> 'not read' */
        """;

    /// <summary>
    /// xUnit makes a new instance for each test, so each test writes into a fresh folder under the
    /// temp path.
    /// </summary>
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "sfx_" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// The dispatcher runs work on the calling thread, so Draw has filled PixelBuffer by the time
    /// it returns.
    /// </summary>
    private readonly GlService _glService = new(new InlineDispatcher());

    public ShaderTests() => Directory.CreateDirectory(_dir);

    public void Dispose()
    {
        // The GL service is released first, then the folder and every shader file written into it
        // are deleted.
        _glService.Dispose();
        Directory.Delete(_dir, true);
    }

    /// <summary>
    /// The file's path goes to CreateShader with the stream, so a shader without an LCMETA Name
    /// takes its file name without the extension.
    /// </summary>
    private Shader Open(string source, out List<LCShaderError> errors, string fileName = "pulse.frag")
    {
        var file = Path.Combine(_dir, fileName);
        File.WriteAllText(file, source);
        using var fs = new FileStream(file, FileMode.Open);
        return Shader.CreateShader(file, fs, _glService, out errors);
    }

    /// <summary>Red and green of the pixel at (x, y), y counted from the top row.</summary>
    private static (byte R, byte G) RgbaAt(Shader shader, int width, int x, int y)
    {
        // Four bytes per RGBA pixel, top row first: in a 4-wide frame, pixel (2, 1) starts at (1 *
        // 4 + 2) * 4 = 24.
        var i = (y * width + x) * 4;
        return (shader.PixelBuffer[i], shader.PixelBuffer[i + 1]);
    }

    [Fact]
    public void ShaderFileGivesNameTagsAndUniforms()
    {
        var shader = Open(PulseShader, out var errors);

        Assert.Empty(errors);
        Assert.Equal("Pulse", shader.Name);
        Assert.Equal("Red pulse over a green ramp", shader.Description);
        Assert.Equal(["Abstract", "Color"], shader.Tags);
        // The commented-out uniform at the end of the source is skipped, so exactly five come
        // back, in source order.
        Assert.Equal(["RED", "CenterPos", "BACKGR", "INVERT", "MODE"], shader.Uniforms.Select(u => u.UniformName));

        var red = shader.Uniforms[0];
        Assert.Equal((LCUniformType.Float, "Red color", "Red color description"), (red.Type, red.Name, red.Label));
        // Name takes the first quoted text and Label the last one; Value starts equal to
        // DefaultValue.
        Assert.Equal(("1.0", "1.0", "0.0", "1.0"), (red.Value, red.MaxValue, red.MinValue, red.DefaultValue));

        var center = shader.Uniforms[1];
        Assert.Equal(LCUniformType.Point, center.Type);
        // Vector values are kept as text, and ToVector2 with a comma separator reads '<0.5, 0.5>'
        // back into numbers.
        Assert.Equal(new Vector2(0.5f, 0.5f), center.DefaultValue.ToVector2(","));
        Assert.Equal(new Vector2(1, 1), center.MaxValue.ToVector2(","));
        Assert.Equal(new Vector2(0, 0), center.MinValue.ToVector2(","));

        var background = shader.Uniforms[2];
        Assert.Equal(LCUniformType.Color, background.Type);
        Assert.Equal(new Vector4(1, 1, 1, 1), background.DefaultValue.ToVector4(","));
        Assert.Equal("Background color", background.Label);

        Assert.Equal((LCUniformType.Boolean, "false"), (shader.Uniforms[3].Type, shader.Uniforms[3].DefaultValue));

        var mode = shader.Uniforms[4];
        Assert.Equal((LCUniformType.Enum, "1"), (mode.Type, mode.DefaultValue));
        // The first bracket list gives Labels and the second gives Values, matched by position.
        Assert.Equal(["Off", "On", "Blink"], mode.Labels);
        Assert.Equal([0, 1, 2], mode.Values);
    }

    [Fact]
    public void ShaderWithoutNameIsNamedByItsFile()
    {
        var shader = Open("#version 330 core\nout vec4 c;\nvoid main() { c = vec4(1.0); }\n", out _, "plain_red.frag");

        Assert.Equal("plain_red", shader.Name);
        Assert.Empty(shader.Tags);
        Assert.Empty(shader.Uniforms);
    }

    [Fact]
    public void DrawAtTwoTimesGivesThePicturesTheCodeSays()
    {
        var shader = Open(PulseShader, out _);
        // Size and format come before Draw; 4 by 4 RGBA takes 4 * 4 * 4 = 64 bytes.
        shader.SetSize(4, 4, PixelFormat.Rgba);

        Assert.True(shader.Draw(0f, 2f, 0f));
        // RED 1.0 from the file: 0.75 - 0.5 * sin(0) = 0.75; green is (row + 0.5) / 4, top row first.
        Assert.Equal(4 * 4 * 4, shader.PixelBuffer.Length);
        // 0.75 * 255 = 191.25, so one unit on either side leaves room for rounding.
        Assert.InRange(RgbaAt(shader, 4, 0, 0).R, 190, 192);
        // gl_FragCoord.y counts from the bottom, so the first stored row has y = 3.5: 3.5 / 4 =
        // 0.875 and 0.875 * 255 ≈ 223.
        Assert.InRange(RgbaAt(shader, 4, 0, 0).G, 222, 224);
        // The last stored row has y = 0.5: 0.5 / 4 = 0.125 and 0.125 * 255 ≈ 32.
        Assert.InRange(RgbaAt(shader, 4, 0, 3).G, 31, 33);

        // Red is the same across the frame, so any pixel will do; 0.25 * 255 = 63.75 gives the
        // range 63 to 65.
        Assert.True(shader.Draw(MathF.PI / 4, 2f, 0f));
        // 0.75 - 0.5 * sin(pi / 2) = 0.25
        Assert.InRange(RgbaAt(shader, 4, 2, 1).R, 63, 65);
    }

    [Fact]
    public void BgrFrameHasThreeBytesPerPixelBlueFirst()
    {
        var shader = Open(PulseShader, out _);
        // Bgr uses three bytes per pixel with blue first, so a 3 by 2 frame takes 18 bytes.
        shader.SetSize(3, 2, PixelFormat.Bgr);

        Assert.True(shader.Draw(0f, 2f, 0f));

        Assert.Equal(3 * 2 * GlService.GetBytesPerPixel(PixelFormat.Bgr), shader.PixelBuffer.Length);
        // Byte 0 is the first pixel's blue, which the shader sets to 0; byte 2 is its red, about
        // 191.
        Assert.Equal(0, shader.PixelBuffer[0]);
        Assert.InRange(shader.PixelBuffer[2], 190, 192);
    }

    [Fact]
    public void SyntaxErrorIsReportedWithItsLine()
    {
        // The stray '+' sits on the fifth line of the source, which is the line the error must
        // name.
        const string broken = "#version 330 core\nout vec4 fragColor;\nvoid main()\n{\n   fragColor = vec4(1.0) +;\n}\n";

        var shader = Open(broken, out var errors);

        var error = Assert.Single(errors);
        Assert.Equal("5", error.LineNumber);
        Assert.Contains("syntax error", error.Message);
        // A shader that failed to compile still accepts a size, but Draw answers false.
        shader.SetSize(4, 4, PixelFormat.Rgba);
        Assert.False(shader.Draw(0f, 2f, 0f));
    }

    [Fact]
    public void EachErrorOfTheLogIsReported()
    {
        // GREEN is never declared; the compiler log gives several errors for that line, and each
        // becomes its own entry.
        const string source = "#version 330 core\nout vec4 fragColor;\nvoid main()\n{\n   fragColor = vec4(GREEN);\n}\n";

        Open(source, out var errors);

        Assert.True(errors.Count > 1);
        Assert.All(errors, e => Assert.Equal("5", e.LineNumber));
        Assert.Contains("GREEN", errors[0].Message);
    }

    [Fact]
    public void SetUniformChangesThePicture()
    {
        var shader = Open(PulseShader, out _);
        shader.SetSize(4, 4, PixelFormat.Rgba);
        shader.Draw(0f, 2f, 0f);
        Assert.InRange(RgbaAt(shader, 4, 1, 1).R, 190, 192);

        // RED 0.5 halves the red: 0.5 * 0.75 = 0.375, and 0.375 * 255 ≈ 96.
        shader.SetUniform("RED", 0.5f);
        Assert.True(shader.Draw(0f, 2f, 0f));

        Assert.InRange(RgbaAt(shader, 4, 1, 1).R, 95, 97);
    }

    [Fact]
    public void CloneKeepsValuesAndDrawsOnItsOwn()
    {
        var shader = Open(PulseShader, out _);
        shader.SetSize(2, 2, PixelFormat.Rgba);
        shader.SetUniform("RED", 0.5f);

        // The clone takes RED 0.5 as it is now; after the original is set to 0 and redrawn, the
        // clone's pixels still read 96, so the two keep separate values and buffers.
        var clone = shader.Clone();
        clone.Draw(0f, 2f, 0f);
        shader.SetUniform("RED", 0f);
        shader.Draw(0f, 2f, 0f);

        Assert.Equal(PulseShader, clone.SourceCode);
        Assert.InRange(RgbaAt(clone, 2, 0, 0).R, 95, 97);
        Assert.Equal(0, RgbaAt(shader, 2, 0, 0).R);
    }

    [Fact]
    public void DrawThroughAQueueingDispatcherHandsTheFrameOnWhenTheQueueRuns()
    {
        var dispatcher = new QueueingDispatcher();
        using var glService = new GlService(dispatcher);
        using var stream = new MemoryStream(Encoding.UTF8.GetBytes(PulseShader));
        var shader = Shader.CreateShader("new", stream, glService, out _);
        shader.SetSize(2, 2, PixelFormat.Rgba);
        // Queueing starts only after creation and SetSize, so only the draw's work is held back.
        dispatcher.IsQueueing = true;

        // Draw answers true while its work waits, and PixelBuffer stays empty until the queue
        // runs.
        Assert.True(shader.Draw(0f, 2f, 0f));
        Assert.Empty(shader.PixelBuffer);

        dispatcher.RunQueue();
        Assert.InRange(RgbaAt(shader, 2, 0, 0).R, 190, 192);
    }

    [Theory]
    [InlineData("<0.5, 1>", true)]
    [InlineData("0.5,1", true)]
    [InlineData("<0.5>", false)]
    [InlineData("<a, 1>", false)]
    public void VectorTextIsReadOnlyWithTwoNumbers(string text, bool isVector)
    {
        // The pair is read with or without angle brackets, but it needs exactly two numbers; one
        // value or a non-number gives null.
        Assert.Equal(isVector ? new Vector2(0.5f, 1f) : null, text.ToVector2(","));
    }

    [Fact]
    public void ShaderCopiedToCustomShadersIsListedThere()
    {
        var manager = new LCShaderManager(_glService);
        manager.SetUserShadersPaths([Path.Combine(_dir, "user")]);

        var first = manager.CopyToCustomShaders("Shaders/Pulse.frag", PulseShader);
        var second = manager.CopyToCustomShaders("Shaders/Pulse.frag", PulseShader);

        Assert.Equal(Path.Combine(_dir, "user", "Pulse.frag"), first);
        // A second copy with the same file name gets _1 before the extension and does not
        // overwrite the first; the folder part of the source path is dropped.
        Assert.Equal(Path.Combine(_dir, "user", "Pulse_1.frag"), second);
        // Both copies are listed as Pulse because the name comes from the LCMETA line, not from
        // the file name.
        Assert.Equal(["Pulse", "Pulse"], manager.GetCustomShaders().Select(s => s.Name));
    }

    private sealed class InlineDispatcher : IGlDispatcher
    {
        public void Invoke(Action action) => action();
    }

    /// <summary>
    /// Like the editor's dispatcher called off the UI thread: the work waits for the UI thread.
    /// </summary>
    private sealed class QueueingDispatcher : IGlDispatcher
    {
        private readonly Queue<Action> _queue = new();
        public bool IsQueueing { get; set; }

        public void Invoke(Action action)
        {
            if (IsQueueing)
                _queue.Enqueue(action);
            else
                action();
        }

        /// <summary>
        /// Runs the queued actions first in, first out until the queue is empty, as the UI thread
        /// would.
        /// </summary>
        public void RunQueue()
        {
            while (_queue.TryDequeue(out var action))
                action();
        }
    }
}
