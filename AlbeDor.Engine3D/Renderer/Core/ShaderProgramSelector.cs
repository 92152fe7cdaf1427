/*
 * Picks the DirectX shader program used to draw, from a requested shader id, the current render
 * pass, the fill mode and the lighting flags. GetShaderProgram runs a fixed chain of checks: first
 * the glow and outlining rectangles, whose program depends on the pass, then the
 * component-addition ids and the surface, housing and transformed-object groups, and last the
 * illuminable objects. For those last ones the result depends on wireframe, fake colors, lamps and
 * environment light. Nearly every check returns as soon as it matches, so the order of the checks
 * decides which rule wins, and every program is fetched from the given ShaderStorage.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Engine3D.Renderer.Core;
using AlbeDor.Engine3D.Renderer.ShadersManagement;
using AlbeDor.Engine3D.Renderer.ShadersManagement.ShaderPrograms.DirectX;

namespace AlbeDor.Engine3D.Renderer.Core
{
    public static class ShaderProgramSelector
    {
        /// <summary>
        /// Defaults are environment light on, lamps on and fake colors off. Example:
        /// ObjectIlluminable with a non-wireframe fill, lamps on and environment off passes every
        /// earlier check and ends at ObjectSpotLightOnly.
        /// </summary>
        public static DxShaderProgram GetShaderProgram(
            ShaderId shaderId, ShaderStorage shaders, RenderPassId renderStage,
            FillMode fillMode, bool isEnvironmentLightOn = true, bool isLampsOn = true, bool useFakeColors = false)
        {
            // Both rectangle helpers fetch a program into their out parameter even when they
            // return false, and that value is then ignored.
            if (IsGlowRectangle(shaderId, renderStage, shaders, out DxShaderProgram shaderProgram1))
                return shaderProgram1;

            if (IsOutliningRectangle(shaderId, renderStage, shaders, out DxShaderProgram shaderProgram2))
                return shaderProgram2;

            // Fill mode is not looked at for this id; only the environment flag swaps it for its
            // no-environment variant.
            if (shaderId == ShaderId.MainAdditionOfNewComponents)
            {
                return shaders.GetShaderProgram(isEnvironmentLightOn ? shaderId : ShaderId.MainAdditionOfNewComponentsNoEnvironment);
            }

            // Reference components keep their own program whatever the fill mode and lighting are.
            if (shaderId == ShaderId.MainAdditionOfReferenceComponents)
            {
                return shaders.GetShaderProgram(shaderId);
            }

            if (IsLumSurface(shaderId))
            {
                if (fillMode == FillMode.Wireframe) return shaders.GetShaderProgram(ShaderId.ObjectWireframe);
                return shaders.GetShaderProgram(shaderId);
            }

            // IsEquipmentHousing matches ObjectEnvironmentLightOnly, so a request for that id is
            // settled here and never enters the lighting selection below.
            if (IsEquipmentHousing(shaderId))
            {
                if (fillMode == FillMode.Wireframe) return shaders.GetShaderProgram(ShaderId.ObjectWireframe);
                return shaders.GetShaderProgram(shaderId);
            }

            if (IsTransformedObject(shaderId))
            {
                if (fillMode == FillMode.Wireframe) return shaders.GetShaderProgram(ShaderId.ObjectWireframe);
                return shaders.GetShaderProgram(shaderId);
            }

            // In wireframe this id uses a wireframe program for non-illuminated objects. In the
            // listed selection passes it alternates between incrementing and decrementing
            // programs. In any other pass it falls through, and because it is not illuminable the
            // next check returns its own program.
            if (shaderId == ShaderId.DynamicAdditionOfNewComponents)
            {
                if (fillMode == FillMode.Wireframe) return shaders.GetShaderProgram(ShaderId.WireframeOfNotIlluminateObjectsDecrementing);
                if (renderStage == RenderPassId.SelectedObjectsOutliningRenderingPass0) return shaders.GetShaderProgram(ShaderId.SelectedObjectsOutliningIndexIncrementing);
                if (renderStage == RenderPassId.SelectedObjectsIndicesRenderingPass0) return shaders.GetShaderProgram(ShaderId.DynamicAdditionOfNewComponents);
                if (renderStage == RenderPassId.SelectedObjectsOutliningRenderingPass1) return shaders.GetShaderProgram(ShaderId.SelectedObjectsOutliningIndexDecrementing);
                if (renderStage == RenderPassId.SelectedObjectsIndicesRenderingPass1) return shaders.GetShaderProgram(ShaderId.DynamicSubtractionOfNewComponents);
                if (renderStage == RenderPassId.BlackSelectedObjectsOutliningRenderingPass) return shaders.GetShaderProgram(ShaderId.BlackSelectedObjectsOutliningIndexIncrementing);
            }

            // Any id not handled above and not in the illuminable set is drawn with its own
            // program, with the fill mode and lighting flags ignored.
            if (!IsObjectIlluminable(shaderId))
            {
                return shaders.GetShaderProgram(shaderId);
            }
            
            // Wireframe comes before fake colors, and both come before any lighting choice.
            if (fillMode == FillMode.Wireframe) return shaders.GetShaderProgram(ShaderId.ObjectWireframe);
            if (useFakeColors) return shaders.GetShaderProgram(ShaderId.ObjectIlluminableFakeColors);

            // The lamps and environment flags choose one of four programs: both on gives
            // ObjectEnvironmentAndSpotLight, lamps only gives ObjectSpotLightOnly, environment
            // only gives ObjectEnvironmentLightOnly, and neither gives ObjectNoLight. Mirror-wall
            // textures have their own four matching programs.
            if (isLampsOn)
            {
                // Toon materials keep their own program only while lamps are on; with lamps off
                // they get the general environment or no-light program.
                if (shaderId == ShaderId.ObjectRenderingWithToonMaterials || shaderId == ShaderId.ObjectRenderingThroughWhiteNoise) return shaders.GetShaderProgram(shaderId);
                if (isEnvironmentLightOn)
                {
                    if (shaderId == ShaderId.ObjectTextureRenderingForMirrorWalls) return shaders.GetShaderProgram(ShaderId.ObjectRenderingWithEnvironmentalLightingForMirrorWalls);
                    return shaders.GetShaderProgram(ShaderId.ObjectEnvironmentAndSpotLight);
                }
                else
                {
                    if (shaderId == ShaderId.ObjectTextureRenderingForMirrorWalls) return shaders.GetShaderProgram(ShaderId.ObjectRenderingForMirrorWallsWithBlackEnvLighting);
                    return shaders.GetShaderProgram(ShaderId.ObjectSpotLightOnly);
                }
            }
            else
            {
                if (isEnvironmentLightOn)
                {
                    if (shaderId == ShaderId.ObjectTextureRenderingForMirrorWalls) return shaders.GetShaderProgram(ShaderId.LumObjectRenderingWithEnvLightingForMirrorWalls);
                    return shaders.GetShaderProgram(ShaderId.ObjectEnvironmentLightOnly);
                }
                else
                {
                    if (shaderId == ShaderId.ObjectTextureRenderingForMirrorWalls) return shaders.GetShaderProgram(ShaderId.LumObjectRenderingForMirrorWallsWithBlackEnvLighting);
                    return shaders.GetShaderProgram(ShaderId.ObjectNoLight);
                }
            }
        }

        /// <summary>
        /// Only these three ids go through the wireframe, fake-color and lighting selection in
        /// GetShaderProgram.
        /// </summary>
        private static bool IsObjectIlluminable(ShaderId shaderId)
        {
            switch (shaderId)
            {
                case ShaderId.ObjectIlluminable:
                case ShaderId.ObjectTextureRenderingForMirrorWalls:
                case ShaderId.ObjectRenderingWithToonMaterials:
                    return true;
                default:
                    break;
            }

            return false;
        }

        private static bool IsLumSurface(ShaderId shaderId)
        {
            return shaderId == ShaderId.LumPlaneSurface
                || shaderId == ShaderId.LumFrontSurface
                || shaderId == ShaderId.LumBackSrorage
                || shaderId == ShaderId.LumLeftSurface
                || shaderId == ShaderId.LumRightSurface
                || shaderId == ShaderId.LumPlate;
        }

        private static bool IsEquipmentHousing(ShaderId shaderId)
        {
            return shaderId == ShaderId.ObjectEnvironmentLightOnly;
        }
        
        private static bool IsTransformedObject(ShaderId shaderId)
        {
            return shaderId == ShaderId.TransformedObjectRenderingIndexIncrementing
                || shaderId == ShaderId.TransformedObjectRenderingIndexDecrementing
                || shaderId == ShaderId.TransformedObjectFakeRenderingIndexDecrementing;
        }

        /// <summary>
        /// For either glow part this always returns true and picks the program by pass. The
        /// reference blur passes and the final pass share one program with their screenshot
        /// counterparts. The simple, horizontal and vertical shadow-map blurs each have their own
        /// program. Any other pass uses the requested id. For any other id it returns false.
        /// </summary>
        private static bool IsGlowRectangle(ShaderId shaderId, RenderPassId renderStage, ShaderStorage shaders, out DxShaderProgram shaderProgram)
        {
            shaderProgram = shaders.GetShaderProgram(shaderId);
            if (shaderId == ShaderId.GlowRectanglePart1 || shaderId == ShaderId.GlowRectanglePart2)
            {
                switch (renderStage)
                {
                    case RenderPassId.ShadowMapRefBlur7x1RenderingPass:
                    case RenderPassId.ScreenShotShadowMapRefBlur7x1RenderingPass:
                        shaderProgram = shaders.GetShaderProgram(ShaderId.GlowRefRectangleHorizBlur);
                        return true;
                    case RenderPassId.ShadowMapRefBlur1x7RenderingPass:
                    case RenderPassId.ScreenShotShadowMapRefBlur1x7RenderingPass:
                        shaderProgram = shaders.GetShaderProgram(ShaderId.GlowRefRectangleVertBlur);
                        return true;
                    case RenderPassId.ShadowMapSimpleBlurRenderingPass:
                        shaderProgram = shaders.GetShaderProgram(ShaderId.GlowRectangleSimpleBlur);
                        return true;
                    case RenderPassId.ShadowMapHorizBlur7x1RenderingPass:
                        shaderProgram = shaders.GetShaderProgram(ShaderId.GlowRectangleHorizBlur7x1);
                        return true;
                    case RenderPassId.ShadowMapVertBlur7x1RenderingPass:
                        shaderProgram = shaders.GetShaderProgram(ShaderId.GlowRectangleVertBlur1x7);
                        return true;
                    case RenderPassId.FinalRenderingPass:
                    case RenderPassId.ScreenShotFinalRenderingPass:
                        shaderProgram = shaders.GetShaderProgram(ShaderId.GlowRectangleFinal);
                        return true;
                    default:
                        shaderProgram = shaders.GetShaderProgram(shaderId);
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// For OutliningRectangle this always returns true. The compositing pass and the second
        /// outlining and index passes swap in their programs, and every other pass keeps the
        /// requested one.
        /// </summary>
        private static bool IsOutliningRectangle(ShaderId shaderId, RenderPassId renderStage, ShaderStorage shaders, out DxShaderProgram shaderProgram)
        {
            shaderProgram = shaders.GetShaderProgram(shaderId);
            if (shaderId == ShaderId.OutliningRectangle)
            {
                shaderProgram = shaders.GetShaderProgram(shaderId);

                if (renderStage == RenderPassId.CompositingOfOutliningTextureRenderingPass)
                {
                    shaderProgram = shaders.GetShaderProgram(ShaderId.OutliningCompositing);
                }
                else if (renderStage == RenderPassId.SelectedObjectsOutliningRenderingPass1)
                {
                    // This is the same decrementing program that DynamicAdditionOfNewComponents
                    // uses in this pass, so both ids draw with the same program here.
                    shaderProgram = shaders.GetShaderProgram(ShaderId.SelectedObjectsOutliningIndexDecrementing);
                }
                else if (renderStage == RenderPassId.SelectedObjectsIndicesRenderingPass1)
                {
                    shaderProgram = shaders.GetShaderProgram(ShaderId.DynamicSubtractionOfNewComponents);
                }

                return true;
            }

            return false;
        }
    }
}
