/*
 * Gathers camera matrices, lighting colors and scalar render settings into one value type, packing
 * about twenty floats, flags and indices into five Vector4 fields so that every member is a 4×4
 * matrix or a four-float slot. Default builds the starting state through the single constructor,
 * which turns each bool into 1 or 0 and each int into a float as it packs.
 */
using AlbeDor.Engine3D.Entities.Settings;
using System.Numerics;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement
{
    /// <summary>
    /// Payload = 4 slots en 5 famílies.
    /// Constants packed means a better performance, while partial data update shouldn't need those optimizations.
    /// </summary>
    public record struct ShaderData
    {
        /// <summary>
        /// Field order is the memory order, because structs default to sequential layout, so moving
        /// or inserting a field shifts the offset of every later one.
        /// </summary>
        public Matrix4x4 ViewProj;
        public Matrix4x4 Proj;
        public Matrix4x4 View;

        public Vector4 CameraPos;

        public Vector4 GlobalAmbientColor;
        public Vector4 ModelAmbient;
        public Vector4 ModelDiffuse;
        public Vector4 ModelSpecular;

        public Vector4 LightDirection;
        public Vector4 DirectionalLightColor;
        public Vector4 ModelKeyColor;

        /// <summary>
        /// What each component of these five vectors means is set only by the constructor's packing
        /// below.
        /// </summary>
        public Vector4 Parameters0;
        public Vector4 Parameters1;
        public Vector4 Parameters2;
        public Vector4 Parameters3;
        public Vector4 Parameters4;

        /// <summary>
        /// Traced through the constructor, these arguments give Parameters0 = (0,0,1,0),
        /// Parameters1 = (1,0,1,20), Parameters2 = (1,1,1,0), Parameters3 = (1,0,0,0) and
        /// Parameters4 = (0.45454544,1,1,0).
        /// </summary>
        public static ShaderData Default = new ShaderData(
            Matrix4x4.Identity,
            Matrix4x4.Identity,
            Matrix4x4.Identity,
            Vector4.Zero,
            ColorSettings.DefaultGlobalAmbient,
            ColorSettings.DefaultModelAmbient,
            ColorSettings.DefaultModelDiffuse,
            ColorSettings.DefaultModelSpecular,
            SceneSettings.DefaultLightDirection,
            SceneSettings.DefaultDirectionalLightColor,
            ColorSettings.DefaultKeyColor,
            0,//Global Ambient intensity
            1f,
            false,
            1,
            1,
            20,
            1f,1f,1f,1f,
            true,
            false,
            true,
            false,
            0,
            false,
            0,
            0.45454544f,
            0,
            0
            );


        /// <summary>
        /// Arguments are positional, and many neighbouring ones share a type, so swapping two of
        /// them still compiles. Packed slots also do not follow parameter order; for example,
        /// debugShowVoxels lands in Parameters0.X while useVoxels lands in Parameters2.Z.
        /// </summary>
        public ShaderData(
                 Matrix4x4 viewProj,
                 Matrix4x4 proj,
                 Matrix4x4 view,

                 Vector4 cameraPos,

                 Vector4 globalAmbientColor,
                 Vector4 modelAmbient,
                 Vector4 modelDiffuse,
                 Vector4 modelSpecular,

                 Vector4 lightDirection,
                 Vector4 directionalLightColor,
                 Vector4 modelKeyColor,

                 float globalAmbientIntensity,
                 float lumsIntensity,
                 bool is2DMode,
                 float totalIntensity,
                 float directionalLightIntensity,
                 float modelShiness,
                 float viewportWidth,
                 float viewportHeight,
                 float screenWidth,
                 float screenHeight,
                 bool useVoxels,
                 bool debugShowVoxels,
                 bool useShadows,
                 bool lampsOn,
                 float glowLimitFactor,
                 bool useZonesForLinearLamps,
                 float linearLampsZoneAngularFactor,
                 float rcpMonitorGamma,
                 int cubemapFaceIndex,
                 int lightSourceInstanceIndex)
        {
            ViewProj = viewProj;
            Proj = proj;
            View = view;

            CameraPos = cameraPos;

            GlobalAmbientColor = globalAmbientColor;
            ModelAmbient = modelAmbient;
            ModelDiffuse = modelDiffuse;
            ModelSpecular = modelSpecular;

            LightDirection = lightDirection;
            DirectionalLightColor = directionalLightColor;
            ModelKeyColor = modelKeyColor;

            // Each bool becomes 1f when true and 0f when false.
            Parameters0 = new Vector4(debugShowVoxels ? 1f : 0f, globalAmbientIntensity, lumsIntensity, is2DMode ? 1f : 0f);
            // The int light source index is stored as a float, which is exact only up to
            // 16,777,216.
            Parameters1 = new Vector4(totalIntensity, lightSourceInstanceIndex, directionalLightIntensity, modelShiness);
            Parameters2 = new Vector4(viewportWidth, viewportHeight, useVoxels ? 1f : 0f, lampsOn ? 1f : 0f);
            Parameters3 = new Vector4(useShadows ? 1f : 0f, glowLimitFactor, useZonesForLinearLamps ? 1f : 0f, linearLampsZoneAngularFactor);
            // The cubemap face index is also stored as a float.
            Parameters4 = new Vector4(rcpMonitorGamma, screenWidth, screenHeight, cubemapFaceIndex);
        }
    }
}
