using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using AlbeDor.CommonEntities.Drawable;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Mathematics;

namespace AlbeDor.Core.Services.Importer.Parsers;

/// <summary>
/// Parses IES photometric text files into a LumDescriptor. Sections are read in file order: header
/// keywords, TILT, two geometry lines, then the angle and candela tables.
/// </summary>
public class IESParser : LumParser
{
    public IESParser() { }
    public static readonly string[] ValidExtensions = {".ies"};

    private bool _isDictionaryLoaded;
    private string _lastParameter = string.Empty;
    private readonly char[] _splitSeparator = new char[] { ' ', ',', '\t' };

    private const string IESString = "IES";
    private const string Iesna86 = "IESNA86";

    public override LumDescriptor Load(string[] lines)
    {
        ParserName = IESString;
        var ld = new LumDescriptor();
        InitDictionary();
        var firstGeometryString = LoadMetainfo(lines, ref ld);
        // LoadMetainfo returns Int32.MaxValue when no TILT line is found, so a file without TILT
        // is rejected here.
        if (firstGeometryString <= 0 || firstGeometryString >= lines.Length) return null;
        var firstPhotometryString = LoadGeometry(lines, ref ld, firstGeometryString);
        DefineShape(ref ld);
        // LoadGeometry returns -1 when the file ends before both geometry lines are read. That
        // case is rejected here, after DefineShape has already run.
        if (firstPhotometryString <= 0 || firstPhotometryString >= lines.Length) return null;
        return !LoadPhotometry(lines, ref ld, firstPhotometryString) ? null : ld;
    }

    internal override Dictionary<string, Action<LumDescriptor, string>> AddDictionary()
    {
        // Only the first call on this instance builds its keyword table. Every later call returns
        // null.
        if (_isDictionaryLoaded) return null;
        var dict = new Dictionary<string, Action<LumDescriptor, string>>();
        dict.Add("TEST", (ld, x) => {ld.Definition.Test += x;}); // test report number
        dict.Add("MANUFAC", (ld, x) => {ld.Manufacturer += x;}); // luminaire manufacturer
        dict.Add("LUMCAT", (ld, x) => {ld.Definition.Lumcat += x;}); // luminaire catalog number
        dict.Add("LUMINAIRE", (ld, x) => {ld.Definition.Luminaire += x;}); // luminaire description
        dict.Add("LAMPCAT", (ld, x) => {ld.Definition.Lampcat += x;}); // lamp catalog number
        dict.Add("LAMP", (ld, x) => {ld.Definition.Lamp += x;}); // lamp description
        dict.Add("TESTLAB", (ld, x) => {ld.Definition.Testlab += x;}); // issuing testing lab & location
        dict.Add("OTHER", (ld, x) => {ld.Definition.Other += x;}); // other info
        dict.Add("DISTRIBUTION", (ld, x) => {ld.Photometry.Distribution += x;}); // distribution description
        dict.Add("SEARCH", (ld, x) => {ld.Definition.Search += x;}); // luminaire search key
        dict.Add("DATE", (ld, x) => {ld.Definition.Date += x;}); // information date
        // DATE, DATA and ISSUEDATE all append to the same Date field, so several of them in one
        // file are concatenated.
        dict.Add("DATA", (ld, x) => {ld.Definition.Date += x;}); // information date
        dict.Add("ISSUEDATE", (ld, x) => {ld.Definition.Date += x;}); // information date
        dict.Add("BALAST", (ld, x) => {ld.Photometry.Ballast += x;}); // ballast used in test
        dict.Add("BALASTCAT", (ld, x) => {ld.Photometry.BallastCategory += x;}); // ballast catalog number
        dict.Add("MAINCAT", (ld, x) => {ld.Definition.MainCategory += x;}); // luminaire main category
        dict.Add("FLASHAREA", (ld, x) => {ld.Photometry.FlashArea += x;}); // area of flash area
        dict.Add("COLORCONSTANT", (ld, x) => {ld.Photometry.ColorConstant += x;}); // multiplier of other coefficients
        // This assignment replaces LightFlux rather than appending to it. A positive flux in the
        // first geometry line overwrites it again later.
        dict.Add("_ABSOLUTELUMENS", (ld, x) => {ld.LightFlux = LCMath.ParseFloat(x);}); // more precise luminous flux value
        // MORE continues the last non-MORE keyword with a leading space. For example, "[LAMP] A"
        // then "[MORE] B" gives Lamp "A B".
        dict.Add("MORE", (ld, x) => {AddToMetainfo(_lastParameter, " "+x, ref ld);}); // info continuation
        // near field section
        dict.Add("NEARFIELD", (ld, x) =>
        {
            ld.Photometry.IsNearField = true;
            // Exactly three diameters are expected, separated by spaces or commas.
            var diameters = x.Split(new [] {' ', ','}, StringSplitOptions.RemoveEmptyEntries);
            ld.Photometry.D1 = LCMath.ParseFloat(diameters[0]);
            ld.Photometry.D2 = LCMath.ParseFloat(diameters[1]);
            ld.Photometry.D3 = LCMath.ParseFloat(diameters[2]);
        });
        
        _isDictionaryLoaded = true;
        return dict;
    }

    private int LoadMetainfo(IReadOnlyList<string> fileStrings, ref LumDescriptor ld)
    {
        int firstGeometryString = Int32.MaxValue;
        // The name is everything between the first '[' and the last ']', and the value must be
        // non-empty. A bare "[TAG]" line is not matched.
        var parameterReg = new Regex(@"\[(?<name>.+)\](?<val>.+)", RegexOptions.Compiled);
        
        // important information is only at beginning of file
        for (var i = 0; i < Math.Min(fileStrings.Count, firstGeometryString); i++)
        {
            var trimmed = fileStrings[i].Trim();
            
            // standard info
            if (i == 0)
            {
                // Line 0 decides the standard. For headers without an "IESNA" prefix it also
                // consumes lines 0 to 5 as fixed fields.
                AddStandard(fileStrings, ref ld);
                continue;
            }

            if (trimmed.Length < 1) continue;
            
            // situation when string has searched pattern
            if (parameterReg.IsMatch(trimmed))
            {
                var match = parameterReg.Match(trimmed);
                // searching parameter type
                string parameterName = match.Groups["name"].Value;
                string parameterValue = match.Groups["val"].Value;
                
                AddToMetainfo(parameterName, parameterValue, ref ld);

                // MORE is excluded so that consecutive MORE lines all extend the same keyword.
                if (parameterName != "MORE") _lastParameter = parameterName; // used to parse MORE tag
            }
            // situation when there is no tag in IES "[TAG]" found
            else if (trimmed.Length > 4 && trimmed.Substring(0,4) == "TILT")
            {
                firstGeometryString = ChooseTiltType(fileStrings, ref ld, i);
            }
        }
        
        return firstGeometryString;
    }

    private void AddStandard(IReadOnlyList<string> fileStrings, ref LumDescriptor ld)
    {
        // if there is standard name - add it to LumDesrciptor. PhotometryData otherwise.
        if (fileStrings[0].StartsWith("IESNA", StringComparison.Ordinal))
        {
            ld.Definition.Standard = fileStrings[0].Trim();
            return;
        }
            
        ld.Definition.Standard = Iesna86;
        // In IESNA86 headers the first six lines are positional. The Standard86Numbers order maps
        // line j to keys TEST, MANUFAC, LUMCAT, LUMINAIRE, LAMPCAT and LAMP.
        for (int j = 0; j < 6; j++)
        {
            var str = fileStrings[j].Trim();
            var numberType = (Standard86Numbers)j;
                        
            AddToMetainfo($"{numberType}", str, ref ld);
        }
    }

    private void AddToMetainfo(string parameterName, string parameterValue, ref LumDescriptor ld)
    {
        ParseMeta(parameterName, parameterValue, ref ld);
    }
    
    private int ChooseTiltType(IReadOnlyList<string> fileStrings, ref LumDescriptor ld, int tiltStringNumber)
    {
        // Skips "TILT" plus one separator character, so "TILT=NONE" yields "NONE".
        var tiltType = fileStrings[tiltStringNumber].Substring(5);
        if (tiltType == "NONE")
        {
            return tiltStringNumber + 1;
        }
                
        ld.Geometry.IsTilt = true;
        int firstGeometryString;
        
        // initialize list of strings
        var tiltInfo = new List<string>();
        if (tiltType == "INCLUDE")
        {
            // add 4 lines after as tilt info strings
            firstGeometryString = tiltStringNumber + 5;
            for (var j = tiltStringNumber + 1; j < firstGeometryString; j++)
            {
                tiltInfo.Add(fileStrings[j]);
            }
        }
        else
        {
            // Any other TILT value keeps IsTilt set but loads no tilt table. Geometry starts on
            // the next line.
            return tiltStringNumber + 1;
        }

        LoadTilt(tiltInfo, ref ld);

        return firstGeometryString;
    }
    
    private static void LoadTilt(IReadOnlyList<string> tiltInfo, ref LumDescriptor ld)
    {
        for (int j = 0; j < 4; j++)
        {
            var line = tiltInfo[j].Trim();
            string[] values = Array.Empty<string>();

            // Only the angle and multiplier lines are split, using single spaces. Each list must
            // therefore fit on one line.
            if (j > 1) values = line.Split(' ');
            
            var numberType = (TiltParseMode)j;

            switch (numberType)
            {
                // tilt -1-rotation angle
                case TiltParseMode.Orientation:
                    ld.Geometry.TiltOrientation = int.Parse(line);
                    break;
                // tilt - 2-numbers of angle and corresponding multiplier pairs
                case TiltParseMode.Count:
                    var tiltCount = int.Parse(line);
                    // every angle and multiplier has to be listed on the following lines
                    if (tiltCount > tiltInfo[2].Trim().Split(' ').Length ||
                        tiltCount > tiltInfo[3].Trim().Split(' ').Length)
                        throw new FormatException("Tilt count exceeds the number of listed values.");
                    ld.Geometry.TiltAnglesCount = tiltCount;
                    ld.Geometry.TiltAngles = new float[ld.Geometry.TiltAnglesCount];
                    ld.Geometry.TiltMultipliers = new float[ld.Geometry.TiltAnglesCount];
                    break;
                // tilt - 3-angles
                case TiltParseMode.Angles:
                    for (var k = 0; k < ld.Geometry.TiltAnglesCount; k++)
                        ld.Geometry.TiltAngles[k] = LCMath.ParseFloat(values[k]);
                    break;
                // tilt - 4-multipliers
                case TiltParseMode.Multipliers:
                    for (var k = 0; k < ld.Geometry.TiltAnglesCount; k++)
                        ld.Geometry.TiltMultipliers[k] = LCMath.ParseFloat(values[k]);
                    break;
            }
        }
    }

    private int LoadGeometry(IReadOnlyList<string> fileStrings, ref LumDescriptor ld, int firstGeometryString)
    {
        // Placeholder value; it is set properly once the first geometry line has been collected.
        int secondGeometryString = firstGeometryString + 1;
        for (int i = firstGeometryString; i < fileStrings.Count; i++)
        {
            var trimmed = fileStrings[i].Trim();
            
            // empty strings are ignored
            if (trimmed.Length < 1)
            {
                // Shifting the start past blank lines makes the first non-empty line count as the
                // first geometry line.
                firstGeometryString++;
                continue;
            }
            
            // first geometry and lumen string param tokens
            if (i == firstGeometryString)
            {
                // The ten values may span several lines. The index i is advanced to the last line
                // consumed, so the second group starts on the line after it.
                string[] tokens = CollectTokens(fileStrings, 10, ref i);
                secondGeometryString = i + 1;

                LoadGeometryTokens(tokens, ref ld, true);
            }
            // second geometry and lumen string param tokens
            else if (i == secondGeometryString)
            {
                // Three values: ballast factor, version token and input watts.
                string[] tokens = CollectTokens(fileStrings, 3, ref i);
                
                LoadGeometryTokens(tokens, ref ld, false);

                // return number of string where next section starts
                return i + 1;
            }
        }

        // in case reader reached EOF
        return -1;
    }

    private string[] CollectTokens(IReadOnlyList<string> fileStrings, int tokensNeeded, ref int lastStringNum)
    {
        // collecting strings between [TAGS] to one for convenient reading of lumen tokens in IES file
        string collectString = fileStrings[lastStringNum].Trim();
        
        string[] tokens = collectString.Split(new [] {' '}, StringSplitOptions.RemoveEmptyEntries);

        // Lines are appended until enough tokens exist. Extra tokens on the last line are kept but
        // unused.
        while (tokens.Length < tokensNeeded)
        {
            collectString += " " + fileStrings[++lastStringNum].Trim();
            
            tokens = collectString.Split(new [] {' ', '\n'}, StringSplitOptions.RemoveEmptyEntries);
        }

        return tokens;
    }

    private void LoadGeometryTokens(IReadOnlyList<string> tokens, ref LumDescriptor ld, bool isFirstGeoString)
    {
        // first table - lumens
        if (isFirstGeoString)
        {
            // Token positions follow the GeometryNumbers order.
            ld.Photometry.LampNum = (int)LCMath.ParseFloat(tokens[(byte)GeometryNumbers.LampNum]);
            // if lamp emits light (no dimm or off option) then replace value (which can be default
            // light struct value or from metainfo) with value from geometry section
            var flux = LCMath.ParseFloat(tokens[(byte)GeometryNumbers.Flux]);
            // Only a positive flux replaces the current value. Zero or negative values keep the
            // one from the header keywords or the default.
            if (flux > 0)
                ld.LightFlux = flux;
            ld.Photometry.Multiplier = LCMath.ParseFloat(tokens[(byte)GeometryNumbers.Multiplier]);
            ld.Photometry.PolarCount = (int)LCMath.ParseFloat(tokens[(byte)GeometryNumbers.PolarCount]);
            ld.Photometry.AzimutCount = (int)LCMath.ParseFloat(tokens[(byte)GeometryNumbers.AzimutCount]);
            ld.Photometry.PhotometryType = (int)LCMath.ParseFloat(tokens[(byte)GeometryNumbers.PhotometryType]);
            // units type 2 means meters, feet otherwise
            ld.Geometry.MetricSys = int.Parse(tokens[(byte)GeometryNumbers.MetricSys]) == 2;
            
            // Feet are converted to meters, for example 2 ft × 0.3048 = 0.6096 m. Any unit code
            // other than 2 is treated as feet.
            var lengthMultiplier = ld.Geometry.MetricSys ? 1f : 0.3048f;
                
            ld.Geometry.Width = LCMath.ParseFloat(tokens[(byte)GeometryNumbers.Width]) * lengthMultiplier;
            ld.Geometry.Length = LCMath.ParseFloat(tokens[(byte)GeometryNumbers.Length]) * lengthMultiplier;
            ld.Geometry.Height = LCMath.ParseFloat(tokens[(byte)GeometryNumbers.Height]) * lengthMultiplier;
        }
        // second table - ballast and power
        else
        {
            ld.Photometry.BallastCoeff = LCMath.ParseFloat(tokens[(byte)BallastPowerNumbers.BallastCoeff]);
            ld.Definition.Version = tokens[(byte)BallastPowerNumbers.Version];
            ld.Power = LCMath.ParseFloat(tokens[(byte)BallastPowerNumbers.FullPower]);
        }
    }

    // more info: IESNA-LM 31.09 spicification - section 7.12.2.3
    private void DefineShape(ref LumDescriptor ld)
    {
        // ReSharper disable InconsistentNaming
        const float EPS = 0.000001f;
        // ReSharper restore InconsistentNaming
        
        ld.Geometry.Shape = LumShapes.RectangularBox;

        // if all dimensions are equal to 0 shape is undefined
        if (Math.Abs(ld.Geometry.Width) < EPS && Math.Abs(ld.Geometry.Length) < EPS && Math.Abs(ld.Geometry.Height) < EPS)
        {
            ld.Geometry.Shape = LumShapes.Unknown;
            return;
        }
        
        // if length is equal 0 and h >= 0, then point shape only available
        if (Math.Abs(ld.Geometry.Length) < EPS && ld.Geometry.Height > -EPS)
        {
            // A zero length with non-negative height is a point, whatever the width is.
            ld.Geometry.Shape = LumShapes.Point;
            return;
        }

        // if dimm - 3 < 0 then bulb shape should be prepared according to
        // conditional dimm - 1 and dimm - 2 values
        if (ld.Geometry.Height < -EPS)
        {
            // when 1st is below zero and 2nd is equal to 0
            if (ld.Geometry.Width < -EPS && Math.Abs(ld.Geometry.Length) < EPS)
            {
                // Negative width, zero length and negative height describe a vertical cylinder.
                ld.Geometry.Shape = LumShapes.VerticalCylinder;
            }
            // when 1st or 2nd is equal to 0
            else if (Math.Abs(ld.Geometry.Width) < EPS || Math.Abs(ld.Geometry.Length) < EPS)
            {
                ld.Geometry.Shape = LumShapes.Sphere;
            }
            // default case
            else
            {
                ld.Geometry.Shape = LumShapes.RectangularBox;
            }
        }
        // if dimm-3 > 0 then shape type defines exactly
        else if (ld.Geometry.Height > EPS)
        {
            // 1. any dimensions is grater then 0 - rectangle shape (default value after
            // shape defining began)
            // 2. if dimm-1 < 0 or dimm-2 < 0 - elipse shape
            // NOTE: if dimm-1 = 0 or dimm-2 = 0 then rectangle shape is right value for beginnig
            if (ld.Geometry.Width < -EPS || ld.Geometry.Length < -EPS)
            {
                // Positive height with a negative width or length gives an ellipse. Otherwise the
                // rectangle set earlier stays.
                ld.Geometry.Shape = LumShapes.EllipticDisk;
            }
        }

        
    }

    private bool LoadPhotometry(IReadOnlyList<string> fileStrings, ref LumDescriptor ld, int firstPhotometryString)
    {
        // no sense to continue if there is not enough data
        if (ld.Photometry.PolarCount < 1 || ld.Photometry.AzimutCount < 1)
            return false;

        // The counts use long so that a huge PolarCount × AzimutCount cannot overflow. For
        // example, 37 polar and 5 azimuth angles need 37 + 5 + 185 = 227 values.
        long availableValues = fileStrings.Skip(firstPhotometryString)
            .Sum(s => (long)s.Split(_splitSeparator, StringSplitOptions.RemoveEmptyEntries).Length);
        long neededValues = (long)ld.Photometry.PolarCount + ld.Photometry.AzimutCount +
                            (long)ld.Photometry.PolarCount * ld.Photometry.AzimutCount;
        if (neededValues > availableValues)
            return false;
        
        ld.Photometry.PolarAngles = new float[ld.Photometry.PolarCount];
        ld.Photometry.AzimutAngles = new float[ld.Photometry.AzimutCount];
        // Candels is indexed [azimuth, polar], matching the file order in which all polar values
        // are listed for one azimuth before the next.
        ld.Photometry.Candels = new float[ld.Photometry.AzimutCount, ld.Photometry.PolarCount];
        
        int counter = 0;
        // polar/azimut/candels
        int switchCounter = 0;
        for (int i = firstPhotometryString; i < fileStrings.Count; i++)
        {
            var tokens = fileStrings[i].Split(_splitSeparator,
                StringSplitOptions.RemoveEmptyEntries);
            // The section limit is set from the mode at the start of each line, and again when a
            // section ends within the line.
            int maxCounter = 0;

            // to be able to use enums
            var enumSwitchCounter = (PhotometryParseMode)switchCounter;
        
            // define data type max size
            switch (enumSwitchCounter)
            {
                case PhotometryParseMode.Polar:
                    maxCounter = ld.Photometry.PolarCount;
                    break;
                case PhotometryParseMode.Azimut:
                    maxCounter = ld.Photometry.AzimutCount;
                    break;
                case PhotometryParseMode.Candels:
                    maxCounter = ld.Photometry.PolarCount * ld.Photometry.AzimutCount;
                    break;
            }
            
            // parse tokens
            foreach (var token in tokens)
            {
                AddPhotometricValue(token, ref ld, counter, switchCounter);
                
                // number of in token data is one of the needed to catch whole photmetric matrix
                counter++;
                
                // default max counter overload
                if (counter >= maxCounter)
                {
                    // default sequence: counter - which data type counts,
                    // switchCounter - which data type started to count
                    counter = 0;
                    switchCounter++;
                    maxCounter = switchCounter == (int)PhotometryParseMode.Azimut
                        ? ld.Photometry.AzimutCount
                        : ld.Photometry.PolarCount * ld.Photometry.AzimutCount;
                }
            }
        }
        return true;
    }
    
    private static void AddPhotometricValue(string token, ref LumDescriptor ld, int counter, int parseMode)
    {
        switch ((PhotometryParseMode)parseMode)
        {
            case PhotometryParseMode.Polar:
                ld.Photometry.PolarAngles[counter] = LCMath.ParseFloat(token);
                break;
            case PhotometryParseMode.Azimut:
                ld.Photometry.AzimutAngles[counter] = LCMath.ParseFloat(token);
                break;
            case PhotometryParseMode.Candels:
                // Counter is the flat candela index. For example, with 37 polar angles, counter 40
                // gives azimuth 1 and polar 3.
                var azimuthIndex = counter / ld.Photometry.PolarCount;
                var polarIndex = counter % ld.Photometry.PolarCount;

                // The file's candela multiplier is applied to intensities only, not to the angles.
                ld.Photometry.Candels[azimuthIndex, polarIndex] = LCMath.ParseFloat(token) *
                                                                       ld.Photometry.Multiplier;
                break;
        }
    }

    /// <summary>
    /// The member order is the line order of the six-line IESNA86 header. Do not reorder it.
    /// </summary>
    private enum Standard86Numbers : byte
    {
        TEST = 0,
        MANUFAC,
        LUMCAT,
        LUMINAIRE,
        LAMPCAT,
        LAMP,
    }

    private enum TiltParseMode : byte
    {
        Orientation = 0,
        Count,
        Angles,
        Multipliers
    }
    
    /// <summary>
    /// The member values are token positions in the first geometry group, so the order must match
    /// the file layout.
    /// </summary>
    private enum GeometryNumbers : byte
    {
        LampNum = 0,
        Flux,
        Multiplier,
        PolarCount,
        AzimutCount,
        PhotometryType,
        MetricSys,
        Width,
        Length,
        Height
    }
    
    private enum BallastPowerNumbers : byte
    {
        BallastCoeff = 0,
        Version,
        FullPower
    }

    /// <summary>
    /// The values are also used as a running section counter in LoadPhotometry. The order must
    /// remain polar, azimuth, candela.
    /// </summary>
    private enum PhotometryParseMode : byte
    {
        Polar = 0,
        Azimut,
        Candels
    }

}
