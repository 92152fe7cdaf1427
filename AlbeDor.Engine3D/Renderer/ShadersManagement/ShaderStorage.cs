/*
 * Builds one DxShaderProgram object for every ShaderId when a ShaderStorage is created, then lets
 * callers compile, fetch and release them as a set. The constructor checks that every value of the
 * enum has an entry, so a gap is reported at startup rather than at lookup time. Init compiles
 * each program against a Direct3D device and stops at the first failure, GetShaderProgram returns
 * the stored instance for an id, and Dispose releases every stored program. All three work on the
 * one dictionary filled by its field initializer, which no shown code changes afterwards.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX;
using SharpDX.Direct3D11;

namespace AlbeDor.Engine3D.Renderer.ShadersManagement
{
    /// <summary>
    /// GetShaderProgram hands out the stored instances themselves, and Dispose releases all of
    /// them, so a program fetched here is disposed along with the storage.
    /// </summary>
    public class ShaderStorage : IDisposable
    {
        /// <summary>
        /// Set by Init to the device passed in; it stays null until Init runs and is replaced on
        /// each later call.
        /// </summary>
        private Device _device;

        /// <summary>
        /// Each id maps to its own instance, even where several ids share one class (Default,
        /// WeightBlended, PointMeshDecor and Shader3DEntity; the Transformed ids), so each is compiled
        /// and disposed separately. The other names ShaderId gives a value share that value's entry.
        /// </summary>
        private readonly Dictionary<ShaderId, DxShaderProgram> shaderPrograms = new Dictionary<ShaderId, DxShaderProgram>()
        {
            { ShaderId.Default, new DefaultDxShader() },
            { ShaderId.WeightBlended, new DefaultDxShader() },
            { ShaderId.DefaultTextured, new DefaultTexturedDxShader() },
            { ShaderId.Decor, new DecorDxShader() },
            { ShaderId.Depth, new DepthDxShader() },
            { ShaderId.TransparentDepth, new TransparentDepthDxShader() },
            { ShaderId.Gizmo, new GizmoDxShader() },
            { ShaderId.Path, new PathDxShader() },
            { ShaderId.Skybox, new SkyboxDxShader() },
            { ShaderId.SkyboxNoLight, new SkyboxNoLightDxShader() },
            { ShaderId.TransformedSceneObject, new TransformedDxShader() },
            { ShaderId.TransformedEquipmentHousing, new TransformedDxShader() },
            { ShaderId.TransformedLumSurface, new TransformedDxShader() },
            { ShaderId.ObjectIlluminable, new ObjectIlluminableDxShader() },
            { ShaderId.ObjectEnvironmentAndSpotLight, new ObjectEnvironmentAndSpotLightDxShader() },
            { ShaderId.ObjectEnvironmentLightOnly, new ObjectEnvironmentLightOnlyDxShader() },
            { ShaderId.ObjectSpotLightOnly, new ObjectSpotLightOnlyDxShader() },
            { ShaderId.ObjectNoLight, new ObjectNoLightDxShader() },
            { ShaderId.ObjectIlluminableForward, new ObjectIlluminableForwardDxShader() },
            { ShaderId.ObjectIlluminableFakeColors, new ObjectIlluminableFakeColorsDxShader() },
            { ShaderId.ObjectWireframe, new ObjectWireframeDxShader() },
            { ShaderId.ObjectWireframeSelected, new ObjectWireframeSelectedDxShader() },
            { ShaderId.ObjectOutlining, new ObjectOutliningDxShader() },
            { ShaderId.ObjectOutliningThickness, new ObjectOutliningThicknessDxShader() },
            { ShaderId.BlackObject, new BlackObjectDxShader() },
            { ShaderId.TransparentObjectIlluminable, new TransparentObjectIlluminableDxShader() },
            { ShaderId.TransparentObjectEnvironmentAndSpotLight, new TransparentObjectEnvironmentAndSpotLightDxShader() },
            { ShaderId.TransparentObjectEnvironmentLightOnly, new TransparentObjectEnvironmentLightOnlyDxShader() },
            { ShaderId.TransparentObjectSpotLightOnly, new TransparentObjectSpotLightOnlyDxShader() },
            { ShaderId.TransparentObjectNoLight, new TransparentObjectNoLightDxShader() },
            { ShaderId.TransparentObjectIlluminableForward, new TransparentObjectIlluminableForwardDxShader() },
            { ShaderId.LumSurfaceSpot, new LumSurfaceSpotDxShader() },
            { ShaderId.LumSurfaceDirectView, new LumSurfaceDirectViewDxShader() },
            { ShaderId.LumSurfaceDot, new LumSurfaceDotDxShader() },
            { ShaderId.LumSurfaceSelfEmittingTube, new LumSurfaceSelfEmittingTubeDxShader() },
            { ShaderId.LumSurfaceSelfEmittingTile, new LumSurfaceSelfEmittingTileDxShader() },
            { ShaderId.LumSurfaceFrame, new LumSurfaceFrameDxShader() },
            { ShaderId.Voxel, new VoxelDxShader() },
            { ShaderId.BlackRectangle, new BlackRectangleDxShader() },
            { ShaderId.GlowRectangle, new GlowRectangleDxShader() },
            { ShaderId.ShadowRectangle, new ShadowRectangleDxShader() },
            { ShaderId.OutliningRectangle, new OutliningRectangleDxShader() },
            { ShaderId.OutliningHorizBlur, new OutliningHorizBlurDxShader() },
            { ShaderId.OutliningVertBlur, new OutliningVertBlurDxShader() },
            { ShaderId.OutliningCompositing, new OutliningCompositingDxShader() },
            { ShaderId.SimpleBlur, new SimpleBlurDxShader() },
            { ShaderId.HorizBlur, new HorizBlurDxShader() },
            { ShaderId.VertBlur, new VertBlurDxShader() },
            { ShaderId.HorizBlur7x1, new HorizBlur7x1DxShader() },
            { ShaderId.VertBlur7x1, new VertBlur7x1DxShader() },
            { ShaderId.Final, new FinalDxShader() },
            { ShaderId.PointMeshDecor, new DefaultDxShader() },
            { ShaderId.Selection, new SelectionDxShader() },
            { ShaderId.SelectionThickness, new SelectionThicknessDxShader() },
            { ShaderId.None, new ObjectNoLightDxShader() },
            { ShaderId.Moving, new TransformedDxShader() },
            { ShaderId.TransparentTransformed, new TransformedDxShader() },
            { ShaderId.TransformedObjectRenderingIndexIncrementing, new TransformedDxShader() },
            { ShaderId.TransformedObjectRenderingIndexDecrementing, new TransformedDxShader() },
            { ShaderId.TransformedObjectFakeRenderingIndexDecrementing, new TransformedDxShader() },
            { ShaderId.HelperForward, new ObjectIlluminableForwardDxShader() },
            { ShaderId.HelperGBuffer, new ObjectIlluminableDxShader() },
            { ShaderId.ErrorsDebug, new ObjectNoLightDxShader() },
            { ShaderId.Blob, new ObjectIlluminableDxShader() },
            { ShaderId.MainAdditionOfNewComponents, new ObjectEnvironmentAndSpotLightDxShader() },
            { ShaderId.MainAdditionOfNewComponentsNoEnvironment, new ObjectSpotLightOnlyDxShader() },
            { ShaderId.MainAdditionOfReferenceComponents, new ObjectIlluminableDxShader() },
            { ShaderId.ObjectRenderingWithToonMaterials, new ObjectIlluminableDxShader() },
            { ShaderId.ObjectRenderingThroughWhiteNoise, new ObjectIlluminableDxShader() },
            { ShaderId.ObjectTextureRenderingForMirrorWalls, new ObjectIlluminableDxShader() },
            { ShaderId.ObjectRenderingWithEnvironmentalLightingForMirrorWalls, new ObjectEnvironmentAndSpotLightDxShader() },
            { ShaderId.ObjectRenderingForMirrorWallsWithBlackEnvLighting, new ObjectSpotLightOnlyDxShader() },
            { ShaderId.LumObjectRenderingWithEnvLightingForMirrorWalls, new ObjectEnvironmentLightOnlyDxShader() },
            { ShaderId.LumObjectRenderingForMirrorWallsWithBlackEnvLighting, new ObjectNoLightDxShader() },
            { ShaderId.WithCustomZBias, new LumSurfaceDirectViewDxShader() },
            { ShaderId.Lum_ColorBySources, new LumSurfaceDirectViewDxShader() },
            { ShaderId.Lum_WorkingPlaneSelection_0, new LumSurfaceDirectViewDxShader() },
            { ShaderId.Lum_WorkingPlaneSelection_1, new LumSurfaceDirectViewDxShader() },
            { ShaderId.Lum_WorkingPlaneSelection_2, new LumSurfaceDirectViewDxShader() },
            { ShaderId.Lum_WorkingPlaneSelection_3, new LumSurfaceDirectViewDxShader() },
            { ShaderId.LumPlaneSurface, new LumSurfaceFrameDxShader() },
            { ShaderId.LumPlate, new LumSurfaceSelfEmittingTileDxShader() },
            { ShaderId.LumFrontSurface, new LumSurfaceDirectViewDxShader() },
            { ShaderId.LumBackSrorage, new LumSurfaceDirectViewDxShader() },
            { ShaderId.LumLeftSurface, new LumSurfaceDirectViewDxShader() },
            { ShaderId.LumRightSurface, new LumSurfaceDirectViewDxShader() },
            { ShaderId.LumsGlow, new LumSurfaceDirectViewDxShader() },
            { ShaderId.LumsGlow2D, new LumSurfaceDirectViewDxShader() },
            { ShaderId.Lines3ArrowsGlow, new ObjectNoLightDxShader() },
            { ShaderId.Lines3LinesGlow, new ObjectNoLightDxShader() },
            { ShaderId.Rectangles3ArrowsGlow, new ObjectNoLightDxShader() },
            { ShaderId.Rectangles3LinesGlow, new ObjectNoLightDxShader() },
            { ShaderId.WireframeOfNotIlluminateObjectsDecrementing, new ObjectWireframeDxShader() },
            { ShaderId.SelectedObjectsOutliningIndexIncrementing, new ObjectOutliningDxShader() },
            { ShaderId.SelectedObjectsOutliningIndexDecrementing, new OutliningRectangleDxShader() },
            { ShaderId.DynamicAdditionOfNewComponents, new SelectionDxShader() },
            { ShaderId.DynamicSubtractionOfNewComponents, new OutliningRectangleDxShader() },
            { ShaderId.BlackSelectedObjectsOutliningIndexIncrementing, new BlackObjectDxShader() },
            { ShaderId.GlowRectanglePart1, new GlowRectangleDxShader() },
            { ShaderId.GlowRectanglePart2, new GlowRectangleDxShader() },
            { ShaderId.GlowRefRectangleHorizBlur, new HorizBlurDxShader() },
            { ShaderId.GlowRefRectangleVertBlur, new VertBlurDxShader() },
            { ShaderId.GlowRectangleSimpleBlur, new SimpleBlurDxShader() },
            { ShaderId.GlowRectangleHorizBlur7x1, new HorizBlur7x1DxShader() },
            { ShaderId.GlowRectangleVertBlur1x7, new VertBlur7x1DxShader() },
            { ShaderId.GlowRectangleFinal, new FinalDxShader() },
            { ShaderId.ShadowMap, new DepthDxShader() },
            { ShaderId.ShadowMapLines, new DepthDxShader() },
            { ShaderId.ShadowMapInstanced, new DepthDxShader() },
            { ShaderId.ShadowMapSimple, new DepthDxShader() },
            { ShaderId.ShadowMapSimpleInstanced, new DepthDxShader() },
            { ShaderId.Shader3DEntity, new DefaultDxShader() },
        };

        /// <summary>
        /// Field initializers run before this body, so by now every program object has been
        /// constructed, though none is compiled yet. A repeated key among the initializer entries
        /// would already have thrown an ArgumentException from Dictionary.Add before this point.
        /// </summary>
        public ShaderStorage()
        {
            // Enum.GetValues yields the enum's values, so a name that shares another name's number
            // is checked through that shared value and passes because the entry for that number
            // already exists.
            foreach (ShaderId id in Enum.GetValues(typeof(ShaderId)))
            {
                if (!shaderPrograms.ContainsKey(id))
                {
                    // Any enum value added without a matching dictionary entry makes every
                    // construction of ShaderStorage fail here, naming the missing id.
                    throw new NotImplementedException($"Shader programs not implement definition: {id}");
                }
            }
        }
        
        /// <summary>
        /// Compiles each stored program on the given device, passing fromFile through unchanged,
        /// and returns true only if all of them compiled.
        /// </summary>
        public bool Init(Device device, out string resultString, bool fromFile = false)
        {
            resultString = "OK";
            // The device is stored before compiling starts, so it is kept even when a compilation
            // fails.
            _device = device;
            // The Select only projects each pair to its program, so this walks the same objects as
            // the dictionary's Values.
            foreach (DxShaderProgram shaderProgram in shaderPrograms
             .Select(keyValuePair => keyValuePair.Value))
            {
                // Returning at the first failed Compile leaves the programs before it compiled and
                // those after it untouched; a later Init call runs Compile on every program again
                // from the start.
                if (!shaderProgram.Compile(device, fromFile))
                {
                    return false;
                }
            }

            // Reached only when every program's Compile returned true.
            return true;
        }

        /// <summary>
        /// Returns the stored instance itself, so two calls with the same id give the same object,
        /// while ids with separate entries get separate objects even when they share a class.
        /// </summary>
        public DxShaderProgram GetShaderProgram(ShaderId shaderId)
        {
            if (!shaderPrograms.TryGetValue(shaderId, out DxShaderProgram shaderProgram))
            {
                // Because the constructor guarantees an entry for every defined ShaderId, this is
                // reached only for a value outside the enum's named values, such as an integer
                // cast to ShaderId.
                throw new ArgumentException($"No shader program : {shaderId}");
            }

            return shaderProgram;
        }
        
        /// <summary>
        /// Disposes every stored program whether or not Init compiled it; the entries stay in the
        /// dictionary, so GetShaderProgram afterwards still returns the disposed objects, and a
        /// second Dispose call disposes each one again.
        /// </summary>
        public void Dispose()
        {
            foreach (var kvp in shaderPrograms)
            {
                kvp.Value.Dispose();
            }
        }
    }
}
