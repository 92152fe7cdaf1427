using System;
using System.Collections.Generic;
using AlbeDor.Mathematics;
using AlbeDor.CommonEntities.Drawable;
using AlbeDor.CommonEntities.Enums;


namespace AlbeDor.Core.Services.Importer.Parsers
{
    internal class LDTParser : LumParser
    {
        /// <summary>
        /// Lowercase with a leading dot, the form IsValidExtension compares against after
        /// lowercasing the path's extension.
        /// </summary>
        public static readonly string[] ValidExtensions = { ".ldt", ".exl" };

        /// <summary>
        /// Member values are the symmetry codes 0 to 4, compared with Definition.SymmetryType in
        /// AddNumberStrings and AddSymmetry; any other code leaves the candela table as read.
        /// </summary>
        private enum Symmetry : byte
        {
            NoSymmetry,
            VerticalSymmetry,
            Symmetry0To180, //Есть симметрия относительно плоскости 0/180 гр
            Symmetry90To270, //Есть симметрия относительно плоскости 90/270гр
            Symmetry0To180And90To270 //Есть симметрия как в 2 предыдущих пунктах
        }

        /// <summary>
        /// Each value is the zero-based line index of that header field, and the member's name is
        /// the key used to find its setter, so a renamed member must keep its dictionary key in
        /// step. The gaps at 4, 6, 9 and 10 are the lines listed in NotApplicableStrings.
        /// </summary>
        private enum StringNumbers : byte
        {
            Standard,
            Ityp,
            SymmetryType,
            AzimutCount,
            PolarCount = 5,
            LdtTest = 7,
            Luminaire,

            Date = 11,
            LdtLength,
            LdtWidth,
            LdtHeight,
            LumAreaBase,
            LumAreaSide,
            HeightOfAreaC0,
            HeightOfAreaC90,
            HeightOfAreaC180,
            HeightOfAreaC270,
            DownwardFluxFraction,
            LightOutputRatioLuminaire,
            Multiplier,
            TiltOrientation,
            SetsOfLamps,
            LampNum,
            Lamp,
            Flux,
            ColorTemperature,
            ColorConstant,
            FullPower,
            FirstDirectRatio,
            LastDirectRatio = 41,
        }

        /// <summary>
        /// Picks which descriptor array AddNumberStrings writes each parsed value into.
        /// </summary>
        private enum ReadModes : byte
        {
            DirectRatios,
            Azimuts,
            Polars,
            Candels
        }

        /// <summary>
        /// Checked before any enum name is taken, since these indexes have no StringNumbers member.
        /// </summary>
        private static readonly int[] NotApplicableStrings =
        {
            //Параметры, которые отсуствуют в нашей геометрии
            4, 6, 9, 10,
        };

        private const string LDTString = "Eulumdat";
        /// <summary>
        /// Per instance, so the dictionary is built once per parser and later calls get null from
        /// AddDictionary.
        /// </summary>
        private bool _isDictionaryLoaded = false;

        public override LumDescriptor Load(string[] lines)
        {
            ParserName = LDTString;
            LumDescriptor descriptor = new LumDescriptor();
            descriptor.Geometry.MetricSys = true;
            descriptor.Geometry.IsTilt = false;
            // Sized 41 - 32 + 1 = 10 slots.
            descriptor.Photometry.DirectRatios = new float[(int)StringNumbers.LastDirectRatio - (int)StringNumbers.FirstDirectRatio + 1];

            // Must run before the header loop, because ParseMeta looks up setters in the parser's
            // dictionary.
            InitDictionary();

            // At least 42 lines are needed so that the header and all direct ratios exist; this
            // check comes after InitDictionary, so a rejected file still builds the dictionary.
            if (lines == null || lines.Length <= (int)StringNumbers.LastDirectRatio)
            {
                return null;
            }

            // Line i is read as the header field whose StringNumbers value is i, up to FullPower
            // at 31.
            for (int i = 0; i <= (int)StringNumbers.FullPower; i++)  //Разбор метаданных файла
            {
                string stringToParse = lines[i].Trim();
                AddMetaString((LDTParser.StringNumbers)i, stringToParse, ref descriptor);
            }

            // Flux becomes a per-lamp value here, while AddNumberStrings multiplies each candela
            // value by the same lamp count.
            if (descriptor.Photometry.LampNum > 1)
            {
                descriptor.LightFlux /= descriptor.Photometry.LampNum;
            }

            // An azimuth count of zero passes and leaves empty angle and candela arrays; a polar
            // count of zero is refused, since candela rows are found by dividing by it.
            if (descriptor.Photometry.PolarCount <= 0 || descriptor.Photometry.AzimutCount < 0)
            {
                return null;
            }

            // Summed as long so that huge counts cannot overflow; with 24 azimuths and 19 polars,
            // at least 42 + 24 + 19 = 85 lines are needed.
            if ((long)StringNumbers.LastDirectRatio + 1 + descriptor.Photometry.AzimutCount + descriptor.Photometry.PolarCount > lines.Length)
            {
                return null;
            }

            descriptor.Photometry.AzimutAngles = new float[descriptor.Photometry.AzimutCount];
            descriptor.Photometry.PolarAngles = new float[descriptor.Photometry.PolarCount];
            descriptor.Photometry.Candels = new float[descriptor.Photometry.AzimutCount, descriptor.Photometry.PolarCount];

            int indexOfAzimutStart = (int)StringNumbers.LastDirectRatio + 1;
            int indexOfAzimutEnd = indexOfAzimutStart + descriptor.Photometry.AzimutCount;

            int indexOfPolarStart = indexOfAzimutEnd;
            int indexOfPolarEnd = indexOfPolarStart + descriptor.Photometry.PolarCount;

            AddNumberStrings(ReadModes.DirectRatios, lines, ref descriptor, (int)StringNumbers.FirstDirectRatio, (int)StringNumbers.LastDirectRatio);
            AddNumberStrings(ReadModes.Azimuts, lines, ref descriptor, indexOfAzimutStart, indexOfAzimutEnd - 1);
            AddNumberStrings(ReadModes.Polars, lines, ref descriptor, indexOfPolarStart, indexOfPolarEnd - 1);
            long candelCount = (long)descriptor.Photometry.AzimutCount * descriptor.Photometry.PolarCount;
            int indexOfCandelEnd = (int)Math.Min(lines.Length - 1L, indexOfPolarEnd + candelCount - 1);
            AddNumberStrings(ReadModes.Candels, lines, ref descriptor, indexOfPolarEnd, indexOfCandelEnd);

            // Runs after every candela value is in place, because it copies whole rows over
            // others.
            AddSymmetry(ref descriptor);

            // A width under 1e-06 is replaced by the length, so a file giving width 0 gets a
            // footprint as wide as it is long.
            if (Math.Abs(descriptor.Geometry.Width) < 1e-06f)
            {
                descriptor.Geometry.Width = descriptor.Geometry.Length;
            }

            return descriptor;
        }

        /// <summary>
        /// Called through InitDictionary. It returns null after the first build on this instance,
        /// and the base keeps the entries already added, so a later Load on the same parser still
        /// finds its setters.
        /// </summary>
        internal override Dictionary<string, Action<LumDescriptor, string>> AddDictionary()
        {
            if (_isDictionaryLoaded)
            {
                return null;
            }

            // Keys must equal StringNumbers member names, because AddMetaString looks setters up
            // by num.ToString(). Integer fields use int.Parse, which throws on text that is not an
            // integer, while LampNum and TiltOrientation go through a float parse and are
            // truncated.
            Dictionary<string, Action<LumDescriptor, string>> ParserDict = new Dictionary<string, Action<LumDescriptor, string>>
            {
                { "Standard", (LumDescriptor ld, string x) => ld.Definition.Standard = x }, //LumDescriptor.Standard = standard string
                { "LdtTest", (LumDescriptor ld, string x) => ld.Definition.Test = x }, //Test = test string
                { "Luminaire", (LumDescriptor ld, string x) => ld.Definition.Luminaire = x }, //Luminaire = Luminaire string
                { "Date", (LumDescriptor ld, string x) => ld.Definition.Date = x }, //Date = date string
                { "Lamp", (LumDescriptor ld, string x) => ld.Definition.Lamp = x }, //Lamp = lamp string
                { "ColorConstant", (LumDescriptor ld, string x) => ld.Photometry.ColorConstant = x }, //ColorConstant = color constant string
                { "SymmetryType", (LumDescriptor ld, string x) => ld.Definition.SymmetryType = int.Parse(x) }, //SymmetryType = int.Parse(x)
                { "AzimutCount", (LumDescriptor ld, string x) => ld.Photometry.AzimutCount = int.Parse(x) }, //AzimutCount = int.Parse(x)
                { "PolarCount", (LumDescriptor ld, string x) => ld.Photometry.PolarCount = int.Parse(x) }, //PolarCount = int.Parse(x)
                { "SetsOfLamps", (LumDescriptor ld, string x) => ld.Geometry.SetsOfLamps = int.Parse(x) }, //SetsOfLamps = int.Parse(x)
                { "LampNum", (LumDescriptor ld, string x) => ld.Photometry.LampNum = (int)LCMath.ParseFloat(x) }, //LampNum = (int)float.Parse(x)
                { "LdtLength", (LumDescriptor ld, string x) => ld.Geometry.Length = LCMath.ParseFloat(x) / 1000f }, //Length = float.Parse(x) / 1000, mm to metres
                { "LdtWidth", (LumDescriptor ld, string x) => ld.Geometry.Width = LCMath.ParseFloat(x) / 1000f }, //Width = float.Parse(x) / 1000, mm to metres
                { "LdtHeight", (LumDescriptor ld, string x) => ld.Geometry.Height = LCMath.ParseFloat(x) / 1000f }, //Height = float.Parse(x) / 1000, mm to metres
                { "LumAreaBase", (LumDescriptor ld, string x) => ld.Geometry.LumAreaBase = LCMath.ParseFloat(x) / 1000f }, //LumAreaBase = float.Parse(x) / 1000, mm to metres
                { "LumAreaSide", (LumDescriptor ld, string x) => ld.Geometry.LumAreaSide = LCMath.ParseFloat(x) / 1000f }, //LumAreaSide = float.Parse(x) / 1000, mm to metres
                { "Flux", (LumDescriptor ld, string x) => ld.LightFlux = LCMath.ParseFloat(x) }, //LightFlux = float.Parse(x)
                { "ColorTemperature", (LumDescriptor ld, string x) => ld.Photometry.ColorTemperature = LCMath.ParseFloat(x) }, //ColorTemperature = float.Parse(x)
                { "FullPower", (LumDescriptor ld, string x) => ld.Power = LCMath.ParseFloat(x) }, //Power = float.Parse(x)
                { "DownwardFluxFraction", (LumDescriptor ld, string x) => ld.Photometry.DownwardFluxFraction = LCMath.ParseFloat(x) }, //DownwardFluxFraction = float.Parse(x)
                { "LightOutputRatioLuminaire", (LumDescriptor ld, string x) => ld.Photometry.LightOutputRatioLuminaire = LCMath.ParseFloat(x) }, //LightOutputRatioLuminaire = float.Parse(x)
                { "Multiplier", (LumDescriptor ld, string x) => ld.Photometry.Multiplier = LCMath.ParseFloat(x) }, //Multiplier = float.Parse(x)
                { "TiltOrientation", (LumDescriptor ld, string x) =>
                    {
                        int number = (int)LCMath.ParseFloat(x);
                        ld.Geometry.TiltOrientation = number;

                        // Only a positive value sets IsTilt; Load cleared it beforehand, so 0 or a
                        // negative value leaves it off.
                        if (number > 0)
                        {
                            ld.Geometry.IsTilt = true;
                        }
                    }
                },
                { "Ityp", (LumDescriptor ld, string x) =>
                    {
                        int number = int.Parse(x);
                        LumGeometry geometry = ld.Geometry;

                        // Codes 1 and 3 both map to a rectangular box, and every other code gives
                        // Unknown.
                        if (number == 1 || number == 3)
                        {
                            geometry.Shape = LumShapes.RectangularBox; //Т.е. 1 это эллипсоид или прямоугольник, в нашем случае - прямоугольник...
                        }
                        else geometry.Shape = LumShapes.Unknown;
                    }
                }
            };

            _isDictionaryLoaded = true;
            return ParserDict;
        }

        /// <summary>
        /// Sends one header line on its way: skipped indexes return at once, the four HeightOfAreaC
        /// lines are folded into one value, and everything else goes to the base setter lookup,
        /// which ignores empty strings.
        /// </summary>
        private void AddMetaString(StringNumbers num, string stringToParse, ref LumDescriptor ld)
        {
            if (Array.Exists(NotApplicableStrings, e => e == (int)num)) //Отбрасываются значения, которые нам не нужны
            {
                return;
            }

            string name = num.ToString();

            // Matches HeightOfAreaC0, C90, C180 and C270, whose names are longer than the
            // 13-character prefix.
            if (name.Length > 13 && name.Substring(0, 13) == "HeightOfAreaC") //Высоты не разбираются как метатэги, берётся наибольшая
            {
                float newY = LCMath.ParseFloat(stringToParse) / 1000f; // mm to metres

                // Keeps the largest height seen so far, so heights of 40, 55, 40 and 30 mm end as
                // 0.055 m, provided that beats the descriptor's starting value.
                if (newY > ld.Geometry.LumAreaEnd)
                {
                    ld.Geometry.LumAreaEnd = newY;
                }

                return;
            }

            //Если же всё прошло норм, тогда парсим метатэг и всё описываем
            ParseMeta(name, stringToParse, ref ld);
        }

        /// <summary>
        /// Parses lines firstIndex through lastIndex inclusive and writes the value from line i
        /// into slot i - firstIndex of the array chosen by readMode, so the caller must size that
        /// array first.
        /// </summary>
        private void AddNumberStrings(ReadModes readMode, string[] fileStrings, ref LumDescriptor ld, int firstIndex, int lastIndex)
        {
            for (int i = firstIndex; i <= lastIndex; i++)
            {
                string stringToParse = fileStrings[i].Trim();
                int stringNumber = i - firstIndex;
                float number = LCMath.ParseFloat(stringToParse);

                switch (readMode)
                {
                    case ReadModes.DirectRatios:
                        ld.Photometry.DirectRatios[stringNumber] = number;
                        break;
                    case ReadModes.Azimuts:
                        ld.Photometry.AzimutAngles[stringNumber] = number;
                        break;
                    case ReadModes.Polars:
                        ld.Photometry.PolarAngles[stringNumber] = number;
                        break;
                    case ReadModes.Candels:
                        // Values run polar-fastest: with 19 polars, value 20 goes to row 1, column
                        // 1. Isym 3 gives C270 through C0 to C90, so its rows start at row 3Mc/4 and wrap
                        // to row 0.
                        int correctLine = stringNumber / ld.Photometry.PolarCount;
                        // With 24 azimuths the shift is 18, so the first row read lands at row 18
                        // and the seventh row read lands at row 0.
                        if (ld.Definition.SymmetryType == (byte)Symmetry.Symmetry90To270) correctLine = (correctLine + 3 * ld.Photometry.AzimutCount / 4) % ld.Photometry.AzimutCount;
                        int correctColumn = stringNumber % ld.Photometry.PolarCount;
                        ld.Photometry.Candels[correctLine, correctColumn] = number;

                        // Scales by the lamp count, matching the per-lamp flux division in Load.
                        if (ld.Photometry.LampNum > 1)
                        {
                            ld.Photometry.Candels[correctLine, correctColumn] *= ld.Photometry.LampNum;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Code 0 and unknown codes leave the table as read.
        /// </summary>
        private void AddSymmetry(ref LumDescriptor ld)
        {
            switch (ld.Definition.SymmetryType)
            {
                case (byte)Symmetry.NoSymmetry:
                    break;

                // Row 0 is copied into every other row, so only the first plane's values survive.
                case (byte)Symmetry.VerticalSymmetry:
                    for (int i = 1; i < ld.Photometry.AzimutCount; i++)
                    {
                        for (int j = 0; j < ld.Photometry.PolarCount; j++)
                        {
                            ld.Photometry.Candels[i, j] = ld.Photometry.Candels[0, j];
                        }
                    }
                    break;

                case (byte)Symmetry.Symmetry0To180:
                    Azimut180Symmetry(ref ld);
                    break;

                case (byte)Symmetry.Symmetry90To270:
                    Azimut270Symmetry(ref ld);
                    break;

                // The 180 mirroring runs first, and the quarter copy then overwrites rows 7..18 of
                // a 24-row table.
                case (byte)Symmetry.Symmetry0To180And90To270:
                    Azimut180Symmetry(ref ld);
                    Azimut270Symmetry(ref ld);
                    break;
            }
        }

        /// <summary>
        /// Mirrors about rows 0 and Mc/2. With 24 rows, row 23 takes row 1 and row 22 takes row 2,
        /// down to row 12, which takes itself; row 0 is never written.
        /// </summary>
        private void Azimut180Symmetry(ref LumDescriptor ld)
        {
            for (int i = 0; i < ld.Photometry.AzimutCount / 2; i++)
            {
                for (int j = 0; j < ld.Photometry.PolarCount; j++)
                {
                    ld.Photometry.Candels[ld.Photometry.AzimutCount - i - 1, j] = ld.Photometry.Candels[i + 1, j];
                }
            }
        }

        /// <summary>
        /// Works in quarters of the azimuth count: with 24 rows, rows 7..12 mirror rows 5..0 and
        /// rows 13..18 copy rows 23..18. Integer division drops any remainder rows.
        /// </summary>
        private void Azimut270Symmetry(ref LumDescriptor ld)
        {
            for (int i = 0; i < ld.Photometry.AzimutCount / 4; i++)
            {
                for (int j = 0; j < ld.Photometry.PolarCount; j++)
                {
                    ld.Photometry.Candels[ld.Photometry.AzimutCount / 4 + i + 1, j] = ld.Photometry.Candels[ld.Photometry.AzimutCount / 4 - i - 1, j];
                    ld.Photometry.Candels[ld.Photometry.AzimutCount / 2 + i + 1, j] = ld.Photometry.Candels[ld.Photometry.AzimutCount - i - 1, j];
                }
            }
        }
    }
}
