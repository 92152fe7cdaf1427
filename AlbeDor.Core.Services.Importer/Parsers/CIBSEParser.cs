using AlbeDor.CommonEntities.Drawable;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Global;
using AlbeDor.Mathematics;
using System;
using System.Collections.Generic;

namespace AlbeDor.Core.Services.Importer.Parsers
{
    internal class CIBSEParser : LumParser
    {
        /// <summary>
        /// Compared against the lower-cased extension in LuminariesConverter, so entries must be
        /// lower case.
        /// </summary>
        public static readonly string[] ValidExtensions = { ".cib", ".tml" };

        const string CIBSEString = "CIBSE";
        /// <summary>
        /// Sizes in the file are in meters; multiplying them keeps Geometry in millimeters while
        /// MetricSys is true.
        /// </summary>
        const int MetersToMillimeters = 1000;

        /// <summary>
        /// Per instance, so the dictionary is built once per parser; later AddDictionary calls return
        /// null and the base class must keep the first table.
        /// </summary>
        bool _isDictionaryLoaded = false;
        public override LumDescriptor Load(string[] lines)
        {
            // Set first so that a caller logging a failed load can name this parser even when Load
            // returns null.
            ParserName = CIBSEString;

            LumDescriptor lDescriptor = new LumDescriptor();
            lDescriptor.Geometry.MetricSys = true;
            // Starts false; only the DesignAttitude entry switches it on when that header line is
            // parsed.
            lDescriptor.Geometry.IsTilt = false;

            // Must run before the first ParseMeta call, since every header line is dispatched
            // through the table AddDictionary supplies.
            InitDictionary(); //for parsing

            //header strings, at least one photometry string and the last geometry string
            if (lines == null || lines.Length < 13)
                return null;

            // Each index is cast straight to StringNumbers, so the enum values are the zero-based
            // line numbers. Indices 6 and 7 have no named member.
            for (int i = 0; i <= 11; i++)
            {
                var stringToParse = lines[i].Trim();
                AddMetaString((StringNumbers)i, stringToParse, ref lDescriptor);
            }

            //loading of photometrics - 12 and later
            bool isSucceeded = LoadPhotometry(lines, ref lDescriptor, 12);

            // A null return here means the angle counts were missing or the file holds too few
            // values; the partly filled descriptor is discarded.
            if (!isSucceeded)
                return null;

            //last string in file is not in dictionary
            AddMetaString(StringNumbers.LuminousGeometry, lines[lines.Length - 1], ref lDescriptor); //ShapeNumbers

            // The last line is parsed after photometry because LoadPhotometry stops one line short
            // of the end.
            return lDescriptor;
        }

        internal override Dictionary<string, Action<LumDescriptor, string>> AddDictionary()
        {
            // A second call on the same instance returns null. Because the flag is per instance,
            // each new parser builds its own table.
            if (_isDictionaryLoaded)
                return null;

            _isDictionaryLoaded = true;

            // The keys are the names ParseMeta is called with; the composite entries further down
            // reuse the single-value entries. As an example, a Width token of 0.6 is stored as
            // 600.
            return new Dictionary<string, Action<LumDescriptor, string>>()
            {
                //Strings 1-9
                {"Standard",        (ld, x) => ld.Definition.Standard =     x                   },
                {"Lumcat",          (ld, x) => ld.Definition.Lumcat =       x                   },
                {"Luminaire",       (ld, x) => ld.Definition.Luminaire =    x                   },
                {"Lamp",            (ld, x) => ld.Definition.Lamp =         x                   },
                {"Other",           (ld, x) => ld.Definition.Other =        x                   },
                {"Test",            (ld, x) => ld.Definition.Test =         x.IndexOf(' ') < 0 ? x : x.Substring(0, x.IndexOf(' '))    },
                {"Testlab",         (ld, x) => ld.Definition.Testlab =      x.IndexOf(' ') < 0 ? string.Empty : x.Substring(x.IndexOf(' ')).Trim()},

                //DataString1
                {"LampNum",         (ld, x) => ld.Photometry.LampNum =      (int)LCMath.ParseFloat(x)         },
                {"PhotometryType",  (ld, x) => ld.Photometry.PhotometryType =(int)LCMath.ParseFloat(x)        },
                {"Width",           (ld, x) => ld.Geometry.Width =          LCMath.ParseFloat(x) * MetersToMillimeters},
                {"Length",          (ld, x) => ld.Geometry.Length =         LCMath.ParseFloat(x) * MetersToMillimeters},
                {"Height",          (ld, x) => ld.Geometry.Height =         LCMath.ParseFloat(x) * MetersToMillimeters},

                //DataString2
                {"BallastCoeff",    (ld, x) => ld.Photometry.BallastCoeff = LCMath.ParseFloat(x)        },
                {"FullPower",       (ld, x) => ld.Power =                   LCMath.ParseFloat(x)        },
                {"PowerWoltAmps",   (ld, x) => ld.Definition.PowerWoltAmps =LCMath.ParseFloat(x)        },

                //NumberOfAngles
                {"PolarCount",      (ld, x) => ld.Photometry.PolarCount =   int.Parse(x)                },
                {"AzimutCount",     (ld, x) => ld.Photometry.AzimutCount =  int.Parse(x)                },

                //"LuminousGeometry" 
                {"Shape",           (ld, x) => ld.Geometry.Shape =          (LumShapes)(byte)int.Parse(x)},
                {"LumAreaBase",     (ld, x) => ld.Geometry.LumAreaBase =    LCMath.ParseFloat(x)        },
                {"LumAreaSide",     (ld, x) => ld.Geometry.LumAreaSide =    LCMath.ParseFloat(x)        },
                {"LumAreaEnd",      (ld, x) => ld.Geometry.LumAreaEnd =     LCMath.ParseFloat(x)        },

                //DesignAttitude
                {"DesignAttitude",  (ld, x) =>
                {
                    // Every space-separated token becomes one tilt angle; for example, "0 15 30"
                    // gives TiltAnglesCount 3 and TiltAngles [0, 15, 30].
                    var numStrings = x.Split(new char[]{' '}, StringSplitOptions.RemoveEmptyEntries);
                    ld.Geometry.IsTilt = true;
                    ld.Geometry.TiltAnglesCount = numStrings.Length;
                    ld.Geometry.TiltAngles = new float[numStrings.Length];
                    for (int i = 0; i < ld.Geometry.TiltAngles.Length; i++)
                    {
                        ld.Geometry.TiltAngles[i] = LCMath.ParseFloat(numStrings[i]);
                    }
                } },

                // the following are composite lines (all in line with delimiter ' ')

                {"TestString",      (ld, x) =>
                {
                    // For "T123 Acme Lab", Test keeps "T123" (text before the first space) and
                    // Testlab gets "Acme Lab"; a line with no space gives an empty Testlab.
                    ParseMeta("Test",       x, ref ld); //you should not change order
                    ParseMeta("Testlab",    x, ref ld);
                } },

                {"DataString1",     (ld, x) =>
                {
                    // Tokens are taken by fixed position, so a line with fewer than five tokens
                    // throws IndexOutOfRangeException.
                    var numStrings = x.Split(new char[]{' '}, StringSplitOptions.RemoveEmptyEntries);
                    ParseMeta("LampNum",        numStrings[0], ref ld);
                    ParseMeta("PhotometryType", numStrings[1], ref ld);
                    ParseMeta("Width",          numStrings[2], ref ld);
                    ParseMeta("Length",         numStrings[3], ref ld);
                    ParseMeta("Height",         numStrings[4], ref ld);
                } },

                {"DataString2",     (ld, x) =>
                {
                    var numStrings = x.Split(new char[]{' '}, StringSplitOptions.RemoveEmptyEntries);
                    ParseMeta("BallastCoeff",   numStrings[0], ref ld);
                    ParseMeta("FullPower",      numStrings[1], ref ld);
                    ParseMeta("PowerWoltAmps",  numStrings[2], ref ld);
                } },

                {"NumberOfAngles",  (ld, x) =>
                {
                    // PolarCount and AzimutCount set here are what LoadPhotometry later checks and
                    // uses to size its arrays.
                    var numStrings = x.Split(new char[]{' '}, StringSplitOptions.RemoveEmptyEntries);
                    ParseMeta("PolarCount",         numStrings[0], ref ld);
                    ParseMeta("AzimutCount",        numStrings[1], ref ld);
                } },

                {"LuminousGeometry",(ld, x) =>
                {
                    var numStrings = x.Split(new char[]{' '}, StringSplitOptions.RemoveEmptyEntries);
                    // Shape goes through int and then byte before the LumShapes cast, so a value
                    // above 255 wraps.
                    ParseMeta("Shape",              numStrings[0], ref ld);
                    ParseMeta("LumAreaBase",        numStrings[1], ref ld);
                    ParseMeta("LumAreaSide",        numStrings[2], ref ld);
                    ParseMeta("LumAreaEnd",         numStrings[3], ref ld);
                } },
            };
        }

        /// <summary>
        /// ConvertToString turns the enum member into the key handed to ParseMeta, so member names
        /// must match keys of the dictionary.
        /// </summary>
        void AddMetaString(StringNumbers num, string stringToParse, ref LumDescriptor ld)
        {
            ParseMeta(Helper.ConvertToString(num), stringToParse, ref ld);
        }
        /// <summary>
        /// Reads tokens split on spaces or commas in one running sequence across lines. The counter
        /// fills each array in turn, and parseMode moves to the next array when that array is full.
        /// </summary>
        bool LoadPhotometry(IReadOnlyList<string> fileStrings, ref LumDescriptor ld, int firstPhotometryString)
        {
            //can be not filled by some reason, so let's check it before
            if (ld.Photometry.PolarCount < 1 || ld.Photometry.AzimutCount < 1)
                return false;

            //the declared table cannot be larger than the values present in the file
            long availableValues = 0;
            // Stops before the last line, which holds the luminous geometry rather than photometry
            // values.
            for (int lineNumber = firstPhotometryString; lineNumber < fileStrings.Count - 1; lineNumber++)
            {
                availableValues += fileStrings[lineNumber].Trim().Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Length;
            }

            // Widened to long so that large declared counts cannot overflow the product. The check
            // compares only the candela table size with all tokens counted, angle tokens included.
            if ((long)ld.Photometry.PolarCount * ld.Photometry.AzimutCount > availableValues)
                return false;

            ld.Photometry.PolarAngles = new float[ld.Photometry.PolarCount];
            ld.Photometry.AzimutAngles = new float[ld.Photometry.AzimutCount];
            // Indexed [azimuth, polar], matching the order in which AddPhotometricValue places the
            // candela values.
            ld.Photometry.Candels = new float[ld.Photometry.AzimutCount, ld.Photometry.PolarCount];

            int counter = 0;
            int parseMode = 0;

            for (int lineNumber = firstPhotometryString; lineNumber < fileStrings.Count - 1; lineNumber++)
            {
                var tokens = fileStrings[lineNumber].Trim().Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);

                foreach (var token in tokens)
                {
                    // A mode past Candels matches no case, so maxCount stays 0 and the mode
                    // advances after every such token.
                    int maxCount = 0;

                    switch ((PhotometryParseMode)(byte)parseMode)
                    {
                        case PhotometryParseMode.Polar:     maxCount = ld.Photometry.PolarCount; break;
                        case PhotometryParseMode.Azimut:    maxCount = ld.Photometry.AzimutCount; break;
                        case PhotometryParseMode.Candels:   maxCount = ld.Photometry.PolarCount * ld.Photometry.AzimutCount; break;
                    }

                    AddPhotometricValue(token, ref ld, counter, parseMode);
                    counter++;

                    if (counter >= maxCount)
                    {
                        counter = 0;
                        parseMode++;
                    }
                }
            }

            return true;
        }

        void AddPhotometricValue(string token, ref LumDescriptor ld, int counter, int parseMode)
        {
            switch ((PhotometryParseMode)(byte)parseMode)
            {
                case PhotometryParseMode.Polar:
                    ld.Photometry.PolarAngles[counter] = LCMath.ParseFloat(token);
                    break;

                case PhotometryParseMode.Azimut:
                    ld.Photometry.AzimutAngles[counter] = LCMath.ParseFloat(token);
                    break;

                case PhotometryParseMode.Candels:
                    // With PolarCount 3, counter 4 gives azimuth index 1 and polar index 1; each
                    // run of PolarCount values therefore belongs to one azimuth.
                    var azimuthIndex = counter / ld.Photometry.PolarCount;
                    var polarIndex = counter % ld.Photometry.PolarCount;

                    ld.Photometry.Candels[azimuthIndex, polarIndex] = LCMath.ParseFloat(token);

                    //count of lamps to calculate photometry for one lamp
                    if (ld.Photometry.LampNum > 1)
                    {
                        // With LampNum 2, a stored value of 150 becomes 300. A LampNum of 0 or 1
                        // leaves values unchanged.
                        ld.Photometry.Candels[azimuthIndex, polarIndex] *= ld.Photometry.LampNum;
                    }
                    break;
            }
        }
        /// <summary>
        /// LuminousGeometry is not a line index; Load passes the last line for it separately.
        /// </summary>
        private enum StringNumbers : int
        {
            Standard = 0,       //string 1
            TestString = 1,     //string 2
            Lumcat = 2,
            Luminaire = 3,
            Lamp = 4,
            Other = 5,          //string 6

            DataString1 = 8,    //string 9
            DataString2 = 9,         //string 10
            DesignAttitude = 10,
            NumberOfAngles = 11,

            LuminousGeometry = -1  // shape and luminous areas, last string
        }

        private enum GeometryNumbers : byte
        {
            /// <summary>
            /// Token positions within DataString1, matching the indices its dictionary entry reads.
            /// </summary>
            LampNum = 0,            //string9 - string10
            PhotometryType = 1,     //int
            Width = 2,
            Length = 3,
            Height = 4
        }

        private enum PowerNumbers : byte
        {
            BallastCoeff = 0,
            FullPower = 1,          //VT lamp wattage
            PowerWoltAmps = 2       //VA lamp wattage
        }

        private enum ShapeNumbers : byte
        {
            Shape = 0,
            LumAreaBase = 1,
            LumAreaSide = 2,
            LumAreaEnd = 3
        }

        /// <summary>
        /// The values give the order of the blocks in the file; LoadPhotometry steps through them
        /// by incrementing an int and casting it.
        /// </summary>
        private enum PhotometryParseMode: byte
        {
            Polar = 0,
            Azimut = 1,
            Candels = 2,
        }
    }
}
