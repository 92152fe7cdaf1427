/*
 * Queues add, update and remove requests for entities in six render categories and applies them to
 * matching graphic-object sub-storages on demand. Each public Add/Update/Remove call wraps the
 * given entities into one RendererCommand and puts it on that category's synchronized queue. A
 * later Process*RenderQueue call drains that queue in first-in, first-out order and forwards each
 * entity to the sub-storage. The Get* methods read the sub-storages, so they reflect only commands
 * already processed. VCL components and canvas accept add, update and remove; glow, outlining,
 * black rectangle and shadow rectangle accept only add.
 */
namespace AlbeDor.Engine3D.Renderer.Renderers.DirectX
{
    using System.Collections;
    using System.Collections.Generic;
    using SharpDX.Direct3D11;
    using Entities;
    using Renderer.Core;
    using Renderer.ShadersManagement;
    using Renderer.Storages.DirectX;
    using Device = SharpDX.Direct3D11.Device;

    public class DxGraphicObjectStorage
    {
        /// <summary>
        /// Each queue is wrapped with Queue.Synchronized so producers can enqueue while another
        /// thread drains; it holds RendererCommand objects only.
        /// </summary>
        private readonly Queue _vclComponentsRenderQueue;
        private readonly Queue _canvasRenderQueue;
        private readonly Queue _glowRenderQueue;
        private readonly Queue _outliningRenderQueue;
        private readonly Queue _blackRectangleRenderQueue;
        private readonly Queue _shadowRectangleRenderQueue;

        /// <summary>
        /// Each sub-storage builds and owns the graphic objects for one category and is fed only
        /// from its own queue.
        /// </summary>
        private readonly DxVCLComponentsGraphicObjectSubStorage _vclComponentsGraphicObjectSubStorage;
        private readonly DxCanvasGraphicObjectSubStorage _canvasGraphicObjectSubStorage;
        private readonly DxGlowGraphicObjectSubStorage _glowGraphicObjectSubStorage;
        private readonly DxOutliningGraphicObjectSubStorage _outliningGraphicObjectSubStorage;
        private readonly DxBlackRectangleGraphicObjectSubStorage _blackRectangleGraphicObjectSubStorage;
        private readonly DxShadowRectangleGraphicObjectSubStorage _shadowRectangleGraphicObjectSubStorage;

        /// <summary>
        /// Every sub-storage gets the same device and shader storage.
        /// </summary>
        public DxGraphicObjectStorage(Device device, ShaderStorage shaders)
        {
            _vclComponentsRenderQueue = Queue.Synchronized(new Queue());
            _canvasRenderQueue = Queue.Synchronized(new Queue());
            _glowRenderQueue = Queue.Synchronized(new Queue());
            _outliningRenderQueue = Queue.Synchronized(new Queue());
            _blackRectangleRenderQueue = Queue.Synchronized(new Queue());
            _shadowRectangleRenderQueue = Queue.Synchronized(new Queue());

            _vclComponentsGraphicObjectSubStorage =
                new DxVCLComponentsGraphicObjectSubStorage(device, shaders);
            _canvasGraphicObjectSubStorage =
                new DxCanvasGraphicObjectSubStorage(device, shaders);
            _glowGraphicObjectSubStorage =
                new DxGlowGraphicObjectSubStorage(device, shaders);
            _outliningGraphicObjectSubStorage =
                new DxOutliningGraphicObjectSubStorage(device, shaders);
            _blackRectangleGraphicObjectSubStorage =
                new DxBlackRectangleGraphicObjectSubStorage(device, shaders);
            _shadowRectangleGraphicObjectSubStorage =
                new DxShadowRectangleGraphicObjectSubStorage(device, shaders);
        }

        /// <summary>
        /// Returns the sub-storage's current objects; commands still waiting in the queue are not
        /// reflected until the matching Process method runs.
        /// </summary>
        public IEnumerable<DxGraphicObject> GetVCLComponentsGraphicObjects()
        {
            return _vclComponentsGraphicObjectSubStorage.GetGraphicObjects();
        }

        public IEnumerable<DxGraphicObject> GetCanvasGraphicObjects()
        {
            return _canvasGraphicObjectSubStorage.GetGraphicObjects();
        }

        public IEnumerable<DxGraphicObject> GetGlowGraphicObject()
        {
            return _glowGraphicObjectSubStorage.GetGraphicObjects();
        }

        public IEnumerable<DxGraphicObject> GetOutliningGraphicObject()
        {
            return _outliningGraphicObjectSubStorage.GetGraphicObjects();
        }

        public IEnumerable<DxGraphicObject> GetBlackRectangleGraphicObject()
        {
            return _blackRectangleGraphicObjectSubStorage.GetGraphicObjects();
        }

        public IEnumerable<DxGraphicObject> GetShadowRectangleGraphicObject()
        {
            return _shadowRectangleGraphicObjectSubStorage.GetGraphicObjects();
        }

        /// <summary>
        /// Nothing is created here; the entities only become graphic objects when
        /// ProcessVCLComponentsRenderQueue runs.
        /// </summary>
        public void AddVclComponentItems(IEnumerable<Entity> items)
        {
            Enqueue(items, _vclComponentsRenderQueue, RendererCommandId.Add);
        }

        public void UpdateVclComponentItems(IEnumerable<Entity> items)
        {
            Enqueue(items, _vclComponentsRenderQueue, RendererCommandId.Update);
        }

        /// <summary>
        /// Removal is queued like the other commands, so a remove queued after an add for the same
        /// entity is applied after it.
        /// </summary>
        public void RemoveVclComponentItems(IEnumerable<Entity> items)
        {
            Enqueue(items, _vclComponentsRenderQueue, RendererCommandId.Remove);
        }

        public void AddCanvasItems(IEnumerable<Entity> items)
        {
            Enqueue(items, _canvasRenderQueue, RendererCommandId.Add);
        }

        public void UpdateCanvasItems(IEnumerable<Entity> items)
        {
            Enqueue(items, _canvasRenderQueue, RendererCommandId.Update);
        }

        public void RemoveCanvasItems(IEnumerable<Entity> items)
        {
            Enqueue(items, _canvasRenderQueue, RendererCommandId.Remove);
        }

        /// <summary>
        /// Glow, outlining, black rectangle and shadow categories expose only an Add command.
        /// </summary>
        public void AddGlowItems(IEnumerable<Entity> items)
        {
            Enqueue(items, _glowRenderQueue, RendererCommandId.Add);
        }

        public void AddOutliningItems(IEnumerable<Entity> items)
        {
            Enqueue(items, _outliningRenderQueue, RendererCommandId.Add);
        }

        public void AddBlackRectangleItems(IEnumerable<Entity> items)
        {
            Enqueue(items, _blackRectangleRenderQueue, RendererCommandId.Add);
        }

        public void AddShadowItems(IEnumerable<Entity> items)
        {
            Enqueue(items, _shadowRectangleRenderQueue, RendererCommandId.Add);
        }

        /// <summary>
        /// Process methods are the only place queued commands reach the sub-storages; call them
        /// before reading the Get* results for a frame.
        /// </summary>
        public void ProcessVCLComponentsRenderQueue()
        {
            ProcessRenderQueue(_vclComponentsRenderQueue, _vclComponentsGraphicObjectSubStorage);
        }

        public void ProcessCanvasRenderQueue()
        {
            ProcessRenderQueue(_canvasRenderQueue, _canvasGraphicObjectSubStorage);
        }

        public void ProcessGlowRenderQueue()
        {
            ProcessRenderQueue(_glowRenderQueue, _glowGraphicObjectSubStorage);
        }

        public void ProcessOutliningRenderQueue()
        {
            ProcessRenderQueue(_outliningRenderQueue, _outliningGraphicObjectSubStorage);
        }

        public void ProcessBlackRectangleRenderQueue()
        {
            ProcessRenderQueue(_blackRectangleRenderQueue, _blackRectangleGraphicObjectSubStorage);
        }

        public void ProcessShadowRectangleRenderQueue()
        {
            ProcessRenderQueue(_shadowRectangleRenderQueue, _shadowRectangleGraphicObjectSubStorage);
        }

        /// <summary>
        /// The sequence is enumerated right away into a new list, so later changes to the caller's
        /// collection do not alter the queued command; a null sequence throws here, at enqueue
        /// time.
        /// </summary>
        private static List<IntermediateEntity> GetIntermediateEntities(IEnumerable<Entity> items, bool remove)
        {
            var intermediateEntities = new List<IntermediateEntity>();
            foreach (var item in items)
            {
                intermediateEntities.Add(new IntermediateEntity(item, remove));
            }
            return intermediateEntities;
        }

        private static RendererCommand BuildRenderCommand(RendererCommandId renderCommandId, IEnumerable<Entity> items)
        {
            // Only Remove commands mark their entities with the remove flag; Add and Update pass
            // false.
            var remove = renderCommandId == RendererCommandId.Remove;
            var intermediateEntities = GetIntermediateEntities(items, remove);
            return new RendererCommand(renderCommandId, intermediateEntities);
        }

        private static void Enqueue(IEnumerable<Entity> source, Queue dest, RendererCommandId action)
        {
            var cmd = BuildRenderCommand(action, source);
            dest.Enqueue(cmd);
        }

        /// <summary>
        /// Because the queue is synchronized and checked on each pass, commands enqueued while
        /// draining are also handled in this same call.
        /// </summary>
        private static void ProcessRenderQueue(Queue queue, IDxGraphicObjectSubStorage storage)
        {
            while (queue.Count > 0)
            {
                // Entries that are not RendererCommand instances become null and are skipped.
                var items = queue.Dequeue() as RendererCommand;

                if (items is null)
                {
                    continue;
                }

                // A command Id other than Add, Update or Remove is dequeued and dropped without
                // effect.
                switch (items.Id)
                {
                    case RendererCommandId.Add:
                        AddItems(items.Items, storage);
                        break;
                    case RendererCommandId.Update:
                        UpdateItems(items.Items, storage);
                        break;
                    case RendererCommandId.Remove:
                        RemoveItems(items.Items, storage);
                        break;
                }
            }
        }

        private static void AddItems(List<IntermediateEntity> intermediateEntities,
            IDxGraphicObjectSubStorage storage)
        {
            // A command whose item list is null is treated as empty.
            if (intermediateEntities == null)
            {
                return;
            }

            foreach (var intermediateEntity in intermediateEntities)
            {
                Add(intermediateEntity, storage);
            }
        }

        private static void UpdateItems(List<IntermediateEntity> intermediateEntities,
            IDxGraphicObjectSubStorage storage)
        {
            if (intermediateEntities == null)
            {
                return;
            }

            foreach (var intermediateEntity in intermediateEntities)
            {
                Update(intermediateEntity, storage);
            }
        }

        private static void RemoveItems(List<IntermediateEntity> intermediateEntities,
            IDxGraphicObjectSubStorage storage)
        {
            if (intermediateEntities == null)
            {
                return;
            }

            foreach (var intermediateEntity in intermediateEntities)
            {
                Remove(intermediateEntity, storage);
            }
        }

        private static void Add(IntermediateEntity intermediateEntity, IDxGraphicObjectSubStorage storage)
        {
            storage.AddGraphicObjectsFor(intermediateEntity);
        }

        private static void Update(IntermediateEntity intermediateEntity, IDxGraphicObjectSubStorage storage)
        {
            storage.UpdateGraphicObjectsFor(intermediateEntity);
        }

        private static void Remove(IntermediateEntity intermediateEntity, IDxGraphicObjectSubStorage storage)
        {
            storage.RemoveGraphicObjectsFor(intermediateEntity);
        }
    }
}
