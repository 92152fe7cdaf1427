using System.Linq;
using AlbeDor.CommonEntities.Cache;

namespace AlbeDor.Engine3D.Entities
{
    /// <summary>
    /// Copy of an entity taken when a render request is queued: its id and name, its drawing data
    /// and one ShaderInstanceData per instance. A copy made for removal carries the id and name
    /// only.
    /// </summary>
    public class IntermediateEntity
    {
        public int EntityId { get; }

        public string SceneObjectName { get; }

        public IntermediateDrawingData IntermediateDrawingData { get; }

        public ShaderInstanceData[] ShaderInstanceDataArray { get; }

        public IntermediateEntity(Entity entity, bool remove)
        {
            EntityId = entity.Id;
            SceneObjectName = entity.SceneObjectName;

            if (remove)
            {
                ShaderInstanceDataArray = [];
                return;
            }

            IntermediateDrawingData = new IntermediateDrawingData(entity.EngineDrawingData);
            ShaderInstanceDataArray = entity.Instances.Values.Select(instance => new ShaderInstanceData(instance)).ToArray();
        }
    }
}
