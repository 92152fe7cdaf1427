/*
 * Renders each effect type on a small canvas of its own and reads colours at given points and
 * ticks. Canvas turns raster sizing off and sets the canvas size and length, and ColorAt fails the
 * test if no frame is produced. MediaFiles writes the BMP pictures and the Motion-JPEG video that
 * the texture and video effects load from temporary folders. Those folders are deleted in finally
 * blocks. Video colours are compared within a tolerance because JPEG frames do not keep exact
 * values.
 */
using AlbeDor.CommonEntities.Color;
using AlbeDor.Core.Services.VersionControlEx;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Entities.Playing.Effects.Enums;
using AlbeDor.Model.LT;
using AlbeDor.Model.Utils.Collections;
using Emgu.CV;
using Xunit;

namespace AlbeDor.Tests.Model.Playing;

/// <summary>
/// The picture each effect type computes on a small canvas of its own (no raster: every canvas
/// point is drawn).
/// </summary>
public class EffectFrameTests
{
    /// <summary>
    /// With raster sizing off, the canvas set here is what the frame covers. The length defaults to
    /// 1000 ticks.
    /// </summary>
    private static T Canvas<T>(T effect, int width, int height, long totalTicks = 1000) where T : Effect
    {
        effect.UseRasterSizeForCanvas = false;
        effect.CanvasSize = new IntPoint(width, height);
        effect.TotalTicks = totalTicks;
        return effect;
    }

    private static CompositeColor ColorAt(Effect effect, long tick, int x = 0, int y = 0)
    {
        // A missing frame fails here, before the lookup of the point.
        Assert.True(effect.TryGetFrame(tick, out var frame));
        return frame.Colors[new IntPoint(x, y)];
    }

    [Fact]
    public void Gradient_RunsThePaletteAlongTheAngle_AndMovesItOverTime()
    {
        var gradient = Canvas(new Gradient
        {
            FillStyle = FillStyles.ByAngle,
            Angle = 0,
            ColorsPalette = [CompositeColor.RedColor, CompositeColor.BlueColor],
        }, 4, 1);

        Assert.Equal(CompositeColor.RedColor, ColorAt(gradient, 0, x: 0));
        Assert.Equal(CompositeColor.BlueColor, ColorAt(gradient, 0, x: 2));
        // x = 1 lies half way between red at x = 0 and blue at x = 2, so red and blue are each
        // 128.
        Assert.Equal(new CompositeColor(128, 0, 128), ColorAt(gradient, 0, x: 1));
        // Half the length later the palette has moved half a pass.
        Assert.Equal(CompositeColor.BlueColor, ColorAt(gradient, 500, x: 0));
    }

    /// <summary>
    /// With Repeat 2 over 1000 ticks, each period is 500 ticks. Tick 450 is 50 ticks into the fade
    /// that starts at 400, and tick 550 is 50 ticks into the second period's rise.
    /// </summary>
    [Theory]
    [InlineData(50, 128)]   // first flash, half way through its 100-tick rise
    [InlineData(250, 255)]  // first flash, full
    [InlineData(450, 128)]  // first flash, half way through its 100-tick fade
    [InlineData(550, 128)]  // second flash rising
    public void Flash_RisesAndFallsOncePerPeriod(long tick, byte red)
    {
        var flash = Canvas(new Flash
        {
            CompColor = CompositeColor.RedColor,
            BackgroundColor = CompositeColor.BlackColor,
            Repeat = 2,
            CyclicRiseTime = 100,
            CyclicFadeTime = 100,
        }, 1, 1);

        Assert.Equal(new CompositeColor(red, 0, 0), ColorAt(flash, tick));
    }

    [Fact]
    public void Stars_FillTheShareOfPointsAndRepeatTheSamePicture()
    {
        // All three star effects share Id 5. The 50% one uses a larger 8-by-8 canvas, so both lit
        // and dark points appear.
        var full = Canvas(new Stars { Id = 5, Filling = 100, ColorStack = [CompositeColor.GreenColor] }, 3, 3);
        var none = Canvas(new Stars { Id = 5, Filling = 0, ColorStack = [CompositeColor.GreenColor] }, 3, 3);
        var some = Canvas(new Stars { Id = 5, Filling = 50, ColorStack = [CompositeColor.GreenColor] }, 8, 8);

        Assert.True(full.TryGetFrame(300, out var fullFrame));
        Assert.All(fullFrame.Colors.Values, c => Assert.Equal(CompositeColor.GreenColor, c));
        Assert.True(none.TryGetFrame(300, out var noneFrame));
        Assert.All(noneFrame.Colors.Values, c => Assert.Equal(CompositeColor.BlackColor, c));
        Assert.True(some.TryGetFrame(300, out var first));
        // Asking twice for the same tick must give the same picture, so the lit points cannot
        // change between calls.
        Assert.True(some.TryGetFrame(300, out var again));
        // X * 8 + Y gives each point of the 8-by-8 canvas its own key, so the two frames are
        // compared point by point in the same order.
        Assert.Equal(first.Colors.OrderBy(x => x.Key.X * 8 + x.Key.Y), again.Colors.OrderBy(x => x.Key.X * 8 + x.Key.Y));
        Assert.Contains(CompositeColor.GreenColor, first.Colors.Values);
        Assert.Contains(CompositeColor.BlackColor, first.Colors.Values);
    }

    [Fact]
    public void Fill_CopiedWithRandomAngles_DrawsItsLaterPeriods()
    {
        // Three periods over 300 ticks give 100 ticks each, so tick 250 on the clone falls in the
        // third period.
        var fill = Canvas(new Fill { Id = 4, FillStyle = FillStyles.OneSide, Repeat = 3, IsRandomAngle = true }, 2, 2, 300);
        var copy = (Fill)fill.Clone(new ScenarioManager(new VersionControlManager(), null), null);

        Assert.True(copy.TryGetFrame(250, out _));
    }

    [Fact]
    public void Flame_RisesFromTheBottomUpToItsHeight()
    {
        // Height 50 on a canvas 10 points high reaches half way. Row 9 is the bottom, where the
        // flame starts.
        var flame = Canvas(new Flame
        {
            Height = 50,
            Stability = 10,
            ColorStack = new CompositeColorList([CompositeColor.RedColor, CompositeColor.RedColor]),
        }, 1, 10);

        Assert.True(flame.TryGetFrame(100, out var frame));
        Assert.Equal(CompositeColor.RedColor, frame.Colors[new IntPoint(0, 9)]);
        // Above half the canvas there is no flame.
        Assert.Equal(CompositeColor.BlackColor, frame.Colors[new IntPoint(0, 4)]);
    }

    [Theory]
    [InlineData(0, 255, 0)]
    [InlineData(500, 128, 128)]
    [InlineData(750, 64, 191)]
    public void Transit_PassesThroughTheColourStack(long tick, byte red, byte blue)
    {
        // Red at tick 0 blends to blue at 1000. At 750 that gives 255 × 0.25 ≈ 64 red and 255 ×
        // 0.75 ≈ 191 blue.
        var transit = Canvas(new Transit { ColorStack = [CompositeColor.RedColor, CompositeColor.BlueColor], Speed = 1 }, 1, 1, 1000);

        Assert.Equal(new CompositeColor(red, 0, blue), ColorAt(transit, tick));
    }

    [Fact]
    public void Texture_ShowsThePictureAndScrollsIt()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        try
        {
            // A 2-by-1 picture, red at x = 0 and blue at x = 1.
            MediaFiles.WriteBmp(Path.Combine(folder, "stripes.bmp"), 2, 1, (x, _) => x == 0 ? CompositeColor.RedColor : CompositeColor.BlueColor);
            var texture = Canvas(new Texture { Speed = 1, Angle = 0 }, 2, 1);
            // The file name set next is taken relative to this folder.
            texture.SetResourcesPath(folder);
            texture.FileName = "stripes.bmp";

            Assert.Equal(CompositeColor.RedColor, ColorAt(texture, 0, x: 0));
            Assert.Equal(CompositeColor.BlueColor, ColorAt(texture, 0, x: 1));
            // Half the length later the picture has moved on by half its width.
            Assert.Equal(CompositeColor.BlueColor, ColorAt(texture, 500, x: 0));
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void Texture_WithoutItsFile_GivesNoFrame()
    {
        var texture = Canvas(new Texture(), 2, 1);
        texture.SetResourcesPath(Path.GetTempPath());
        texture.FileName = "missing.bmp";

        // With the picture file absent, TryGetFrame returns false instead of giving a frame.
        Assert.False(texture.TryGetFrame(0, out _));
    }

    [Fact]
    public void Avi_TakesRateLengthAndFramesFromTheVideo()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        try
        {
            // Ten frames at 10 fps: five red, then five blue.
            MediaFiles.WriteVideo(Path.Combine(folder, "clip.avi"), 10, 8, 8, 10, i => i < 5 ? CompositeColor.RedColor : CompositeColor.BlueColor);
            // The Canvas helper is not used here, because the canvas size is expected to come from
            // the video, as the 8-by-8 assert checks.
            var avi = new Avi { TotalTicks = 3000 };
            avi.SetResourcesPath(folder);
            avi.FileName = "clip.avi";

            Assert.Equal(10f, avi.VideoRate);
            // Ten frames give a last frame index of 9, and 9 frames at 10 per second give the 0.9
            // duration.
            Assert.Equal(9, avi.VideoMaxFrame);
            Assert.Equal(0.9f, avi.VideoDuration);
            Assert.Equal(new IntPoint(8, 8), avi.CanvasSize);
            // The asserts expect tick 100 to fall in the red frames and tick 700 in the blue ones.
            AssertNear(CompositeColor.RedColor, ColorAt(avi, 100, 4, 4));
            AssertNear(CompositeColor.BlueColor, ColorAt(avi, 700, 4, 4));
            // After the last frame the video starts again.
            AssertNear(CompositeColor.RedColor, ColorAt(avi, 1100, 4, 4));
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    /// <summary>
    /// Each channel may differ by up to 40, clamped to 0–255, to allow for JPEG compression in the
    /// video frames.
    /// </summary>
    private static void AssertNear(CompositeColor expected, CompositeColor actual)
    {
        Assert.InRange(actual.Red, Math.Max(0, expected.Red - 40), Math.Min(255, expected.Red + 40));
        Assert.InRange(actual.Green, Math.Max(0, expected.Green - 40), Math.Min(255, expected.Green + 40));
        Assert.InRange(actual.Blue, Math.Max(0, expected.Blue - 40), Math.Min(255, expected.Blue + 40));
    }
}

/// <summary>
/// Writes the pictures and videos the media effects read.
/// </summary>
internal static class MediaFiles
{
    /// <summary>
    /// A 24-bit BMP: rows bottom up, each padded to 4 bytes.
    /// </summary>
    public static void WriteBmp(string path, int width, int height, Func<int, int, CompositeColor> color)
    {
        // Rounds the row length up to a multiple of 4 bytes. For example, width 2 gives 6 bytes of
        // colour, so (6 + 3) / 4 * 4 = 8.
        int stride = (width * 3 + 3) / 4 * 4;
        using var writer = new BinaryWriter(File.Create(path));
        // The header fields follow the BMP layout, written in the little-endian order BinaryWriter
        // uses.
        writer.Write((byte)'B');
        writer.Write((byte)'M');
        // The file size is the header plus stride times height bytes of pixels.
        writer.Write(54 + stride * height);
        writer.Write(0);
        writer.Write(54);
        writer.Write(40);
        writer.Write(width);
        writer.Write(height);
        writer.Write((short)1);
        writer.Write((short)24);
        writer.Write(0);
        writer.Write(stride * height);
        writer.Write(2835);
        writer.Write(2835);
        writer.Write(0);
        writer.Write(0);
        // Rows are written from the last y to the first, since a BMP with a positive height stores
        // its bottom row first.
        for (int y = height - 1; y >= 0; y--)
        {
            for (int x = 0; x < width; x++)
            {
                var c = color(x, y);
                // Each pixel is written blue, green, red, the byte order of 24-bit BMP.
                writer.Write(c.Blue);
                writer.Write(c.Green);
                writer.Write(c.Red);
            }
            // Zero bytes fill the row out to its stride.
            for (int i = width * 3; i < stride; i++)
            {
                writer.Write((byte)0);
            }
        }
    }

    /// <summary>
    /// A Motion-JPEG video of solid frames.
    /// </summary>
    public static void WriteVideo(string path, int frames, int width, int height, double fps, Func<int, CompositeColor> color)
    {
        var folder = Path.GetDirectoryName(path)!;
        // Opens a colour video writer with the MJPG codec at the given frame rate and size.
        using var writer = new VideoWriter(path, 0, VideoWriter.Fourcc('M', 'J', 'P', 'G'), fps, new System.Drawing.Size(width, height), true);
        for (int i = 0; i < frames; i++)
        {
            // Each frame goes through a BMP file next to the video. It is read back as a Mat,
            // written, and then deleted.
            var picture = Path.Combine(folder, $"frame{i}.bmp");
            WriteBmp(picture, width, height, (_, _) => color(i));
            using var mat = CvInvoke.Imread(picture);
            writer.Write(mat);
            File.Delete(picture);
        }
    }
}
