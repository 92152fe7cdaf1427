namespace AlbeDor.Global
{
    /// <summary>
    /// Values shared by every part. The scenario timeline imports it statically next to Helper;
    /// the values the parts read today are Helper's (MinEffectDuration, FormatGeneral).
    /// </summary>
    public static class Constants
    {
    }
}
