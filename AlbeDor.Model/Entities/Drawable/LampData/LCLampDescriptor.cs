/*
 * Groups a lamp's descriptive data and converts its color list to and from a space-separated
 * string.
 */
using AlbeDor.CommonEntities.Color;
using NLog;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.Model.Entities.Drawable.LampData;

public class LCLampDescriptor
{
    #region Fields
    private static readonly Logger _logger = NLog.LogManager.GetCurrentClassLogger();

    // Methods
    public LCLampDescriptor()
    {
        AddressMapInfo = new AddressMapInfo();
        Colors = new List<LampColor>();
    }

    public Vendor Vendor { get; set; }
    public Optical Optical { get; set; }
    public AddressMapInfo AddressMapInfo {get; set; }
    public List<LampColor> Colors { get; set; }
    public string GetColors()
    {
        if(Colors == null)
        {
            // A null list renders as an empty string instead of throwing.
            return string.Empty;
        }

        return string.Join(" ", Colors.Select(x => x.ToString()));
    }

    public void ParseColorSets(string colors)
    {
        var parsedColors = new List<LampColor>();

        // Null input is logged, and Colors becomes a new empty list, replacing any previous
        // colors.
        if (colors == null)
        {
            _logger.Info("colors null");
        }
        else
        {
            // Splits on single spaces only, so consecutive spaces produce empty bands that are
            // still passed to LampColor.
            foreach (string band in colors?.Split(' '))
            {
                var lampColor = new LampColor(band);
                parsedColors.Add(lampColor);
            }
        }

        Colors = parsedColors;
    }

    public Electric Electric { get; set; }
    public LampApplication LampApplication { get; set; }
    public PhysicalParams PhysicalParams { get; set; }
    #endregion
}
