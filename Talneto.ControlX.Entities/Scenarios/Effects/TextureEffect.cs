namespace Talneto.ControlX.Entities.Scenarios.Effects;

using System;
using System.IO;
using Utils;
using CompositeColors;

/// <summary>
/// Shows a picture on the raster, one texel per raster cell, tiled where it is smaller than the
/// raster. The picture scrolls Speed times over Duration in the direction of Angle, and with
/// IsFloatingAngle that direction turns a full circle over Duration. A stretched picture was
/// already resized to the raster by the export.
/// </summary>
public class TextureEffect : Effect
{
    public int Speed { get; set; }

    public int Angle { get; set; }

    public bool IsStretched { get; set; }

    public bool IsFloatingAngle { get; set; }

    /// <summary>
    /// File name of the .texture file in the project's Textures folder.
    /// </summary>
    public string FullFilePath { get; set; } = string.Empty;

    /// <summary>
    /// Pixels row by row as 0x00RRGGBB, TextureWidth * TextureHeight of them.
    /// </summary>
    public uint[] TextureBuffer { get; set; } = [];

    public int TextureWidth { get; set; }

    public int TextureHeight { get; set; }

    /// <summary>
    /// Reads FullFilePath from the folder: Int32 width, Int32 height, then width * height UInt32
    /// pixels, all little-endian. A missing file, or one whose sizes do not fit its length (the
    /// export writes 0 x 0 for a picture it could not read), leaves the texture empty, and the
    /// effect then gives no frame.
    /// </summary>
    public void InitTextureBufferFromFile(string directory)
    {
        var filename = Path.Combine(directory, FullFilePath);
        if (string.IsNullOrEmpty(FullFilePath) || !File.Exists(filename))
            return;

        using var reader = new BinaryReader(File.OpenRead(filename));
        var width = reader.ReadInt32();
        var height = reader.ReadInt32();
        if (width <= 0 || height <= 0 || (long)width * height * 4 > reader.BaseStream.Length - 8)
            return;
        var buffer = new uint[width * height];
        for (int i = 0; i < buffer.Length; i++)
            buffer[i] = reader.ReadUInt32();

        TextureWidth = width;
        TextureHeight = height;
        TextureBuffer = buffer;
    }

    protected override bool DoGetFrame(long tick, out ScenarioFrame frame, float riseOrFadeLevel)
    {
        frame = null;
        if (TextureWidth <= 0 || TextureHeight <= 0 || TextureBuffer.Length < TextureWidth * TextureHeight)
            return false;
        frame = GetScenarioFrame();
        if (frame is null)
            return false;

        var progress = Duration > 0 ? (float)tick / Duration : 0f;
        var angle = IsFloatingAngle ? Angle + progress * 360f : Angle;
        // Scrolled distance in texture sizes: Speed 2 moves the picture twice across over Duration.
        var distance = progress * Speed;
        var offsetX = (int)MathF.Round(MathF.Cos(LCMath.ToRadians(angle)) * distance * TextureWidth);
        var offsetY = (int)MathF.Round(-MathF.Sin(LCMath.ToRadians(angle)) * distance * TextureHeight);
        var level = GetLevelByRiseAndFade(tick) * riseOrFadeLevel;

        foreach (var p in Raster.Projection)
        {
            var i = 0;
            var colors = frame.ColorsByLamp[p.Key].AsSpan();
            foreach (var point in p.Value)
            {
                var x = Wrap(point.X - offsetX, TextureWidth);
                var y = Wrap(point.Y - offsetY, TextureHeight);
                var texel = TextureBuffer[y * TextureWidth + x];
                var color = new CompositeColor((byte)(texel >> 16), (byte)(texel >> 8), (byte)texel);
                if (!LCMath.NearEqual(level, 1f))
                    color.Multiply(level);
                colors[i++] = color;
            }
        }

        return true;
    }

    private static int Wrap(int value, int size)
    {
        var result = value % size;
        return result < 0 ? result + size : result;
    }
}
