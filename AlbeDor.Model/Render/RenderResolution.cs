/*
 * Fixed output resolutions for rendering, each with a Description text giving its pixel size for
 * display in lists.
 */
using System.ComponentModel;

namespace AlbeDor.Model.Render
{
    public enum RenderResolution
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
        Res1920х1080
    }
}
