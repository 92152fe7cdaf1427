/*
 * Simple light settings for a lamp: outer and inner angle, quadratic, linear and constant
 * attenuation, and brightness.
 */
namespace AlbeDor.Model.Entities.Drawable.LampData
{
    public struct LampSimpleLightParams
    {
        public float OuterAngle;

        public float InnerAngle;

        public float QuadraticAttenuation;

        public float LinearAttenuation;

        public float ConstantAttenuation;

        public float Brightness;
    }
}
