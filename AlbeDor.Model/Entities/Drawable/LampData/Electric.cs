/*
 * Electrical data of a lamp: voltage type, minimum and maximum voltage, wattage, control type and
 * ingress protection class.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Enums.LampData;

namespace AlbeDor.Model.Entities.Drawable.LampData
{
    public struct Electric
    {
        public VoltageType VoltageType;

        public int Vmin;
        public int Vmax;
        public float Watt;

        public ControlTypes ControlType;
        public IngressProtections IngressProtection;
    }
}
