/*
 * Fixed grid defaults: a unit step, 2000 by 2000 cells, a primary elevation above the secondary
 * one, and a 20-unit default cutoff for the secondary grid.
 */
namespace AlbeDor.Engine3D.VCL.Decorations
{
    public static class GridSettings
    {
        public static float GridStep { get; } = 1;
        public static int GridWidthInCells { get; } = 2000;
        public static int GridHeightInCells { get; } = 2000;
        public static float PrimaryGridElevation { get; } = 0.1f;
        public static float SecondaryGridElevation { get; } = 0.05f;
        public static float DefaultSecondaryGridCutOffDistance { get; } = 20f;
    }
}
