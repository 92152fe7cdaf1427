/*
 * Holds per-view display settings: which artificial and ambient lights are shown, the viewport
 * layout, and the primary 3D grid, which is visible by default.
 */
using AlbeDor.CommonEntities.Enums;

namespace AlbeDor.CommonEntities
{
    public class Behavior
    {
        public Light ShowArtificialLights { get; set; }
        public AmbientAndDirectionalLight ShowAmbientLights { get; set; }
        public ViewportsLayoutType ViewportsLayoutType { get; set; }
        public bool Primary3DGridVisible { get; set; } = true;
    }
}
