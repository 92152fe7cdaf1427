/*
 * Exercises parameters that read and write XML attributes. The cases are a float value round trip,
 * clamping of stored values to the parameter's range, a change event raised only for a real
 * change, and a newest-first string list that survives XML.
 */
using System.Xml;
using AlbeDor.CommonEntities.Settings;
using AlbeDor.CommonEntities.UniParams;
using Xunit;

namespace AlbeDor.Tests.CommonEntities;

public class UniParamTests
{
    private static XmlElement NewElement() => new XmlDocument().CreateElement("Param");

    [Fact]
    public void FloatParam_WrittenAndReadBack_KeepsItsValue()
    {
        var source = new ConverterSettings().NormalSmoothingAngle;
        source.Value = 42.5f;
        var element = NewElement();
        source.WriteAttributes(element);

        var target = new ConverterSettings().NormalSmoothingAngle;
        target.ReadAttributes(element.Attributes);

        Assert.Equal(42.5f, target.Value);
    }

    /// <summary>
    /// Per these cases NormalSmoothingAngle ranges from 1 to 175: 500 clamps down to 175, 0 clamps
    /// up to 1, and "12,5" shows that a comma decimal is accepted.
    /// </summary>
    [Theory]
    [InlineData("500", 175f)]
    [InlineData("0", 1f)]
    [InlineData("12,5", 12.5f)]
    public void FloatParam_ValueOutOfItsRange_IsClampedToTheRange(string stored, float expected)
    {
        var param = new ConverterSettings().NormalSmoothingAngle;
        var element = NewElement();
        element.SetAttribute("Value", stored);

        param.ReadAttributes(element.Attributes);

        Assert.Equal(expected, param.Value);
    }

    [Fact]
    public void IntParam_RaisesChangedOnlyForANewValue()
    {
        var param = new IntParam("Fps", "Fps") { Minimum = 1, Maximum = 60 };
        var changes = 0;
        param.Changed += (_, _) => changes++;

        // 100 is clamped to the maximum 60 and raises Changed once. Setting 60 again leaves the
        // value as it is, so no second event follows.
        param.Value = 100;
        param.Value = 60;

        Assert.Equal(60, param.Value);
        Assert.Equal(1, changes);
    }

    [Fact]
    public void ListStringParam_KeepsNewestFirstWithinItsLimit_AndRoundTripsThroughXml()
    {
        var recent = new ListStringParam("Recent", "Recent") { LimitCount = 3 };
        // Each item goes to the front, and the limit of 3 drops the oldest. Trace: a, then b,a,
        // then c,b,a, then d,c,b. Re-adding b moves it to the front instead of duplicating it,
        // giving b,d,c.
        foreach (var file in new[] { "a", "b", "c", "d", "b" })
            recent.AddToStart(file);

        Assert.Equal(new[] { "b", "d", "c" }, recent.Value);

        var element = NewElement();
        recent.WriteAttributes(element);
        var read = new ListStringParam("Recent", "Recent") { LimitCount = 3 };
        read.ReadAttributes(element.Attributes);

        Assert.Equal(recent.Value, read.Value);
    }
}
