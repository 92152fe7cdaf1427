/*
 * Builds one unit cube mesh and places copies of it in a SceneSpatialIndex, each with a bounding
 * box that matches its translation. The index is then queried by ray through Find, by ray again
 * after a move through Update, and by a screen frame through FrameSelection over a viewport from
 * CreateViewport. Each ray test casts from z = 10 down -Z, so a cube is hit when its X and Y
 * extent contains the ray's origin.
 */
using System.Numerics;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Engine3D.Core.Selection;
using AlbeDor.Engine3D.Renderer.Resources;
using AlbeDor.Engine3D.SpatialIndex;
using AlbeDor.Mathematics;
using Xunit;

namespace AlbeDor.Tests.Engine3D;

/// <summary>
/// Picking and frame selection: which scene objects lie under a ray, and which inside a frame
/// dragged on the screen.
/// </summary>
public class SpatialIndexTests
{
    /// <summary>
    /// Built once and shared by every placement in every test.
    /// </summary>
    private static readonly PickableMesh UnitCube = CreateUnitCube();

    private static PickableMesh CreateUnitCube()
    {
        var positions = new Vector3[8];
        // Bit 0 of i sets X, bit 1 sets Y and bit 2 sets Z to -0.5 or 0.5. For example, i = 5
        // (binary 101) gives (0.5, -0.5, 0.5); the index list below relies on this numbering.
        for (int i = 0; i < 8; i++)
        {
            positions[i] = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
        }

        // Twelve triangles, two per face, in the face order the trailing comments give.
        int[] indices =
        [
            0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, // -z, +z
            0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, // -y, +y
            0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5, // -x, +x
        ];
        var mesh = new LCMesh("cube");
        mesh.AddLod(new LCMeshLod(positions, indices: indices, primitiveType: PrimitiveTypes.TriangleList));
        return new PickableMesh(mesh);
    }

    private static NewInstanceData Place(SceneSpatialIndex index, int id, Vector3 position)
    {
        var transform = Matrix4x4.CreateTranslation(position);
        // The bounds are the cube's extent moved to the position, so they agree with the
        // transform; the instance is visible and pickable.
        var instance = new NewInstanceData(id, transform, Quaternion.Identity,
            new BoundingBox(position - new Vector3(0.5f), position + new Vector3(0.5f)), 1, 1,
            visible: true, pickable: true, illuminable: false, selected: false, highlighted: false, transparent: false);
        index.Add(UnitCube, instance);
        return instance;
    }

    [Fact]
    public void ARayFindsOnlyTheObjectsItPassesThrough()
    {
        var index = new SceneSpatialIndex();
        Place(index, 1, new Vector3(0, 0, 0));
        Place(index, 2, new Vector3(5, 0, 0));
        Place(index, 3, new Vector3(0, 0, -6));
        var hits = new List<HitInfo>();

        // The ray down from (0,0,10) stays at x = 0, y = 0. It meets cube 1 at the origin and cube
        // 3 at z = -6, but misses cube 2, whose X span is 4.5 to 5.5.
        index.Find(new Ray(new Vector3(0, 0, 10), -Vector3.UnitZ), hits);

        // Order() makes the check independent of the order in which Find reports hits.
        Assert.Equal([1, 3], hits.Select(hit => hit.ItemInstance.Instance.Id).Order());
    }

    [Fact]
    public void AMovedObjectIsFoundAtItsNewPlaceOnly()
    {
        var index = new SceneSpatialIndex();
        var instance = Place(index, 1, new Vector3(0, 0, 0));
        var hits = new List<HitInfo>();

        var moved = new NewInstanceData(1, Matrix4x4.CreateTranslation(20, 0, 0), Quaternion.Identity,
            new BoundingBox(new Vector3(19.5f, -0.5f, -0.5f), new Vector3(20.5f, 0.5f, 0.5f)), 1, 1,
            true, true, false, false, false, false);
        // Update with the same id replaces the old placement instead of adding a second one.
        index.Update(UnitCube, moved);

        index.Find(new Ray(new Vector3(0, 0, 10), -Vector3.UnitZ), hits);
        Assert.Empty(hits);
        // The same list is reused, and the first Find left it empty, so the second assert sees
        // only this ray's hits.
        index.Find(new Ray(new Vector3(20, 0, 10), -Vector3.UnitZ), hits);
        Assert.Equal(instance.Id, Assert.Single(hits).ItemInstance.Instance.Id);
    }

    [Fact]
    public void AFrameSelectsTheObjectsDrawnInsideIt()
    {
        var index = new SceneSpatialIndex();
        Place(index, 1, new Vector3(-3, 0, 0));
        Place(index, 2, new Vector3(3, 0, 0));
        var viewport = ViewportCameraTests.CreateViewport(new Vector3(0, 0, 20), Vector3.Zero);
        var selection = new FrameSelection(index);

        // The left half of the screen holds the cube at x = -3.
        var leftHalf = selection.GetObjectsByFrame(new Vector2(0, 0), new Vector2(399, 599), viewport, false);
        // The corners are given bottom-right first, so a frame dragged in either direction works;
        // the whole 800×600 screen takes both cubes.
        var both = selection.GetObjectsByFrame(new Vector2(799, 599), new Vector2(0, 0), viewport, false);

        Assert.Equal([1], leftHalf);
        Assert.Equal([1, 2], both.Order());
    }

    [Fact]
    public void AFrameCuttingAnObjectSelectsItOnlyWhenTouchingIsEnough()
    {
        var index = new SceneSpatialIndex();
        Place(index, 1, new Vector3(0, 0, 0));
        var viewport = ViewportCameraTests.CreateViewport(new Vector3(0, 0, 20), Vector3.Zero);
        var selection = new FrameSelection(index);

        // From the top-left corner to the middle of the screen: a quarter of the cube.
        var touching = selection.GetObjectsByFrame(new Vector2(0, 0), new Vector2(400, 300), viewport, false);
        // From (0,0) to (400,300) is the top-left quarter of the screen, which covers only part of
        // the cube at the centre. With the last argument false the cube is taken; with it true the
        // cube is dropped.
        var entirely = selection.GetObjectsByFrame(new Vector2(0, 0), new Vector2(400, 300), viewport, true);

        Assert.Equal([1], touching);
        Assert.Empty(entirely);
    }
}
