/*
 * Builds a one-node model whose emitter is a flat square facing down and asks
 * MeshHelper.SetMeshDescription for a spotlight with a tube light surface. It then checks that the
 * node's mesh is replaced by a new mesh, which becomes the model's only mesh and is described as a
 * tube luminous surface.
 */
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
    public void TubeSurface_ReplacesTheEmitterWithATubeMesh()
    {
        // Four corners of a unit square in the XZ plane, split into two triangles by the indices
        // 0,1,2 and 0,2,3.
        Vector3[] corners = [new(-0.5f, 0, -0.5f), new(0.5f, 0, -0.5f), new(0.5f, 0, 0.5f), new(-0.5f, 0, 0.5f)];
        var emitter = new LCMesh("lc_lightmesh");
        emitter.AddLod(new LCMeshLod(corners, normals: Enumerable.Repeat(-Vector3.UnitY, 4).ToArray(),
            indices: [0, 1, 2, 0, 2, 3], primitiveType: PrimitiveTypes.TriangleList));
        var node = new LCDrawingDataNode { DrawingData = new LCDrawingData(emitter, null) };
        var model = new LCModelData { RootNode = node, Meshes = [emitter], Materials = [] };

        MeshHelper.SetMeshDescription(node, model, EmissionTypes.Spotlight, LightSurfaces.Tube, LampShape.Square, 1);

        Assert.NotSame(emitter, node.DrawingData.Mesh);
        Assert.Same(node.DrawingData.Mesh, Assert.Single(model.Meshes));
        Assert.Equal(new LCMeshDescription(RenderType.LumSurface, LumSurfaceSubType.Tube), node.DrawingData.Mesh.Description);
    }
}
