/*
 * Pairs a renderer command id with the intermediate entities it applies to.
 */
using AlbeDor.Engine3D.Entities;

namespace AlbeDor.Engine3D.Renderer.Core
{
    public class RendererCommand(RendererCommandId id, List<IntermediateEntity> items)
    {
        public RendererCommandId Id { get; } = id;
        public List<IntermediateEntity> Items { get; } = items;
    }
}
