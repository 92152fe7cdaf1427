/*
 * Holds one viewport's render frame and the flags that say what work is pending on it. The flags
 * are set from queued requests and all cleared by ClearRequests once the viewport has been
 * processed.
 */
using AlbeDor.Engine3D.Renderer.Core;

namespace AlbeDor.Engine3D.Core
{
    public class FrameControl 
    {
        public RenderFrame RenderFrame { get; set; }

        public bool RebuildNeed { get; set; }
        public bool GeometryUpdateNeed { get; set; }
        public bool TraversalNeed { get; set; }
        public bool RedrawNeed { get; set; }
        public bool SelectionUpdateNeed { get; set; } = false;

        public FrameControl()
        {
            RenderFrame = new RenderFrame();
        }

        public void ClearRequests()
        {
            RebuildNeed = false;
            GeometryUpdateNeed = false;
            TraversalNeed = false;
            RedrawNeed = false;
            SelectionUpdateNeed = false;
        }
    }
}
