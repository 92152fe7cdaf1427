/*
 * Checks how JsonSerializationManager writes and reads System.Numerics vectors and guards the data
 * it reads. Each test serializes the Placement sample, or takes raw JSON bytes, and reads them
 * back through one manager. Vectors are stored as strings with ';' between components, so either a
 * point or a comma can serve as the decimal mark. Reading falls back to Version1 settings for data
 * written that way, refuses a $type outside the program's types, and skips leading bytes.
 */
using System.Globalization;
using System.Numerics;
using System.Text;
using AlbeDor.Serialization;
using Xunit;

namespace AlbeDor.Tests.Serialization;

/// <summary>
/// Holds one vector of each size as a sample. Position has only a private setter, which it gets
/// from the constructor, so the round trip shows it can still be restored.
/// </summary>
public class Placement
{
    public string Name { get; set; }
    public Vector2 Size { get; set; }
    public Vector3 Position { get; private set; }
    public Vector4 Color { get; set; }

    public Placement()
    {
    }

    public Placement(Vector3 position)
    {
        Position = position;
    }
}

public class JsonSerializationManagerTests
{
    private readonly JsonSerializationManager _manager = new();

    /// <summary>
    /// Values such as 1.5, -2.25 and 0.25 are exact in binary floating point, so the vectors read
    /// back can be compared for equality.
    /// </summary>
    private static Placement Sample() => new(new Vector3(1.5f, -2.25f, 3f))
    {
        Name = "Spot",
        Size = new Vector2(0.5f, 4f),
        Color = new Vector4(1f, 0.25f, 0f, 1f)
    };

    [Fact]
    public void RoundTripKeepsTheVectors()
    {
        var bytes = _manager.Serialize(Sample());

        var read = _manager.Deserialize<Placement>(bytes);

        Assert.Equal("Spot", read.Name);
        Assert.Equal(new Vector2(0.5f, 4f), read.Size);
        Assert.Equal(new Vector3(1.5f, -2.25f, 3f), read.Position);
        Assert.Equal(new Vector4(1f, 0.25f, 0f, 1f), read.Color);
    }

    [Fact]
    public void ReadsVectorsWrittenWithACommaAsDecimalMark()
    {
        // With ';' between components, "1,5;-2,25;3" reads as (1.5, -2.25, 3).
        var json = """{"Name":"Spot","Size":"0,5;4","Position":"1,5;-2,25;3","Color":"1;0,25;0;1"}""";

        var read = _manager.Deserialize<Placement>(Encoding.UTF8.GetBytes(json));

        Assert.Equal(new Vector2(0.5f, 4f), read.Size);
        Assert.Equal(new Vector3(1.5f, -2.25f, 3f), read.Position);
        Assert.Equal(new Vector4(1f, 0.25f, 0f, 1f), read.Color);
    }

    [Fact]
    public void WritesVectorsWithAPointWhateverTheCulture()
    {
        var previous = CultureInfo.CurrentCulture;
        // de-DE formats 1.5 as "1,5", yet the written text must still use a point.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            var json = Encoding.UTF8.GetString(_manager.Serialize(Sample()));

            Assert.Contains("\"1.5;-2.25;3\"", json);
        }
        finally
        {
            // The previous culture is restored even when the assertion fails, so later tests on
            // this thread are unaffected.
            CultureInfo.CurrentCulture = previous;
        }
    }

    [Fact]
    public void ReadsDataWrittenWithTheFirstSettingsVersion()
    {
        // Version 1 writes vectors as objects, which the vector converters cannot read, so the
        // read falls back to the version 1 settings.
        var bytes = _manager.Serialize(Sample(), SerializerSettingsVersions.Version1);

        var read = _manager.Deserialize<Placement>(bytes);

        Assert.Equal(new Vector2(0.5f, 4f), read.Size);
        Assert.Equal(new Vector4(1f, 0.25f, 0f, 1f), read.Color);
    }

    [Fact]
    public void RefusesTypeNamesOutsideTheProgramsOwnTypes()
    {
        var bytes = Encoding.UTF8.GetBytes("""{"$type":"System.Text.StringBuilder, System.Private.CoreLib","Capacity":16}""");

        // ThrowsAny accepts any exception type, since only the refusal matters here.
        Assert.ThrowsAny<Exception>(() => _manager.Deserialize<object>(bytes));
    }

    [Fact]
    public void SkipsBytesBeforeTheFirstBrace()
    {
        // Two '?' bytes come before the JSON, and reading has to start at the first '{'.
        var bytes = Encoding.UTF8.GetBytes("??").Concat(_manager.Serialize(Sample())).ToArray();

        var read = _manager.Deserialize<Placement>(bytes);

        Assert.Equal(new Vector3(1.5f, -2.25f, 3f), read.Position);
    }
}
