/*
 * Byte command codes for light baking. Explicit values 0–5 fix each code, so reordering members
 * keeps the numbers unchanged.
 */
namespace AlbeDor.Engine3D.Core.LightManagement;

#nullable enable

public enum BakerCommandId : byte
{
        #region LightsMap

        Add = 0,
        Remove = 1,
        Update = 2,

        Clear = 3,

        Refresh = 4,

        #endregion

        #region FinalTexture

        Resize = 5,

        #endregion
}
