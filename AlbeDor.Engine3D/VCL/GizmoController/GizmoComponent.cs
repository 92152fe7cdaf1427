/*
 * A drawable gizmo part built from a triangle vertex buffer. Every helper acts on the entity's
 * first instance, so each component is expected to hold at least one; LINQ First throws on an
 * empty collection. Owners move, scale and show it through these wrappers, and pick it with
 * Intersects.
 */
using AlbeDor.Engine3D.Entities;
using AlbeDor.Mathematics;
using System.Linq;
using System.Numerics;

using System.Collections.Generic;
namespace AlbeDor.Engine3D.VCL.GizmoController;

public class GizmoComponent : Entity
{
    public GizmoComponent(List<float> vertexBuffer)
    {
        SetSceneObjectName("GIZMO_COMPONENT");
        BuildGizmoComponent(vertexBuffer);
    }

    private void BuildGizmoComponent(List<float> vertexBuffer)
    {
        EngineDrawingData.BuildTriangleListWithGizmoShader(vertexBuffer);
    }

    /// <summary>
    /// Tests every triangle after taking it through the first instance's transform. Each triangle
    /// adds its forward-ray distance, or, only when that misses, its distance along the reversed
    /// ray. A hit behind the ray origin therefore also counts. The result is the smallest recorded
    /// distance, or false with 0 when nothing is hit.
    /// </summary>
    public bool Intersects(Ray ray, out float dist)
    {
        List<float> intersections = [];
        var reverseRay = ray.GetReverse();
        var instanceId = Instances.First().Key;
        Matrix4x4 transform = Instances[instanceId].Transform;

        // Assumes a plain triangle list, three indices per triangle.
        int triangleCount = EngineDrawingData.IndexBuffer.Length / 3;
        Vector3[] trianglePositions = new Vector3[3];

        for (int i = 0; i < triangleCount; i++)
        {
            // Reuses one three-element array, which is overwritten for each triangle.
            EngineDrawingData.GetVertices(i, 3, ref trianglePositions);
            for (int k = 0; k < 3; k++)
            {
                trianglePositions[k] = Vector3.Transform(trianglePositions[k], transform);
            }

            var intersects = Collision.RayIntersectsTriangle(ray, trianglePositions[0],
                trianglePositions[1], trianglePositions[2], out float t);

            var reverseIntersects = Collision.RayIntersectsTriangle(reverseRay, trianglePositions[0],
                trianglePositions[1], trianglePositions[2], out float reverseT);

            if (intersects)
            {
                intersections.Add(t);
            }
            else if (reverseIntersects)
            {
                intersections.Add(reverseT);
            }
        }

        if (intersections.Count == 1)
        {
            dist = intersections[0];
            return true;
        }

        if (intersections.Count > 1)
        {
            dist = intersections.Min();
            return true;
        }

        dist = 0;
        return false;
    }

    /// <summary>
    /// Rebuilds the geometry from a new buffer and marks it dirty so the changed mesh is used.
    /// </summary>
    public void Update(List<float> vertexBuffer)
    {
        EngineDrawingData.BuildTriangleListWithGizmoShader(vertexBuffer);
        EngineDrawingData.SetGeometryDirty(true);
    }

    /// <summary>
    /// Returns false when the first instance's position can't be read; the output then holds
    /// whatever the lookup set.
    /// </summary>
    public bool GetPosition(out Vector3 position)
    {
        position = Vector3.Zero;

        int instanceId = Instances.First().Key;
        if (!GetInstancePosition(instanceId, out position))
        {
            return false;
        }
        return true;
    }

    public void UpdateScale(Vector3 scale)
    {
        int instanceId = Instances.First().Key;
        UpdateInstanceScale(instanceId, scale);
    }

    public void UpdateOrientation(Quaternion orientation)
    {
        int instanceId = Instances.First().Key;
        UpdateInstanceOrientation(instanceId, orientation);
    }

    public void UpdatePosition(Vector3 position)
    {
        int instanceId = Instances.First().Key;
        UpdateInstancePosition(instanceId, position);
    }

    public void UpdateParentScale(Vector3 scale)
    {
        int instanceId = Instances.First().Key;
        UpdateInstanceParentScale(instanceId, scale);
    }

    public void UpdateParentOrientation(Quaternion orientation)
    {
        int instanceId = Instances.First().Key;
        UpdateInstanceParentOrientation(instanceId, orientation);
    }

    public void UpdateParentPosition(Vector3 position)
    {
        int instanceId = Instances.First().Key;
        UpdateInstanceParentPosition(instanceId, position);
    }

    public void UpdateVisibility(bool visible)
    {
        int instanceId = Instances.First().Key;
        UpdateInstanceVisibility(instanceId, visible);
    }
}
