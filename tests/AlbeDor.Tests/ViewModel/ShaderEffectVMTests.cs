/*
 * Compiles a one-uniform fragment shader through a GL service whose dispatcher runs each call
 * inline on the test thread. It wraps the shader in an effect saved to a temporary folder and
 * opens the effect's panel. After the panel's Refresh action runs and the panel is disposed, a
 * change to the effect must raise no property change on the panel. The constructor creates the
 * folder, and Dispose releases the GL service and deletes the folder.
 */
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.ShaderEffects.Gl;
using AlbeDor.ShaderEffects.Interfaces;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.DialogWindows.ChangeEffect;
using AlbeDor.ViewModel.PropertyGridItems.Effects;
using AlbeDor.ViewModel.Utils;
using Xunit;
using Shader = AlbeDor.ShaderEffects.LCShaders.Shader;

namespace AlbeDor.Tests.ViewModel;

/// <summary>
/// The shader effect's panel over a shader compiled off screen through Mesa's EGL, saved to a
/// project folder so its Refresh button can reload it.
/// </summary>
public class ShaderEffectVMTests : IDisposable
{
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "sevm_" + Guid.NewGuid().ToString("N"));
    private readonly GlService _glService = new(new InlineDispatcher());

    public ShaderEffectVMTests() => Directory.CreateDirectory(_dir);

    public void Dispose()
    {
        _glService.Dispose();
        Directory.Delete(_dir, true);
    }

    [Fact]
    public void PanelRefreshedAndClosed_NoLongerFollowsTheEffect()
    {
        var file = Path.Combine(_dir, "red.frag");
        // The shader writes the RED uniform into the red channel, and the uniform carries a
        // control annotation in its trailing comment.
        File.WriteAllText(file, "#version 330 core\nout vec4 fragColor;\nuniform float RED; /* LCCONTROL 'Red' 1.0 1.0 0.0 'Red' */\nvoid main() { fragColor = vec4(RED, 0.0, 0.0, 1.0); }\n");
        // The stream stays open for the whole test because the shader is created from it.
        using var fs = new FileStream(file, FileMode.Open);
        var effect = new ShaderEffect(Shader.CreateShader(file, fs, _glService, out _), _glService) { Id = 1, Name = "Red" };
        effect.Save(_dir);
        var panel = new ShaderEffectVM<ShaderEffect>(effect, null!);
        // Of the standard items, exactly one carries a list of shader buttons, and that list holds
        // exactly one Refresh button. Single throws otherwise.
        var refresh = panel.GetVisualAppearenceMap(VisualAppearenceTypes.Standart)
            .Select(d => d.ItemSource).OfType<List<ButtonsPanelItem<CustomShaderAction>>>().Single()
            .Single(b => b.ActionType == CustomShaderAction.Refresh).Action;
        var notified = new List<string?>();
        panel.PropertyChanged += (_, e) => notified.Add(e.PropertyName);

        // Refresh runs before Dispose, so disposal must also detach whatever the refresh attached.
        // The FitToRaster change then checks that nothing still reaches the panel.
        refresh.Execute(null);
        panel.Dispose();
        effect.FitToRaster = true;

        Assert.Empty(notified);
    }

    private sealed class InlineDispatcher : IGlDispatcher
    {
        public void Invoke(Action action) => action();
    }
}
