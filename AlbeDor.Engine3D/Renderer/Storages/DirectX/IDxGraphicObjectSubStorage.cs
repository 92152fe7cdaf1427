/*
 * Store of DirectX graphic objects. Callers can list them, test membership by entity id, entity or
 * intermediate entity, and add, update or remove the objects built for an intermediate entity.
 */
using AlbeDor.Engine3D.Entities;
using System.Collections.Generic;

namespace AlbeDor.Engine3D.Renderer.Storages.DirectX;

#nullable enable

public interface IDxGraphicObjectSubStorage
{
        IReadOnlyCollection<DxGraphicObject> GetGraphicObjects();
        bool Contains(int entityId);
        bool Contains(Entity entity);
        bool Contains(IntermediateEntity intermediateEntity);

        void AddGraphicObjectsFor(IntermediateEntity intermediateEntity);
        void UpdateGraphicObjectsFor(IntermediateEntity intermediateEntity);
        void RemoveGraphicObjectsFor(IntermediateEntity intermediateEntity);
}
