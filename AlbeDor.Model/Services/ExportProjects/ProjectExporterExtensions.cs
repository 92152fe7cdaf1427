/*
 * Converts colours into byte channels for export and into controller-library types. GetBytes
 * flattens a frame into red, green and blue triples, taken projection by projection and point by
 * point. The two GetColorBytes overloads emit one byte per lamp channel, chosen by colour code,
 * with 0 for codes they do not match. The remaining methods translate colour codes and colours
 * into the controller library's types.
 */
using System.Collections.ObjectModel;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.ExportProjects.DmxStream;
using ColorCodes = Talneto.ControlX.Entities.CompositeColors.ColorCodes;
using CompositeColor = AlbeDor.CommonEntities.Color.CompositeColor;

namespace AlbeDor.Model.Services.ExportProjects;

public static class ProjectExporterExtensions
{
    private const int AviColorsSize = 3;

    public static byte[] GetBytes(this ScenarioFrame frame)
    {
        List<byte> result = new List<byte>();
        ReadOnlyDictionary<IntPoint, CompositeColor> colors = frame.Colors;

        foreach (LampProjection lampProjection in frame.LampProjections)
        {
            // A null projection is skipped and adds no bytes.
            if (lampProjection != null)
            {
                foreach (var intPoint in lampProjection.Points)
                {
                    // The ReadOnlyDictionary indexer throws KeyNotFoundException if a projection
                    // point has no colour in the frame.
                    CompositeColor color = colors[intPoint];
                    // Each point adds three bytes in R, G, B order, so a projection with 5 points
                    // adds 15 bytes.
                    result.Add(color.Red);
                    result.Add(color.Green);
                    result.Add(color.Blue);
                }
            }
        }

        return result.ToArray();
    }

    public static byte[] GetColorBytes(this CompositeColor color, LCLamp lamp)
    {
        // There is one byte per descriptor colour, in descriptor order. All three white
        // temperatures read the single White value.
        byte[] result = new byte[lamp.LampDescriptor.Colors.Count];
        for (int i = 0; i < lamp.LampDescriptor.Colors.Count; i++)
        {
            result[i] = lamp.LampDescriptor.Colors[i].ColorCode switch
            {
                AlbeDor.CommonEntities.Color.ColorCodes.Red => color.Red,
                AlbeDor.CommonEntities.Color.ColorCodes.Green => color.Green,
                AlbeDor.CommonEntities.Color.ColorCodes.Blue => color.Blue,
                AlbeDor.CommonEntities.Color.ColorCodes.Amber => color.Amber,
                AlbeDor.CommonEntities.Color.ColorCodes.White4000 or AlbeDor.CommonEntities.Color.ColorCodes.White3000 or AlbeDor.CommonEntities.Color.ColorCodes.White5000 => color.White,
                _ => 0
            };
        }

        return result;
    }

    public static byte[] GetColorBytes(this CompositeColor color, ColorCodes[] colors)
    {
        // For codes [Blue, Red, WarmWhite] the result is [color.Blue, color.Red, color.White].
        byte[] result = new byte[colors.Length];
        for (int i = 0; i < colors.Length; i++)
        {
            result[i] = colors[i] switch
            {
                ColorCodes.Red => color.Red,
                ColorCodes.Green => color.Green,
                ColorCodes.Blue => color.Blue,
                ColorCodes.Amber => color.Amber,
                ColorCodes.White or ColorCodes.WarmWhite or ColorCodes.ColdWhite => color.White,
                _ => 0
            };
        }

        return result;
    }

    /// <summary>
    /// Maps by name, as the two enums number their codes differently. A channel the controller has
    /// no colour for keeps its place and gets 0 from GetColorBytes.
    /// </summary>
    public static ColorCodes ToLightPlayerColorCode(this AlbeDor.CommonEntities.Color.ColorCodes code)
    {
        // Input codes outside the seven listed cases become -1 cast to the target enum instead of
        // throwing.
        return code switch
        {
            AlbeDor.CommonEntities.Color.ColorCodes.Red => ColorCodes.Red,
            AlbeDor.CommonEntities.Color.ColorCodes.Green => ColorCodes.Green,
            AlbeDor.CommonEntities.Color.ColorCodes.Blue => ColorCodes.Blue,
            AlbeDor.CommonEntities.Color.ColorCodes.Amber => ColorCodes.Amber,
            AlbeDor.CommonEntities.Color.ColorCodes.White4000 => ColorCodes.White,
            AlbeDor.CommonEntities.Color.ColorCodes.White3000 => ColorCodes.WarmWhite,
            AlbeDor.CommonEntities.Color.ColorCodes.White5000 => ColorCodes.ColdWhite,
            _ => (ColorCodes)(-1)
        };
    }

    public static Talneto.ControlX.Entities.CompositeColors.CompositeColor ToLightPlayerColor(this CompositeColor color)
    {
        // Values are passed in red, green, blue, amber, white order.
        return new Talneto.ControlX.Entities.CompositeColors.CompositeColor(color.Red, color.Green, color.Blue, color.Amber, color.White);
    }
}
