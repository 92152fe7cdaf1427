/*
 * Byte-backed kinds of background task: render, autosave, baking and voxel-grid rebuild.
 */
namespace AlbeDor.CommonEntities.Enums;

public enum BackgroundTaskType : byte
{
    Render,
    AutoSave,
    Baking,
    VoxelGridRebuild,
}
