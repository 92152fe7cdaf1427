/*
 * Byte identifiers for render passes, grouped by region from the G-buffer through glow, selection,
 * outlining, back buffer, shadows, VCL and canvas to the final passes. Numbering is implicit, so
 * the 52 members take values 0 to 51 in declaration order. Inserting a member shifts every later
 * value.
 */
namespace AlbeDor.Engine3D.Renderer.Core;

#nullable enable

public enum RenderPassId : byte
{
        #region GBuffer

        /// <summary>
        /// ClearScreenPass is 0. Region markers only aid reading and do not affect the numbering.
        /// </summary>
        ClearScreenPass,
        BackgroundRenderingPass,
        SkyRenderingPass,
        GridsRenderingPass,
        DepthPrePass,
        VoxelsRenderingPass,
        SceneObjectsToDepthBufferRenderingPass,
        ScreenShotSceneObjectsToDepthBufferRenderingPass,

        #endregion

        #region Glow

        /// <summary>
        /// Glow starts at 8. Screenshot variants sit right after their normal pass, as with
        /// HorizBlur at 11 and ScreenShotHorizBlur at 12, but down-sampling has no variant.
        /// </summary>
        GlowObjectsToTextureRenderingPass,
        ScreenShotGlowObjectsToTextureRenderingPass,
        DownSamplingOfGlowTextureRenderingPass,
        HorizBlurOfGlowTextureRenderingPass,
        ScreenShotHorizBlurOfGlowTextureRenderingPass,
        VertBlurOfGlowTextureRenderingPass,
        ScreenShotVertBlurOfGlowTextureRenderingPass,
        UpSamplingOfGlowTextureRenderingPass,
        ScreenShotUpSamplingOfGlowTextureRenderingPass,

        #endregion

        #region Selected components

        SelectedObjectsOutliningRenderingPass0,
        SelectedObjectsOutliningRenderingPass1,
        SelectedObjectsOutliningRenderingPass2,
        SelectedObjectsForOutliningRenderingPass1,
        SelectedObjectsForOutliningRenderingPass2,
        ScreenShotSelectedObjectsOutliningRenderingPass,
        SelectedObjectsIndicesRenderingPass0,
        SelectedObjectsIndicesRenderingPass1,
        SelectedObjectsForIndicesRenderingPass1,
        SelectedObjectsForIndicesRenderingPass2,
        BlackSelectedObjectsOutliningRenderingPass,
        ScreenShotBlackSelectedObjectsOutliningRenderingPass,
        
        #endregion

        #region Outlining

        CompositingOfOutliningTextureRenderingPass,
        ScreenShotCompositingOfOutliningTextureRenderingPass,

        #endregion

        #region BackBuffer

        SceneObjectsToBackBufferRenderingPass,
        ScreenShotSceneObjectsToBackBufferRenderingPass,

        #endregion

        #region Glow front

        GlowObjectsToBackBufferRenderingPass,

        #endregion

        #region Shadows

        /// <summary>
        /// Shadows start at 34. Only the two reference blurs have screenshot variants, and these
        /// are listed after both normal ones.
        /// </summary>
        ShadowsRenderingPass1,
        ShadowsRenderingPass2,
        ShadowsRenderingPass3,
        ShadowMapSimpleBlurRenderingPass,
        ShadowMapHorizBlur7x1RenderingPass,
        ShadowMapVertBlur7x1RenderingPass,
        ShadowMapRefBlur7x1RenderingPass,
        ShadowMapRefBlur1x7RenderingPass,
        ScreenShotShadowMapRefBlur7x1RenderingPass,
        ScreenShotShadowMapRefBlur1x7RenderingPass,

        #endregion

        #region VCL

        VclComponentsRenderingPass,

        #endregion

        #region Canvas

        CanvasRenderingPass,
        OverlayRenderingPass,

        #endregion

        #region Final

        PointOpaqueOrTransparentPass,
        PointSelectionMaskPass,
        PointSelectionOutliningPass,


        /// <summary>
        /// FinalRenderingPass is 50, and its screenshot variant, 51, is the last value.
        /// </summary>
        FinalRenderingPass,
        ScreenShotFinalRenderingPass,

        #endregion
}
