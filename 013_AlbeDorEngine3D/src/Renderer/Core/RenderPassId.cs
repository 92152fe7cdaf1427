namespace AlbeDor.Engine3D.Renderer.Core;

#nullable enable

/// <summary>
/// Pass identifiers grouped by stage: depth and G-buffer, glow, selection, outlining, back buffer,
/// shadows, VCL, canvas and final. Several passes have a ScreenShot twin used for capture. The
/// underlying values follow declaration order, so inserting a member renumbers every member after
/// it.
/// </summary>
public enum RenderPassId : byte
{
        #region GBuffer

        ClearScreenPass,
        SkyRenderingPass,
        GridsRenderingPass,
        DepthPrePass,
        VoxelsRenderingPass,
        SceneObjectsToDepthBufferRenderingPass,
        ScreenShotSceneObjectsToDepthBufferRenderingPass,

        #endregion

        #region Glow

        GlowObjectsToTextureRenderingPass,
        ScreenShotGlowObjectsToTextureRenderingPass,
        DownSamplingOfGlowTextureRenderingPass,
        HorizBlurOfGlowTextureRenderingPass,
        ScreenShotHorizBlurOfGlowTextureRenderingPass,
        VertBlurOfGlowTextureRenderingPass,
        ScreenShotVertBlurOfGlowTextureRenderingPass,
        UpSamplingOfGlowTextureRenderingPass,

        #endregion

        #region Selected components

        SelectedObjectsOutliningRenderingPass0,
        SelectedObjectsOutliningRenderingPass1,
        SelectedObjectsIndicesRenderingPass0,
        SelectedObjectsIndicesRenderingPass1,
        /// <summary>
        /// Outlining passes come in numbered pairs 0 and 1.
        /// </summary>
        BlackSelectedObjectsOutliningRenderingPass,
        
        #endregion

        #region Outlining

        CompositingOfOutliningTextureRenderingPass,

        #endregion

        #region BackBuffer

        SceneObjectsToBackBufferRenderingPass,
        ScreenShotSceneObjectsToBackBufferRenderingPass,

        #endregion

        #region Glow front

        GlowObjectsToBackBufferRenderingPass,

        #endregion

        #region Shadows

        ShadowsRenderingPass1,
        ShadowsRenderingPass2,
        ShadowsRenderingPass3,
        /// <summary>
        /// After the shadow map is drawn it is blurred, either simply or by a separable 7x1
        /// horizontal then vertical blur.
        /// </summary>
        ShadowMapSimpleBlurRenderingPass,
        ShadowMapHorizBlur7x1RenderingPass,
        ShadowMapVertBlur7x1RenderingPass,

        #endregion

        #region VCL

        VclComponentsRenderingPass,

        #endregion

        #region Canvas

        CanvasRenderingPass,

        #endregion

        #region Final

        FinalRenderingPass,
        ScreenShotFinalRenderingPass,

        #endregion
}
