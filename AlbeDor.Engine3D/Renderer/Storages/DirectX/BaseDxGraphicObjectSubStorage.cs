/*
 * Keeps one DxGraphicObject per entity id and creates, refreshes or disposes it from
 * IntermediateEntity data. Add and Update both fetch the shader program for the drawing data's
 * ShaderId from the shared ShaderStorage, then rebuild the instance buffer from only the instances
 * whose Visible is above zero. Add does nothing for an id already held, and Update and Remove do
 * nothing for an unknown id, so an entity must be added before any update reaches it. Removal
 * disposes the object's GPU resources before dropping it from the map.
 */
using System.Collections.Generic;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.Engine3D.Entities;
using AlbeDor.Engine3D.Renderer.ShadersManagement;
using SharpDX.Direct3D11;
using Device = SharpDX.Direct3D11.Device;
using ShaderProgram = AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX.DxShaderProgram;

namespace AlbeDor.Engine3D.Renderer.Storages.DirectX;

public abstract class BaseDxGraphicObjectSubStorage : IDxGraphicObjectSubStorage
{
    private readonly Device _device;
    private readonly ShaderStorage _shaders;

    /// <summary>
    /// Keyed by entity id; the stored objects are owned here and disposed when removed.
    /// </summary>
    private readonly Dictionary<int, DxGraphicObject> _graphicObjects;

    protected BaseDxGraphicObjectSubStorage(Device device, ShaderStorage shaders)
    {
        _device = device;
        _shaders = shaders;

        _graphicObjects = new Dictionary<int, DxGraphicObject>();
    }

    public virtual IReadOnlyCollection<DxGraphicObject> GetGraphicObjects()
    {
        return _graphicObjects.Values;
    }

    public virtual bool Contains(int entityId)
    {
        return _graphicObjects.ContainsKey(entityId);
    }

    public virtual bool Contains(Entity entity)
    {
        return Contains(entity.Id);
    }

    public virtual bool Contains(IntermediateEntity intermediateEntity)
    {
        return Contains(intermediateEntity.EntityId);
    }

    public void AddGraphicObjectsFor(IntermediateEntity intermediateEntity)
    {
        var entityId = intermediateEntity.EntityId;
        if (Contains(entityId))
        {
            return;
        }

        var sceneObjectName = intermediateEntity.SceneObjectName;
        var drawingData = intermediateEntity.IntermediateDrawingData;
        var shaderId = drawingData.ShaderId;
        var shaderProgram = _shaders.GetShaderProgram(shaderId);
        var graphicObject = new DxGraphicObject(sceneObjectName, _device, drawingData, shaderProgram);
        var instanceShaderData = new List<ShaderInstanceData>();
        // Instances with Visible of zero or less are skipped, so the buffer holds only shown
        // instances; for example, visible values 1, 0 and 0.5 give a buffer of two instances.
        foreach (var instanceData in intermediateEntity.ShaderInstanceDataArray)
        {
            if (instanceData.Visible <= 0.0f)
            {
                continue;
            }

            instanceShaderData.Add(instanceData);
        }

        // An empty list is still passed, so the object's InstanceCount drops to zero and any
        // earlier instance buffer is released.
        graphicObject.UpdateInstanceBuffer(_device, [.. instanceShaderData]);
        _graphicObjects.Add(entityId, graphicObject);
    }

    public virtual void UpdateGraphicObjectsFor(IntermediateEntity intermediateEntity)
    {
        var entityId = intermediateEntity.EntityId;
        if (!Contains(entityId))
        {
            return;
        }

        var graphicObject = _graphicObjects[entityId];

        var intermediateData = intermediateEntity.IntermediateDrawingData;
        var shaderId = intermediateData.ShaderId;
        var shaderProgram = _shaders.GetShaderProgram(shaderId);
        // The object rebuilds geometry or texture only when the drawing data's dirty flags are
        // set; material values refresh on every call.
        graphicObject.Update(_device, intermediateData, shaderProgram);

        var instanceShaderData = new List<ShaderInstanceData>();
        foreach (var instanceData in intermediateEntity.ShaderInstanceDataArray)
        {
            if (instanceData.Visible <= 0.0f)
            {
                continue;
            }

            instanceShaderData.Add(instanceData);
        }

        graphicObject.UpdateInstanceBuffer(_device, [.. instanceShaderData]);
    }

    public virtual void RemoveGraphicObjectsFor(IntermediateEntity intermediateEntity)
    {
        var entityId = intermediateEntity.EntityId;
        if (!Contains(entityId))
        {
            return;
        }

        // Disposed before removal so its GPU buffers are released while the reference is still
        // held.
        _graphicObjects[entityId]?.Dispose();
        _graphicObjects[entityId] = null;
        _graphicObjects.Remove(entityId);
    }
}
