using System.Numerics;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Enums.LampData;
using AlbeDor.Model.Services.Repository;
using Xunit;

namespace AlbeDor.Tests.CommonEntities;

/// <summary>
/// A lamp's light surface decides how its emitter mesh is built.
/// </summary>
public class LightSurfacesTests
{
    [Fact]
    public void FlatSurface_KeepsItsEmitterFlatAndPointingDown()
    {
        Vector3[] corners = [new(-0.5f, 0, -0.5f), new(0.5f, 0, -0.5f), new(0.5f, 0, 0.5f), new(-0.5f, 0, 0.5f)];
        var emitter = new LCMesh("lc_lightmesh");
        emitter.AddLod(new LCMeshLod(corners, normals: Enumerable.Repeat(-Vector3.UnitY, 4).ToArray(),
            indices: [0, 1, 2, 0, 2, 3], primitiveType: PrimitiveTypes.TriangleList));
        var node = new LCDrawingDataNode { DrawingData = new LCDrawingData(emitter, null) };
        var model = new LCModelData { RootNode = node, Meshes = [emitter], Materials = [] };

        MeshHelper.SetMeshDescription(node, model, EmissionTypes.Spotlight, LightSurfaces.平面, LampShape.Square, 1);

        Assert.Same(emitter, node.DrawingData.Mesh);
        Assert.Equal(4, emitter.Lods[0].Positions.Length);
        Assert.All(emitter.Lods[0].Normals, normal => Assert.Equal(-Vector3.UnitY, normal));
        Assert.Equal(new LCMeshDescription(RenderType.LumSurface, LumSurfaceSubType.Tile), emitter.Description);
    }
}
