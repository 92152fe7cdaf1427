/*
 * Describes a light source placed in the scene. It extends GraphicObject with photometric data,
 * emission and surface types, bounds and a shadow flag, all fixed at construction except
 * CastShadows. For line-shaped lights the constructor also works out the longest scaled side of
 * the luminary bounds and how many lamps to place along it.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Mathematics;
using System.Numerics;

namespace AlbeDor.CommonEntities
{
    public class LightSource : GraphicObject
    {
        public LightSource(string name, string iesFilePath, int id, int parentId, int ddId, Transforms tr, float[] texture,
            Vector3 shift, float inAngle, float outAngle, int colorId, int pixelCount, Vector3 primaryDirection,
            LampData.EmissionTypes lightType, LampData.LightSurfaces lightForm, GlassTypes glassType,
            BoundingBox luminaryBounds, BoundingBox iesBounds, float maxInfluenceRadius, float flux, bool lampCastShadows,
            int[] lumMeshInstanceIds) : base(name, id, parentId, ddId, tr)
        {
            Texture = texture;
            IesPath = iesFilePath;
            PrimaryDirection = primaryDirection;

            LightSourceShift = shift;
            InnerAngle = inAngle;
            OuterAngle = outAngle;
            ColorId = colorId;

            LightType = lightType;
            LightForm = lightForm;
            GlassType = glassType;

            LuminaryBounds = luminaryBounds;
            IesBounds = iesBounds;
            LumMeshInstanceIds = lumMeshInstanceIds;

            PixelCount = pixelCount;
            // Must come after LightForm, LuminaryBounds and PixelCount are assigned above. It also
            // relies on Transform from the base constructor, because the calculation reads all of
            // them.
            CalculateDimensions();
            MaxInfluenceRadius = maxInfluenceRadius;
            Flux = flux;
            CastShadows = lampCastShadows;
        }

        public bool CastShadows { get; set; }
        public float MaxInfluenceRadius { get; }
        public Vector3 PrimaryDirection { get; }
        public float InnerAngle { get; }
        public float OuterAngle { get; }
        public Vector3 LightSourceShift { get; }
        public float[] Texture { get; }
        public LampData.EmissionTypes LightType { get; }
        public LampData.LightSurfaces LightForm { get; }
        public GlassTypes GlassType { get; }
        public BoundingBox LuminaryBounds { get; }
        public BoundingBox IesBounds { get; }
        public int[] LumMeshInstanceIds { get; }
        public int ColorId { get; }
        public int PixelCount { get; }
        public int PrimaryDimensionId { get; private set; }
        public float PrimaryDimension { get; private set; }
        public int LampPerPixel { get; private set; }
        public float Flux { get; }
        public string IesPath { get; }

        private void CalculateDimensions()
        {
            PrimaryDimension = 0;
            LampPerPixel = 1;

            // Non-line forms keep PrimaryDimension 0, PrimaryDimensionId 0 and LampPerPixel 1.
            if (LightForm != LampData.LightSurfaces.Line)
                return;

            var size = LuminaryBounds.GetSize();
            var dimensions = new[] { size.X, size.Y, size.Z };
            var dimensionId = 0;
            var maxDimension = 0f;

            // X wins any tie because its tests use >=, but Y loses a tie with Z because the second
            // test is strict. The chosen side is then scaled by the matching Transform.Scale
            // component.
            if (dimensions[0] >= dimensions[1] && dimensions[0] >= dimensions[2])
            {
                maxDimension = dimensions[0] * Transform.Scale.X;
                dimensionId = 0;
            }
            else if (dimensions[1] > dimensions[2])
            {
                maxDimension = dimensions[1] * Transform.Scale.Y;
                dimensionId = 1;
            }
            else
            {
                maxDimension = dimensions[2] * Transform.Scale.Z;
                dimensionId = 2;
            }

            PrimaryDimension = maxDimension;
            PrimaryDimensionId = dimensionId;
            // A single-pixel light gets one lamp per 0.15 units of length. For example, a side of
            // 0.6 at scale 1 gives 0.6 / 0.15 = 4 lamps; any other pixel count gives 1.
            // Convert.ToInt32 rounds to the nearest integer, with halves going to even.
            LampPerPixel = PixelCount == 1 ? Convert.ToInt32(PrimaryDimension / 0.15f) : 1;
        }
    }
}
