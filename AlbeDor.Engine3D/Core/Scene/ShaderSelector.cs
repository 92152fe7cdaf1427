/*
 * Picks the shader for a mesh. The three transformed render types passed in take priority
 * regardless of the mesh. Otherwise the mesh description's own RenderType decides: scene objects
 * and VclObject meshes get forward or deferred variants, and lum surfaces are split further by sub
 * type. Anything unmatched gets ShaderId.None.
 */
using AlbeDor.CommonEntities.Cache;
using AlbeDor.CommonEntities.Enums;

namespace AlbeDor.Engine3D.Core.Scene
{
    public static class ShaderSelector
    {
        public static ShaderId GetShaderId(LCMeshDescription meshDescription, RenderType renderType, bool useForwardRendering)
        {
            // Only the three transformed types are decided by the renderType argument. For any
            // other value the argument is ignored and the mesh's own type is used, so a
            // TransformedSceneObject argument with a lum surface mesh still gives
            // ShaderId.TransformedSceneObject.
            switch (renderType)
            {
                case RenderType.TransformedSceneObject:
                    return ShaderId.TransformedSceneObject;
                case RenderType.TransparentTransformed:
                    return ShaderId.TransparentTransformed;
                case RenderType.TransformedLumSurface:
                    return ShaderId.TransformedLumSurface;
            }

            switch (meshDescription.RenderType)
            {
                case RenderType.SceneObject:
                    return useForwardRendering ? ShaderId.ObjectIlluminableForward : ShaderId.ObjectIlluminable;
                case RenderType.VclObject:
                    return useForwardRendering ? ShaderId.HelperForward : ShaderId.HelperGBuffer;
                // Transparent objects get the same shader whether or not forward rendering is on.
                case RenderType.TransparentSceneObject:
                    return ShaderId.TransparentObjectIlluminable;
                case RenderType.LumSurface:
                    // The sub type is consulted only for LumSurface meshes, and unlisted sub types
                    // fall back to ShaderId.None.
                    switch (meshDescription.LumSurfaceSubType)
                    {
                        case LumSurfaceSubType.None:
                            return ShaderId.WithCustomZBias;
                        case LumSurfaceSubType.Lum_ColorBySources:
                            return ShaderId.Lum_ColorBySources;
                        case LumSurfaceSubType.Lum_Selection_0:
                            return ShaderId.Lum_WorkingPlaneSelection_0;
                        case LumSurfaceSubType.Lum_Selection_1:
                            return ShaderId.Lum_WorkingPlaneSelection_1;
                        case LumSurfaceSubType.Lum_Selection_2:
                            return ShaderId.Lum_WorkingPlaneSelection_2;
                        case LumSurfaceSubType.Lum_Selection_3:
                            return ShaderId.Lum_WorkingPlaneSelection_3;
                        default:
                            return ShaderId.None;
                    }
                case RenderType.Errors:
                    return ShaderId.ErrorsDebug;
                default:
                    return ShaderId.None;
            }
        }
    }
}
