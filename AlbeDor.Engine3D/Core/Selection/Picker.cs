/*
 * Turns screen clicks and arbitrary rays into scene hits. Shot asks the picking viewport for a ray
 * and collects, from the spatial index, the visible instances whose triangles the ray crosses. It
 * then adds a ground-plane hit or, failing that, a scene-bounds hit. PickObjects and
 * GetAttachTransform read a copy of that list, choose the nearest suitable entry, and push its hit
 * kind and a camera target to the viewport. SetPickingViewport must run before any of these.
 * GetSceneObjectsUnderRay works apart from the shot list: it sweeps a ray around the vertical axis
 * and queries the index directly.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Threading;
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Engine3D.CameraManagement;
using AlbeDor.Engine3D.Entities.Enums;
using AlbeDor.Engine3D.Renderer.Resources;
using AlbeDor.Engine3D.SpatialIndex;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Core.Selection;

public class Picker
{
    #region Private Fields
    private readonly SceneSpatialIndex _sceneSpatialIndex;
    private ViewPort? _pickingViewport;
    private readonly FrameSelection _frameSelection;
    /// <summary>
    /// Scratch list that the spatial index fills on each Shot.
    /// </summary>
    private readonly List<HitInfo> _hitInfos;
    /// <summary>
    /// Results of the last Shot; the list is also the lock object that guards building and copying
    /// it.
    /// </summary>
    private readonly List<PickInfo> _pickInfos;
    /// <summary>
    /// Raised for the length of BuildPickedList, so readers wait instead of copying a half-built
    /// list.
    /// </summary>
    private volatile bool _buildInProgress;
    #endregion
    
    public Picker(SceneSpatialIndex sceneSpatialIndex)
    {
        _sceneSpatialIndex = sceneSpatialIndex ?? throw new ArgumentNullException(nameof(sceneSpatialIndex));
        _frameSelection = new FrameSelection(sceneSpatialIndex);
        _hitInfos = new List<HitInfo>();
        _pickInfos = new List<PickInfo>();
    }

    public void SetPickingViewport(ViewPort pickingViewport)
    {
        _pickingViewport = pickingViewport ?? throw new ArgumentNullException(nameof(pickingViewport));
    }
    
    public ViewPort GetPickingViewport()
    {
        return _pickingViewport;
    } 
    
    public void Shot(Vector2 mousePoint)
    {
        // An invalid ray returns before the lock, so the previous shot's results stay in place.
        var ray = _pickingViewport.GetPickRay(mousePoint);
        if (!ray.IsValid())
            return;
        lock (_pickInfos)
            BuildPickedList(ray);
    }
    
    /// <summary>
    /// Returns the chosen Id: an instance id for an object, 0 for the ground, and -1 for scene
    /// bounds or no hit. Non-pickable instances are skipped here.
    /// </summary>
    public int PickObjects(out PickInfo closestPickInfo)
    {
        closestPickInfo = GetClosestObjectInfo(false, null);
        return closestPickInfo.Id;
    }
    
    public List<int> GetObjectsByFrame(Vector2 topLeftPoint, Vector2 bottomRightPoint, bool entirely)
    {
        return _frameSelection.GetObjectsByFrame(topLeftPoint, bottomRightPoint, _pickingViewport, entirely);
    }
    
    /// <summary>
    /// Attach mode keeps non-pickable instances. Blacklisted ids are skipped only among object
    /// hits.
    /// </summary>
    public Transforms GetAttachTransform(float sceneWidth, float sceneLength, List<int>? blackList=null)
    {
        HashSet<int>? excludes = null;
        if (blackList != null) 
            excludes = new HashSet<int>(blackList);
        var pickInfo = GetClosestObjectInfo(true, excludes);
        // Scene-bounds hits and no hit both carry Id -1 and return the identity; a ground hit has
        // Id 0 and goes on.
        if (pickInfo.Id < 0)
            return Transforms.Identity();
        var point = pickInfo.Point;
        // The point is clamped to a rectangle centred on the origin: with sceneWidth 20, X = 14
        // becomes 10.
        point.X = LCMath.Clamped(point.X, -sceneWidth / 2, sceneWidth / 2);
        point.Z = LCMath.Clamped(point.Z, -sceneLength / 2, sceneLength / 2);
        // The face normal is the cross product of (V2-V1) and (V3-V2); for the 3D ground triangle
        // that is (0,0,1) × (1,0,-1) = (0,1,0).
        var normal = Vector3.Normalize(Vector3.Cross(pickInfo.Face.V2 - pickInfo.Face.V1,
            pickInfo.Face.V3 - pickInfo.Face.V2));
        var adjustRotation = LCMath.ToEulerAngles(normal);
        // The X angle from ToEulerAngles goes in as yaw, Y plus a quarter turn as pitch, and Z as
        // roll; scale stays one.
        var rotation = Quaternion.CreateFromYawPitchRoll(adjustRotation.X, adjustRotation.Y + MathF.PI/2, adjustRotation.Z);
        return new Transforms(point, rotation, Vector3.One);
    }
    
    #region Private Methods
    private void BuildPickedList(Ray ray)
    {
        // The flag is raised before the list is cleared so waiting readers never copy it
        // mid-rebuild; the finally block lowers it even if the lookup throws.
        _buildInProgress = true;
        _pickInfos.Clear();

        try
        {
            _sceneSpatialIndex.Find(ray, _hitInfos);

            foreach (var hitInfo in _hitInfos)
            {
                var resourceLocator = hitInfo.ItemInstance.Item;
                var instanceData = hitInfo.ItemInstance.Instance;
                
                // Hidden instances are left out, as are those whose triangles the ray misses under
                // their own transform.
                if (instanceData.Visible &&
                    resourceLocator.PickTriangle(ray, instanceData.Transform, 
                        out Triangle triangle,
                        out Vector3 hitPoint, 
                        out float distance))
                {
                    _pickInfos.Add(new PickInfo(
                        instanceData.Id, instanceData, 
                        hitPoint, triangle, distance,
                        CameraHit.HittingObject));
                }
            }
            
            // The ground or scene-bounds entry is added after all object hits.
            CheckGroundAndSceneBounds(ray);
        }
        finally
        {
            _buildInProgress = false;
        }
    }
    
    private PickInfo GetClosestObjectInfo(bool attachMode = false, HashSet<int>? excludes = null)
    {
        // Spins until a concurrent BuildPickedList ends, then reads a copy of the list taken under
        // the same lock that Shot holds while building.
        while (_buildInProgress) 
            Thread.Sleep(1);
        List<PickInfo> pickInfos;
        lock (_pickInfos)
            pickInfos = new List<PickInfo>(_pickInfos);
        // First pass: the nearest object hit left after the exclusion and pickable filters. With
        // equal distances, the earlier entry wins.
        var closestDist = float.MaxValue;
        var index = -1;
        for (var i = 0; i < pickInfos.Count; i++)
        {
            var objectHit = pickInfos[i];
            if (objectHit.CameraHit == CameraHit.Missing)
                continue;
            if (objectHit.CameraHit != CameraHit.HittingObject)
                continue;
            if (excludes != null && excludes.Contains(objectHit.Id))
                continue;
            if (objectHit.Instance != null && !attachMode && !objectHit.Instance.Pickable)
                continue;
            if (closestDist > objectHit.Distance)
            {
                index = i;
                closestDist = objectHit.Distance;
            }
        }

        // Choosing a result also updates the viewport's camera hit kind and target.
        if (index != -1)
        {
            SetCameraHit(pickInfos[index]);
            return pickInfos[index];
        }

        // Second pass, reached only when no usable object hit exists: the nearest ground or
        // scene-bounds entry, which excludes and pickability never filter.
        closestDist = float.MaxValue;
        index = -1;
        for (var i = 0; i < pickInfos.Count; i++)
        {
            var objectHit = pickInfos[i];
            if (objectHit.CameraHit == CameraHit.Missing)
                continue;
            if (objectHit.CameraHit == CameraHit.HittingObject)
                continue;
            if (closestDist <= objectHit.Distance) 
                continue;
            index = i;
            closestDist = objectHit.Distance;
        }
            
        if (index != -1)
        {
            SetCameraHit(pickInfos[index]);
            return pickInfos[index];
        }
        
        // With no entry at all, the camera target becomes the far point.
        SetCameraHit(PickInfo.Default);
        return PickInfo.Default;
    }
    
    private void CheckGroundAndSceneBounds(Ray ray)
    {
        GetGroundPlane(out var groundPlane, out var groundPlaneTriangle);
        var rayPlaneIntersection  = Vector3.Zero;
        // The ground plane is tried first. Only a ray that misses it is tested against the scene
        // bounds box, so at most one of the two entries is added.
        if (Collision.RayIntersectsPlane(ray, groundPlane, ref rayPlaneIntersection))
        {
            var distance = Vector3.Distance(ray.Position, rayPlaneIntersection);
            // Ground hits use Id 0 and carry the ground triangle, so GetAttachTransform can derive
            // a normal; bounds hits use Id -1 and no face.
            _pickInfos.Add(new PickInfo(0, null,
                rayPlaneIntersection,
                groundPlaneTriangle,
                distance,
                CameraHit.HittingGround));
        }
        else
        {
            var sceneBounds = _sceneSpatialIndex.GetSceneBounds();
            var sceneBoundsPoint = Vector3.Zero;
            if (Collision.RayIntersectsBox(ref ray, ref sceneBounds, ref sceneBoundsPoint))
            {
                var distance = Vector3.Distance(ray.Position, sceneBoundsPoint);
                _pickInfos.Add(new PickInfo(-1, null,
                    sceneBoundsPoint, 
                    null,
                    distance,
                    CameraHit.HittingSceneBounds));
            }
        }
    }

    private void SetCameraHit(PickInfo pickInfo)
    {
        _pickingViewport.SetCameraHit(pickInfo.CameraHit);
        switch (pickInfo.CameraHit)
        {
            // Hit kinds that carry a point aim the camera there; Missing and any other kind aim it
            // past the current look-at point.
            case CameraHit.HittingObject or CameraHit.HittingGround or CameraHit.HittingSceneBounds:
                 _pickingViewport.SetCameraTarget(pickInfo.Point);
                 break;
            case CameraHit.Missing:
            default:
                _pickingViewport.SetCameraTarget(GetFarPoint());
                break;
        }
    }
    
    private Vector3 GetFarPoint()
    {
        var from = _pickingViewport.GetCurrentCameraLookFrom();
        var to = _pickingViewport.GetCameraLookTo();
        var direction = Vector3.Normalize(to - from);
        // The target lies 1000 units beyond the look-at point along the view direction: looking
        // from (0,0,0) to (0,0,10) gives (0,0,1010).
        return to + direction * 1000;
    }

    private bool GetGroundPlane(out Plane groundPlane, out Triangle groundPlaneTriangle)
    {
        // In 3D the ground is the y = 0 plane facing +Y.
        if (_pickingViewport.Is2DMode())
            return GetGroundPlane2D(out groundPlane, out groundPlaneTriangle);
        groundPlane = Utilities.CreatePlaneFromPointAndNormal(Vector3.Zero, Vector3.UnitY);
        groundPlaneTriangle = new Triangle(
            Vector3.Zero, 
            Vector3.UnitZ, 
            Vector3.UnitX);
        return true;
    }

    private bool GetGroundPlane2D(out Plane groundPlane, out Triangle groundPlaneTriangle)
    {
        // 2D views use the axis plane through the origin that faces the view. Each triangle is
        // wound so that (V2-V1) × (V3-V2) equals that plane's normal; for Left, (0,0,1) × (0,1,-1)
        // = (-1,0,0).
        switch (_pickingViewport.GetViewType())
        {
            case CameraViewType.Left:
                groundPlane = Utilities.CreatePlaneFromPointAndNormal(Vector3.Zero, -Vector3.UnitX);
                groundPlaneTriangle = new Triangle(
                    Vector3.Zero,
                    Vector3.UnitZ,
                    Vector3.UnitY);
                break;
            case CameraViewType.Right:
                groundPlane = Utilities.CreatePlaneFromPointAndNormal(Vector3.Zero, Vector3.UnitX);
                groundPlaneTriangle = new Triangle(
                    Vector3.Zero,
                    Vector3.UnitY,
                    Vector3.UnitZ);
                break;
            case CameraViewType.Bottom:
                groundPlane = Utilities.CreatePlaneFromPointAndNormal(Vector3.Zero, -Vector3.UnitY);
                groundPlaneTriangle = new Triangle(
                    Vector3.Zero,
                    Vector3.UnitX,
                    Vector3.UnitZ);
                break;
            case CameraViewType.Top:
                groundPlane = Utilities.CreatePlaneFromPointAndNormal(Vector3.Zero, Vector3.UnitY);
                groundPlaneTriangle = new Triangle(
                    Vector3.Zero,
                    Vector3.UnitZ,
                    Vector3.UnitX);
                break;
            case CameraViewType.Back:
                groundPlane = Utilities.CreatePlaneFromPointAndNormal(Vector3.Zero, -Vector3.UnitZ);
                groundPlaneTriangle = new Triangle(
                    Vector3.Zero,
                    Vector3.UnitY,
                    Vector3.UnitX);
                break;
            case CameraViewType.Front:
                groundPlane = Utilities.CreatePlaneFromPointAndNormal(Vector3.Zero, Vector3.UnitZ);
                groundPlaneTriangle = new Triangle(
                    Vector3.Zero,
                    Vector3.UnitX,
                    Vector3.UnitY);
                break;
            default:
                // Other view types get a zero-normal plane and the default triangle.
                groundPlane = new Plane(Vector3.Zero, 0f);
                groundPlaneTriangle = Triangle.Default;
                break;
        }
        return true;
    }
    
    /// <summary>
    /// Sweeps a copy of the ray around the vertical axis through its origin. It gathers the
    /// distinct ids of the nearest object each direction meets within rayLength.
    /// </summary>
    public HashSet<int> GetSceneObjectsUnderRay(in Ray ray, float rayLength, float stepDegrees = 1f)
    {
        var selected = new HashSet<int>();
        
        // 2. Конец луча
        var rayEnd = ray.Position + rayLength * ray.Direction;

        // 3. Матрицы смещения до мира и обратно
        var toWorld = Matrix4x4.CreateTranslation(-ray.Position);  // сдвиг начала луча к (0,0,0)
        var fromWorld = Matrix4x4.CreateTranslation(ray.Position); // сдвиг обратно в мировые координаты
        // The loop includes both ends: stepDegrees 90 gives steps 4 and casts rays at 0, 90, 180,
        // 270 and 360 degrees, five in all. The rays at 0 and 360 hit the same id, which the set
        // keeps once.
        var steps = (int)(360f / stepDegrees);
        for (var i = 0; i <= steps; i++)
        {
            // 1. Создаём матрицу поворота вокруг оси Y (ось вверх)
            var angle = LCMath.ToRadians(i * stepDegrees);
            var rotation = Matrix4x4.CreateFromAxisAngle(Vector3.UnitY, angle);
            // System.Numerics multiplies row vectors from the left, so this moves the end point to
            // the origin, rotates it, then moves it back.
            var transform = toWorld * rotation * fromWorld;
            var rotated = Vector3.Transform(rayEnd, transform);
            // Rotating about Y keeps the end point's height, so every swept ray keeps the original
            // ray's pitch.
            var rotatedDirection = Vector3.Normalize(rotated - ray.Position);
            
            var rotatedRay = new Ray(ray.Position, rotatedDirection);
            var sceneObject = GetSceneObjectUnderRay(rotatedRay, rayLength);
            if (sceneObject != -1)
                selected.Add(sceneObject);
        }
        
        return selected;
    }
    
    private int GetSceneObjectUnderRay(Ray ray, float rayLength)
    {
        // Returns -1 for an invalid ray, for no hit within range, or for a hit without a resource
        // locator.
        if (!ray.IsValid())
            return -1;
        if (!PickItemInstance(ray, rayLength, out var hit, out _))
            return -1;
        if (hit == null) 
            return -1;
        var objectId = hit.ItemInstance.Instance.Id;
        if (hit.ItemInstance.Item == null) 
            return -1;
        return objectId;
    }
    
    private bool PickItemInstance(Ray ray, float rayLength, out HitInfo closestHit, out float closestDist)
    {
        closestDist = float.MaxValue;
        closestHit = null;
        
        if (!ray.IsValid())
            return false;

        // Uses its own hit list, so neither the shot results nor _hitInfos are touched.
        var hits = new List<HitInfo>();
        _sceneSpatialIndex.Find(ray, hits);
        var found = false;
        foreach (var hit in hits)
        {
            var resourceLocator = hit.ItemInstance.Item;
            if (resourceLocator == null)
                continue;
            var instanceData = hit.ItemInstance.Instance;
            if (!instanceData.Visible)
                continue;
            // 4. Отклоняем луч в локальное пространство объекта и пикаем
            if (!resourceLocator.PickTriangle(ray, instanceData.Transform, out var localDist)) 
                continue;
            // Фильтр по длине тестового луча
            if (localDist > rayLength) continue;
            // Only a strictly nearer hit replaces the current one, so the first of equal distances
            // wins.
            if (localDist >= closestDist) continue;
            // 5. Обновляем ближайший результат
            closestDist = localDist;
            closestHit = hit;
            found = true;
        }

        return found;
    }
    #endregion
}
