/*
 * Writes IES (LM-63), EULUMDAT and one CIBSE TM14 file into a per-test temp folder, reads each
 * through ImportFile and checks the angles, candela table, flux, power and geometry returned. Ies
 * and Ldt build valid files whose values are traced in the assertions. Their parameters give
 * variants: other units, symmetries, lamp counts or broken files. Several tests reuse one
 * converter across files to check that nothing from an earlier read shows up in a later one, and
 * that a rejected path stays rejected.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Core.Services.Importer;
using Xunit;

namespace AlbeDor.Tests.Importer;

/// <summary>
/// Photometric files written here and read through LuminariesConverter, which picks the parser by
/// extension.
/// </summary>
public class LuminariesConverterTests : IDisposable
{
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "lum_" + Guid.NewGuid().ToString("N"));

    public LuminariesConverterTests()
    {
        Directory.CreateDirectory(_dir);
    }

    public void Dispose()
    {
        Directory.Delete(_dir, true);
    }

    /// <summary>
    /// Returns the full path, which is what ImportFile takes.
    /// </summary>
    private string Write(string name, params string[] lines)
    {
        var path = Path.Combine(_dir, name);
        File.WriteAllLines(path, lines);
        return path;
    }

    /// <summary>
    /// Three polar and two azimuth angles; the candela multiplier is 2 and the units are given by
    /// unitsCode (2 meters, 1 feet). Keyword lines go after the manufacturer.
    /// </summary>
    private static string[] Ies(string unitsCode = "2", bool withTilt = true, bool allCandelas = true, params string[] keywords)
    {
        // Keyword lines are inserted between the header and TILT, which comes before the numeric
        // block in LM-63.
        var lines = new List<string> { "IESNA:LM-63-2002", "[TEST] T-1", "[MANUFAC] Acme" };
        lines.AddRange(keywords);
        if (withTilt)
            lines.Add("TILT=NONE");
        // In LM-63 order: 1 lamp, 1000 lumens per lamp, multiplier 2, 3 polar and 2 azimuth
        // angles, photometric type 1, the units code, then width 0.5, length 0.6 and height 0.1.
        lines.Add($"1 1000 2 3 2 1 {unitsCode} 0.5 0.6 0.1");
        // Ballast factor 1, a second factor 1, then input watts 50, which the first test reads
        // back as Power.
        lines.Add("1 1 50");
        lines.Add("0 45 90");
        lines.Add("0 180");
        // One row per azimuth: 100 80 20 at 0° and 90 70 10 at 180°. Leaving out the second row
        // makes the table short.
        lines.Add("100 80 20");
        if (allCandelas)
            lines.Add("90 70 10");
        return lines.ToArray();
    }

    /// <summary>
    /// EULUMDAT: 42 header lines, then 2 azimuths, 3 polar angles and 6 intensities, one value per
    /// line, no symmetry; or the given symmetry, azimuths and intensities.
    /// </summary>
    private static string[] Ldt(string lampCount = "1", string isym = "0", string[]? azimuths = null, string[]? candelas = null)
    {
        azimuths ??= new[] { "0", "180" };
        // EULUMDAT line order: company, type, symmetry, C-plane count, C-plane step 180, 3 gamma
        // angles 45° apart, then identifying text. After that come sizes in mm (600×300×50,
        // luminous area 580×280), downward flux fraction 100, light output ratio 80, conversion
        // factor 1 and tilt 0. Last is one lamp set of lampCount lamps with type, 3000 lm, 4000 K,
        // colour rendering 80 and 30 W.
        var lines = new List<string>
        {
            "Acme", "1", isym, azimuths.Length.ToString(), "180", "3", "45", "R-1", "Panel", "P-1", "panel.ldt", "2024-01-01",
            "600", "300", "50", "580", "280", "0", "0", "0", "0", "100", "80", "1", "0", "1",
            lampCount, "LED", "3000", "4000", "80", "30"
        };
        // The ten direct-ratio values. Cutting the file at 30 lines, as MalformedFiles does, ends
        // it inside the header.
        lines.AddRange(Enumerable.Repeat("0.5", 10));
        lines.AddRange(azimuths);
        lines.AddRange(new[] { "0", "45", "90" });
        // Six intensities fill 2 C planes × 3 gamma angles, first plane first.
        lines.AddRange(candelas ?? new[] { "300", "250", "100", "280", "230", "90" });
        return lines.ToArray();
    }

    [Fact]
    public void IesFile_IsReadIntoCandelaTableAnglesAndFlux()
    {
        var lum = new LuminariesConverter().ImportFile(Write("lamp.ies", Ies()));

        Assert.NotNull(lum);
        Assert.Equal(new[] { 0f, 45f, 90f }, lum.Photometry.PolarAngles);
        Assert.Equal(new[] { 0f, 180f }, lum.Photometry.AzimutAngles);
        // Rows are azimuths; every intensity carries the file's multiplier of 2.
        Assert.Equal(new float[,] { { 200, 160, 40 }, { 180, 140, 20 } }, lum.Photometry.Candels);
        // Flux 1000 is 1 lamp × 1000 lm. Width 0.5 stays as given because units code 2 means
        // meters.
        Assert.Equal(1000f, lum.LightFlux);
        Assert.Equal(50f, lum.Power);
        Assert.Equal(0.5f, lum.Geometry.Width, 4);
        Assert.Equal(LumShapes.RectangularBox, lum.Geometry.Shape);
    }

    [Fact]
    public void EulumdatFile_IsReadIntoCandelaTableAnglesAndFlux()
    {
        var lum = new LuminariesConverter().ImportFile(Write("panel.ldt", Ldt()));

        Assert.NotNull(lum);
        Assert.Equal(new[] { 0f, 45f, 90f }, lum.Photometry.PolarAngles);
        Assert.Equal(new[] { 0f, 180f }, lum.Photometry.AzimutAngles);
        Assert.Equal(new float[,] { { 300, 250, 100 }, { 280, 230, 90 } }, lum.Photometry.Candels);
        // 3000 lm comes from the lamp line, the width of 300 mm becomes 0.3 m, and the intensities
        // are taken as written.
        Assert.Equal(3000f, lum.LightFlux);
        Assert.Equal(30f, lum.Power);
        Assert.Equal(0.3f, lum.Geometry.Width, 4);
        Assert.Equal(LumShapes.RectangularBox, lum.Geometry.Shape);
    }

    [Fact]
    public void EulumdatColourRenderingLine_IsKeptAsColorConstant()
    {
        var lum = new LuminariesConverter().ImportFile(Write("cri.ldt", Ldt()));

        // The colour rendering line, the 80 after 4000 K, comes back as the string "80".
        Assert.Equal("80", lum.Photometry.ColorConstant);
    }

    [Fact]
    public void IesSizesInFeet_AreConvertedToMeters()
    {
        var lum = new LuminariesConverter().ImportFile(Write("feet.ies", Ies(unitsCode: "1")));

        // 0.5 ft × 0.3048 = 0.1524 m and 0.6 ft × 0.3048 = 0.18288 m.
        Assert.Equal(0.5f * 0.3048f, lum.Geometry.Width, 4);
        Assert.Equal(0.6f * 0.3048f, lum.Geometry.Length, 4);
    }

    [Fact]
    public void IesAzimuthsOnThePolarLine_AreReadAsAzimuths()
    {
        // Joins the polar and azimuth angle lines into one, so the reader must take the first 3
        // values as polar and the next 2 as azimuths by count.
        var lines = string.Join("\n", Ies()).Replace("0 45 90\n0 180", "0 45 90 0 180").Split('\n');

        var lum = new LuminariesConverter().ImportFile(Write("oneline.ies", lines));

        Assert.Equal(new[] { 0f, 180f }, lum.Photometry.AzimutAngles);
        Assert.Equal(new float[,] { { 200, 160, 40 }, { 180, 140, 20 } }, lum.Photometry.Candels);
    }

    [Fact]
    public void IesAbsoluteLumensWithDecimals_GiveTheFlux()
    {
        // Lumens per lamp of -1 is the LM-63 marker for absolute photometry. The flux then comes
        // from the [_ABSOLUTELUMENS] keyword, decimal part included.
        var lines = Ies(keywords: "[_ABSOLUTELUMENS] 1520.5").Select(l => l.Replace("1 1000 2 ", "1 -1 2 ")).ToArray();

        var lum = new LuminariesConverter().ImportFile(Write("absolute.ies", lines));

        Assert.Equal(1520.5f, lum.LightFlux);
    }

    [Fact]
    public void EulumdatWithSeveralLamps_GivesFluxPerLampAndIntensitiesForAll()
    {
        var lum = new LuminariesConverter().ImportFile(Write("twin.ldt", Ldt(lampCount: "2")));

        // The 3000 lm of the lamp line spread over 2 lamps gives 1500, while every intensity
        // doubles, for example 300 to 600.
        Assert.Equal(1500f, lum.LightFlux);
        Assert.Equal(new float[,] { { 600, 500, 200 }, { 560, 460, 180 } }, lum.Photometry.Candels);
    }

    [Fact]
    public void IesMoreLine_ContinuesItsOwnKeyword_AlsoInTheSecondFileRead()
    {
        var converter = new LuminariesConverter();
        // Each file continues [LUMINAIRE] with a [MORE] line and then sets [LAMP]. Both files go
        // through one converter, and the second result must carry its own lamp and a luminaire
        // text that ends in the continuation.
        string[] Wallwasher(string lamp) => Ies(keywords: new[] { "[LUMINAIRE] Wallwasher", "[MORE] asymmetric", "[LAMP] " + lamp });
        converter.ImportFile(Write("first.ies", Wallwasher("LED-1")));

        var second = converter.ImportFile(Write("second.ies", Wallwasher("LED-2")));

        Assert.EndsWith("asymmetric", second.Definition.Luminaire);
        Assert.Equal("LED-2", second.Definition.Lamp.Trim());
    }

    [Fact]
    public void EulumdatSymmetry_FillsEveryCPlaneFromTheGivenOnes()
    {
        var converter = new LuminariesConverter();

        // Isym 1: the one C0 plane stands for all.
        var round = converter.ImportFile(Write("round.ldt", Ldt(isym: "1", azimuths: new[] { "0", "90", "180", "270" }, candelas: new[] { "300", "250", "100" })));
        Assert.Equal(new float[,] { { 300, 250, 100 }, { 300, 250, 100 }, { 300, 250, 100 }, { 300, 250, 100 } }, round.Photometry.Candels);

        // Isym 4: C0..C90 given; C90+x = C90-x and C180+x = C180-x.
        var azimuths = Enumerable.Range(0, 8).Select(i => (i * 45).ToString()).ToArray();
        // Rows run C0..C315 in 45° steps. C135, C225 and C315 copy C45 (20 21 22), C180 copies C0
        // and C270 copies C90.
        var quad = converter.ImportFile(Write("quad.ldt", Ldt(isym: "4", azimuths: azimuths, candelas: new[] { "10", "11", "12", "20", "21", "22", "30", "31", "32" })));
        Assert.Equal(new float[,] { { 10, 11, 12 }, { 20, 21, 22 }, { 30, 31, 32 }, { 20, 21, 22 }, { 10, 11, 12 }, { 20, 21, 22 }, { 30, 31, 32 }, { 20, 21, 22 } }, quad.Photometry.Candels);
    }

    [Fact]
    public void EulumdatIsym3_PutsTheGivenC270ToC90PlanesAtTheirAngles()
    {
        var azimuths = Enumerable.Range(0, 8).Select(i => (i * 45).ToString()).ToArray();
        // Five planes in the order C270, C315, C0, C45, C90, each with one marked value at gamma 0
        // and zeros after it.
        var given = new[] { "370", "415", "100", "145", "190" }.SelectMany(c => new[] { c, "0", "0" }).ToArray();

        var lum = new LuminariesConverter().ImportFile(Write("half.ldt", Ldt(isym: "3", azimuths: azimuths, candelas: given)));

        // At C0..C315 the test expects the given C0, C45 and C90 as 100, 145 and 190. C135 mirrors
        // C45 (145), C180 mirrors C0 (100) and C225 mirrors C315 (415), while C270 and C315 keep
        // 370 and 415.
        Assert.Equal(new float[] { 100, 145, 190, 145, 100, 415, 370, 415 }, Enumerable.Range(0, 8).Select(i => lum.Photometry.Candels[i, 0]));
    }

    [Fact]
    public void CibseAfterEulumdat_KeepsItsLuminousAreas()
    {
        var converter = new LuminariesConverter();
        // The EULUMDAT read goes first through the same converter, so any colour rendering or area
        // value it left behind would show in the TM14 result.
        converter.ImportFile(Write("first.ldt", Ldt()));

        // TM14: header and counts on lines 1-12, then angles and intensities, shape and areas last.
        var lum = converter.ImportFile(Write("spot.cib", "CIBSE TM14", "T-9 Lab", "CAT-1", "Spot", "LED", "", "", "",
            "1 1 0.1 0.2 0.05", "1 12 12", "", "3 2", "0 45 90", "0 90", "100 80 20", "90 70 10", "1 0.01 0.02 0.03"));

        // LumAreaEnd is the last value on the closing line. ColorConstant stays empty instead of
        // keeping the earlier file's 80.
        Assert.Equal(0.03f, lum.Geometry.LumAreaEnd);
        Assert.Empty(lum.Photometry.ColorConstant);
    }

    /// <summary>
    /// Each row breaks one thing: no TILT line, one candela row missing, an EULUMDAT cut inside its
    /// header, or a valid IES under an unknown .txt extension.
    /// </summary>
    public static IEnumerable<object[]> MalformedFiles => new[]
    {
        new object[] { "notilt.ies", Ies(withTilt: false) },
        new object[] { "short.ies", Ies(allCandelas: false) },
        new object[] { "short.ldt", Ldt().Take(30).ToArray() },
        new object[] { "lamp.txt", Ies() },
    };

    [Theory]
    [MemberData(nameof(MalformedFiles))]
    public void MalformedOrUnknownFile_IsRejectedAsNull(string name, string[] lines)
    {
        Assert.Null(new LuminariesConverter().ImportFile(Write(name, lines)));
    }

    [Fact]
    public void RejectedPath_StaysRejectedAfterTheFileIsMended()
    {
        var converter = new LuminariesConverter();
        // The first read of a file with no TILT line fails; the same path is then rewritten as a
        // valid file.
        var path = Write("later.ies", Ies(withTilt: false));
        Assert.Null(converter.ImportFile(path));

        File.WriteAllLines(path, Ies());

        // The same converter still returns null for this path, while a new converter reads the
        // mended file.
        Assert.Null(converter.ImportFile(path));
        Assert.NotNull(new LuminariesConverter().ImportFile(path));
    }
}
