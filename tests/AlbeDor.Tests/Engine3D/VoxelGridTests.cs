/*
 * Places one lit object spanning 200 × 100 × 100 in a spatial index and builds a VoxelGrid over
 * it. A line-surface spotlight is added at each rebuild, and slot 9 of the grid packet gives the
 * inverse voxel size. Two rebuilds must both give 0.5 (voxels of 2), so the doubling for a large
 * scene does not compound. A VoxelSize of 3 then gives voxels of 6, read as 1/6.
 */
using System.Numerics;
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Enums.LampData;
using AlbeDor.Engine3D.Core.LightManagement;
using AlbeDor.Engine3D.Renderer.Resources;
using AlbeDor.Engine3D.SpatialIndex;
using AlbeDor.Mathematics;
using Xunit;

namespace AlbeDor.Tests.Engine3D;

public class VoxelGridTests
{
    [Fact]
    public void ALargeScenesVoxelsKeepTheirSizeOverRebuilds()
    {
        // One lit object spanning 200 × 100 × 100 (2e6 cubic units), so voxels are twice the set size.
        var mesh = new LCMesh("floor");
        mesh.AddLod(new LCMeshLod([Vector3.Zero, new Vector3(200, 0, 0), new Vector3(200, 100, 100)],
            indices: [0, 1, 2], primitiveType: PrimitiveTypes.TriangleList));
        var index = new SceneSpatialIndex();
        index.Add(new PickableMesh(mesh), new NewInstanceData(1, Matrix4x4.Identity, Quaternion.Identity,
            new BoundingBox(Vector3.Zero, new Vector3(200, 100, 100)), 1, 1, true, true, true, false, false, false));
        var bounds = new BoundingBox(-Vector3.One, Vector3.One);
        var lamp = new LightSource("lamp", null, 2, 0, 1, Transforms.Identity(), null, Vector3.Zero, 30, 60, 0, 1,
            -Vector3.UnitY, EmissionTypes.Spotlight, LightSurfaces.Line, GlassTypes.Clear, bounds, bounds, 10, 1000, false, []);
        var lampInstance = new LightSourceInstance(lamp, new EngineLightSource(null, null, bounds, null, 1, 0, 1));
        // The instance takes its state from the lamp before it goes into the grid.
        lampInstance.Update(lamp, -1);
        var grid = new VoxelGrid(index);

        float Rebuild()
        {
            grid.Add([lampInstance]);
            grid.GetPackets(out var gridPacket, out _);
            return gridPacket[9]; // 1 / voxel size
        }

        Assert.Equal(0.5f, Rebuild());
        Assert.Equal(0.5f, Rebuild());
        grid.VoxelSize = 3; // as a changed rendering setting does
        // Five decimals of tolerance, since 1/6 is not exact in float.
        Assert.Equal(1 / 6f, Rebuild(), 5);
    }
}
