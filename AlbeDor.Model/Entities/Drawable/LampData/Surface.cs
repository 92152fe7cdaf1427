/*
 * Three integer codes describing a lamp's surface: material, surface finish and RAL colour.
 */
namespace AlbeDor.Model.Entities.Drawable.LampData
{
    public struct Surface
    {
        public int MaterialCode;

        public int SurfaceCode;
        //EN 1670:2005 /E DIN-Mischton-Tabelle

        public int ColorRal;
    }
}
