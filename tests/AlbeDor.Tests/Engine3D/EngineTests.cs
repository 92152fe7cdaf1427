using AlbeDor.Engine3D.Core;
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
}
