/*
 * Selectable screen resolutions. Each Description attribute holds the text shown for the choice,
 * with HD labels on two of them.
 */
using System.ComponentModel;

namespace AlbeDor.Engine3D.Core.Settings;

#nullable enable

public enum Resolutions
{
        [Description("800x480")]
        Res800x480,
        [Description("1024x768")]
        Res1024x768,
        [Description("1280х1024")]
        Res1280х1024,
        [Description("1280х720 (HD)")]
        Res1280х720,
        [Description("1920х1080 (FullHD)")]
        Res1920х1080,
}
