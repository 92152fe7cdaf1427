/*
 * Pairs one camera with a list of light sources, held in Frames.
 */
using System.Collections.Generic;

namespace AlbeDor.CommonEntities.RenderTool
{
    public class Frame
    {
        public Camera Camera { get; set; }
        public List<LightSource> Frames { get; set; }
    }
}
