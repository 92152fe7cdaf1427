using System.Runtime.CompilerServices;
using AlbeDor.Engine3D.Core;
using AlbeDor.Engine3D.SpatialIndex;
using Xunit;

namespace AlbeDor.Tests.Engine3D;

public class EngineTests
{
    [Fact]
    public void CheckHardwareAnswersFalseWithoutDirect3D()
    {
        // This machine has no Direct3D 11 device: the engine must refuse to start, not crash.
        Assert.False(Engine.CheckHardware());
    }

    [Fact]
    public void GetSceneBoundsWithoutPickingGivesTheDefaultBounds()
    {
        // An engine with picking off has no spatial index; the uninitialized engine stands for it,
        // as a real one needs Direct3D 11.
        var engine = (Engine)RuntimeHelpers.GetUninitializedObject(typeof(Engine));

        Assert.Equal(SceneSpatialIndex.DefaultSceneBounds, engine.GetSceneBounds());
    }
}
