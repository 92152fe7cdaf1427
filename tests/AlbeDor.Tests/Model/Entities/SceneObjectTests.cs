/*
 * Checks parent links on scene entities and world-space orientation. Assigning a new parent moves
 * the child from the old parent's Children to the new one's. A world orientation turned into the
 * parent's local space comes back unchanged as the child's global orientation.
 */
using System.Numerics;
using AlbeDor.Model;
using AlbeDor.Model.Entities.Drawable;
using Xunit;

namespace AlbeDor.Tests.Model.Entities;

/// <summary>
/// Scene objects under a parent: the parent's children and the orientation given in world space.
/// </summary>
public class SceneObjectTests
{
    [Fact]
    public void MovedUnderAnotherParent_LeavesTheOldParentsChildren()
    {
        var oldParent = new LCSceneEntity();
        var newParent = new LCSceneEntity();
        var child = new LCSceneEntity { Parent = oldParent };

        // Reassigning Parent must also take the child out of the old parent's Children list, which
        // the first assert checks.
        child.Parent = newParent;

        Assert.Empty(oldParent.Children);
        Assert.Same(child, Assert.Single(newParent.Children));
    }

    [Fact]
    public void WorldOrientation_TurnedIntoTheParentsSpace_IsShownInTheWorldAsGiven()
    {
        var parent = new LCSceneEntity { Orientation = Quaternion.CreateFromAxisAngle(Vector3.UnitY, MathF.PI / 2) };
        var world = Quaternion.CreateFromAxisAngle(Vector3.UnitX, MathF.PI / 2);
        var child = new LCSceneEntity { Parent = parent };

        // GetLocalOrientation expresses the wanted world rotation relative to the parent's global
        // rotation, here a quarter turn about Y.
        child.Orientation = TransformHelper.GetLocalOrientation(world, parent.GetGlobalTransforms().Orientation);

        // The absolute dot product is compared with 1 because q and −q are the same rotation.
        // Either sign of the result passes.
        Assert.Equal(1f, MathF.Abs(Quaternion.Dot(world, child.GetGlobalTransforms().Orientation)), 4);
    }
}
