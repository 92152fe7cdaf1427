/*
 * Turns a rectangle dragged over a viewport into the ids of the scene objects it selects.
 * GetFrustum narrows the viewport's view and projection to the rectangle. The spatial index then
 * returns candidate items inside that frustum, and each candidate's own triangle test makes the
 * final decision.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using AlbeDor.Engine3D.CameraManagement;
using AlbeDor.Engine3D.SpatialIndex;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Core.Selection;

public class FrameSelection
{
    private readonly SceneSpatialIndex _sceneSpatialIndex;

    public FrameSelection(SceneSpatialIndex sceneSpatialIndex)
    {
        _sceneSpatialIndex = sceneSpatialIndex;
    }

    public List<int> GetObjectsByFrame(Vector2 topLeftPoint, Vector2 bottomRightPoint, ViewPort viewport, bool entirely)
    {
        return GetSceneObjectsUnderFrame(topLeftPoint, bottomRightPoint, viewport, entirely);
    }

    private List<int> GetSceneObjectsUnderFrame(Vector2 startMousePoint, Vector2 endMousePoint, ViewPort viewport, bool entirely)
    {
        Frustum viewFrustum = GetFrustum(startMousePoint, endMousePoint, viewport);
        
        List<PickableItemInstance> instances = PickItemInstances(viewFrustum);

        List<int> result = new List<int>();

        foreach (PickableItemInstance item in instances)
        {
            if (item.Item != null)
            {
                var instance = item.Instance;

                // Index hits are only candidates. Hidden or non-pickable instances are dropped
                // first, then the item tests its triangles in the instance's transform, with the
                // entirely flag passed through unchanged.
                if (instance is { Visible: true, Pickable: true } && item.Item.PickTriangles(in viewFrustum, instance.Transform, entirely))
                {
                    result.Add(instance.Id);
                }
            }
        }

        return result;
    }
	    
    private List<PickableItemInstance> PickItemInstances(Frustum boundingFrustum)
    {
        return _sceneSpatialIndex.Find(boundingFrustum);
    }
        
    private static Frustum GetFrustum(Vector2 startMousePoint, Vector2 endMousePoint, ViewPort viewport)
    {
        // Min and max make the result independent of drag direction: start (300,200) and end
        // (100,50) give a 200x150 rectangle centred at (200,125).
        float minX = Math.Min(startMousePoint.X, endMousePoint.X);
        float minY = Math.Min(startMousePoint.Y, endMousePoint.Y);
        
        float maxX = Math.Max(startMousePoint.X, endMousePoint.X);
        float maxY = Math.Max(startMousePoint.Y, endMousePoint.Y);

        float dx = maxX - minX;
        float dy = maxY - minY;

        float cx = minX + 0.5F * dx;
        float cy = minY + 0.5F * dy;

        Vector2 viewportOrigin = viewport.GetOrigin();
        Vector2 viewportSize = viewport.GetSize();
        
        Matrix4x4 view = viewport.GetView();
        Matrix4x4 proj = viewport.GetProj();
        Matrix4x4 pickMatrix = GetPickMatrix(cx, cy, dx, dy, viewportOrigin, viewportSize);

        // System.Numerics matrices act on row vectors, so points pass through view, then
        // projection, then the pick matrix. The pick matrix stretches the selected part of clip
        // space to fill it.
        Matrix4x4 viewFrustumMatrix = view * proj * pickMatrix;
        
        return new Frustum(viewFrustumMatrix);
    }

    static Matrix4x4 GetPickMatrix(float cx, float cy, float dx, float dy, Vector2 viewportOrigin, Vector2 viewportSize)
    {
        // A zero-width or zero-height rectangle, such as a plain click, would divide by zero
        // below. Identity leaves the frustum equal to the whole view instead.
        if (dx == 0 || dy == 0)
        {
            return Matrix4x4.Identity;
        }

        // Y is flipped because screen Y grows downward. With origin (0,0), size 800x600, centre
        // (400,300) and rectangle 80x60, both translations are 0 and both scales are 10, so a
        // centred rectangle is simply magnified tenfold.
        float translateX = (viewportSize.X - (2.0F * (cx - viewportOrigin.X))) / dx;
        float translateY = (viewportSize.Y - (2.0F * (viewportSize.Y - (cy - viewportOrigin.Y)))) / dy;
        
        float scaleX = viewportSize.X / dx;
        float scaleY = viewportSize.Y / dy;

        Matrix4x4 m1 = Matrix4x4.CreateScale(scaleX, scaleY, 1.0F);
        Matrix4x4 m2 = Matrix4x4.CreateTranslation(translateX, translateY, 0);
        
        return m1 * m2;
    }
}
