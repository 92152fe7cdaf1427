// Stand-in for Semi.Avalonia.ColorPicker's SemiColorDarkPalette (served only for Avalonia 12): the
// swatches of a ColorPicker, Semi's hues in dark-mode shades from light to deep.
using Avalonia.Controls;
using Avalonia.Media;

namespace Semi.Avalonia.ColorPicker;

public class SemiColorDarkPalette : IColorPalette
{
    private static readonly uint[,] Colors =
    {
        { 0xFFFDA1A1, 0xFFFC725A, 0xFFFB5B35, 0xFFD53E2A, 0xFFAF2520 }, // red
        { 0xFFF6A1BC, 0xFFF06A9B, 0xFFE84F88, 0xFFBF3473, 0xFF961F5F }, // pink
        { 0xFFE2A1EF, 0xFFCE67DE, 0xFFBC4ACF, 0xFF9B34AE, 0xFF7A228D }, // purple
        { 0xFFC8ABF8, 0xFFA978F0, 0xFF8D56E8, 0xFF713EC4, 0xFF5529A0 }, // violet
        { 0xFFA8B6F5, 0xFF7386E7, 0xFF5A6FD9, 0xFF4055B3, 0xFF2B3E8D }, // indigo
        { 0xFF94C6FF, 0xFF54A9FF, 0xFF2F8DFE, 0xFF1B6FD8, 0xFF0E54B2 }, // blue
        { 0xFF8FD7F7, 0xFF4FBDF0, 0xFF27A6E6, 0xFF1685BF, 0xFF0A6599 }, // light blue
        { 0xFF86E0EB, 0xFF3FC9D9, 0xFF19B5C9, 0xFF0D92A3, 0xFF05707D }, // cyan
        { 0xFF7FDBC6, 0xFF38C2A6, 0xFF17AC8E, 0xFF0C8C74, 0xFF046B5A }, // teal
        { 0xFF8CDD9A, 0xFF50C45F, 0xFF30B043, 0xFF1F8F33, 0xFF126E25 }, // green
        { 0xFFC0E58D, 0xFF99D14B, 0xFF7DBF2A, 0xFF609C1A, 0xFF45790E }, // light green
        { 0xFFE4F08A, 0xFFD5E646, 0xFFC6DA1F, 0xFFA2B513, 0xFF7E8F09 }, // lime
        { 0xFFFFF08A, 0xFFFFE53C, 0xFFFFDF17, 0xFFD6B70D, 0xFFAD8F05 }, // yellow
        { 0xFFFFD88A, 0xFFFFC040, 0xFFFFAE1A, 0xFFD68B0F, 0xFFAD6A06 }, // amber
        { 0xFFFFC58A, 0xFFFFA040, 0xFFFF8A1A, 0xFFD66A0F, 0xFFAD4E06 }, // orange
        { 0xFFC4C4C6, 0xFF97979B, 0xFF7E7E83, 0xFF5F5F63, 0xFF404044 }, // grey
    };

    public int ColorCount => Colors.GetLength(0);

    public int ShadeCount => Colors.GetLength(1);

    public Color GetColor(int colorIndex, int shadeIndex)
    {
        return Color.FromUInt32(Colors[Math.Clamp(colorIndex, 0, ColorCount - 1), Math.Clamp(shadeIndex, 0, ShadeCount - 1)]);
    }
}
