using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Enums.LampData;

namespace AlbeDor.Model.Entities.Drawable.LampData
{
    /// <summary>
    /// Optical data of a lamp. The EmissionType field has the EmissionTypes enum type, not this
    /// namespace's EmissionType.
    /// </summary>
    public struct Optical
    {
        //Symmetry (относится к диаграмме)
        public EmissionTypes EmissionType; //C90  

        public LightSurfaces LightSurface;

        public GlassTypes GlassType; 

        public float LightFlux;

        /// <summary>
        /// Внешний угол футпринта (градусы)
        /// </summary>
        public float Angle1;
        /// <summary>
        /// Внутренний угол футпринта (градусы)
        /// </summary>
        public float Angle2;
    }
}
