using AlbeDor.CommonEntities.Enums;
using AlbeDor.Engine3D.Renderer.Core;
using AlbeDor.Engine3D.Renderer.ShadersManagement;
using Xunit;

namespace AlbeDor.Tests.Engine3D;

public class ShaderStorageTests
{
    [Fact]
    public void EveryShaderTheRendererAsksForHasAProgram()
    {
        // Both build C# objects only (no device): the storage throws if a ShaderId has no program,
        // the frame makes one render task per ShaderId.
        using var shaders = new ShaderStorage();
        _ = new RenderFrame();

        // Every object kind, in every pass, fill mode and lighting state, through the renderer's
        // own choice of program; and the shadow unit's two programs.
        foreach (var shaderId in Enum.GetValues<ShaderId>())
        foreach (var pass in Enum.GetValues<RenderPassId>())
        foreach (var fillMode in new[] { FillMode.Solid, FillMode.Wireframe })
        for (var flags = 0; flags < 8; flags++)
        {
            Assert.NotNull(ShaderProgramSelector.GetShaderProgram(shaderId, shaders, pass, fillMode,
                (flags & 1) != 0, (flags & 2) != 0, (flags & 4) != 0));
        }
        Assert.NotNull(shaders.GetShaderProgram(ShaderId.ShadowMapSimple));
        Assert.NotNull(shaders.GetShaderProgram(ShaderId.ShadowMapSimpleInstanced));
    }
}
