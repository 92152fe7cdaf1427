/*
 * Abstract base for per-type resource caches: subclasses build a resource from a mesh and can
 * clear what they hold.
 */
namespace AlbeDor.Engine3D.Core.Cache;

using CommonEntities.Cache;
using Renderer.Resources;

public abstract class BaseCache<T>
{
    public abstract T CreateResource(LCMesh mesh);

    public abstract void Clear(bool cleanDefaults = false);

    protected long CalculateResourceId(object resource, int size)
    {
        return resource.GetHashCode();
    }
}
