/*
 * Builds a grid on the XZ plane and gives it a viewport from ViewportCameraTests, with the camera
 * at (0,10,10) looking at the origin. Update is expected to leave a non-empty vertex buffer
 * flagged dirty for upload.
 */
using System.Numerics;
using AlbeDor.Engine3D.VCL.Decorations;
using AlbeDor.Mathematics;
using Xunit;

namespace AlbeDor.Tests.Engine3D;

public class Grid2DTests
{
    [Fact]
    public void AGridBuiltForAViewportIsMarkedForUploadAndSurvivesAnUnchangedUpdate()
    {
        var grid = new Grid2D(1f, 100, 0f, CoordinatePlane.Xz, Vector4.One);

        grid.SetViewport(ViewportCameraTests.CreateViewport(new Vector3(0, 10, 10), Vector3.Zero));
        grid.Update();

        Assert.True(grid.EngineDrawingData.DirtyGeometry);
        Assert.NotEmpty(grid.EngineDrawingData.VertexBuffer);
    }
}
