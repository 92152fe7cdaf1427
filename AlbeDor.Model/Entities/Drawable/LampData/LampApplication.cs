/*
 * Groups a lamp's application type, mounting type and lamp kinds into one value.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Enums.LampData;

namespace AlbeDor.Model.Entities.Drawable.LampData
{
    public struct LampApplication
    {
        public LampApplicationTypes LampApplicationType;

        public MountingTypes MountingType;

        public LampKinds LampKinds;
    }
}
