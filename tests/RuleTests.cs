/*
 * Checks the static helpers that need no service: the JSON field readers and their fallback
 * values, date parsing, radioset answer labels, splitting a full name, and drawing a signature
 * into a JPEG. None of these tests use the shared fixture, so the class is not in the service
 * collection.
 */
using System;
using System.Drawing;
using System.IO;
using MiroVio;
using Newtonsoft.Json.Linq;
using Xunit;

public class RuleTests
{
    [Fact]
    public void JsonHelpersReadWrapperOrTopLevelAndFallBackOnMissingOrBadValues()
    {
        JObject values = JObject.Parse("{\"n\":5,\"W\":{\"n\":\"7\",\"bad\":\"abc\",\"d\":\"12.5\",\"t\":\"1\",\"f\":\"true\",\"one\":1}}");
        // An empty wrapper name reads the top-level field, while a wrapper name reads inside that
        // object, where the string "7" still converts to an int.
        Assert.Equal(5, CalneVik.getJSONObjectInt(values, "", "n"));
        Assert.Equal(7, CalneVik.getJSONObjectInt(values, "W", "n"));
        // A missing or unparsable int gives -1, while an unparsable decimal gives 0, and a missing
        // string gives "".
        Assert.Equal(-1, CalneVik.getJSONObjectInt(values, "W", "missing"));
        Assert.Equal(-1, CalneVik.getJSONObjectInt(values, "W", "bad"));
        Assert.Equal(12.5m, CalneVik.getJSONObjectDec(values, "W", "d"));
        Assert.Equal(0m, CalneVik.getJSONObjectDec(values, "W", "bad"));
        Assert.Equal("", CalneVik.getJSONObjectString(values, "W", "missing"));
        Assert.Equal("abc", CalneVik.getJSONObjectString(values, "W", "bad"));
        // Only "1" and the number 1 read as true here; the string "true" reads false, as does a
        // missing field.
        Assert.True(CalneVik.getJSONObjectBool(values, "W", "t"));
        Assert.True(CalneVik.getJSONObjectBool(values, "W", "one"));
        Assert.False(CalneVik.getJSONObjectBool(values, "W", "f"));
        Assert.False(CalneVik.getJSONObjectBool(values, "W", "missing"));
        // A wrapper name that is not present throws instead of falling back.
        Assert.ThrowsAny<Exception>(() => CalneVik.getJSONObjectInt(values, "Other", "n"));
    }

    [Fact]
    public void DatesReadOnlyTheirOwnFormat()
    {
        JObject values = JObject.Parse("{\"a\":\"2021-03-05 14:07:09\",\"b\":\"2021-03-05T14:07:09\",\"c\":\"2021-03-05\"}");
        // getJSONObjectDateTime accepts only the space-separated date-time form; the "T" form and
        // a bare date give DateTime.MinValue.
        Assert.Equal(new DateTime(2021, 3, 5, 14, 7, 9), CalneVik.getJSONObjectDateTime(values, "", "a"));
        Assert.Equal(DateTime.MinValue, CalneVik.getJSONObjectDateTime(values, "", "b"));
        Assert.Equal(DateTime.MinValue, CalneVik.getJSONObjectDateTime(values, "", "c"));
        // getJSONObjectDate accepts only a bare date; a full date-time or a missing field gives
        // DateTime.MinValue.
        Assert.Equal(new DateTime(2021, 3, 5), CalneVik.getJSONObjectDate(values, "", "c"));
        Assert.Equal(DateTime.MinValue, CalneVik.getJSONObjectDate(values, "", "a"));
        Assert.Equal(DateTime.MinValue, CalneVik.getJSONObjectDate(values, "", "missing"));
    }

    [Fact]
    public void ARadiosetAnswerReadsItsOptionLabelAndKeepsItsId()
    {
        // The options follow the "|" and are split on "_", and the answer "1" picks by zero-based
        // index, so Red, Green, Blue gives Green. Setting id after construction is kept.
        CalneVik.Answer answer = new CalneVik.Answer(JObject.Parse("{\"question\":\"Colour?|Red_Green_Blue\",\"type\":\"radioset\",\"answer\":\"1\"}")) { id = 5 };
        Assert.Equal("Green", answer.result);
        Assert.Equal(5, answer.id);
    }

    [Theory]
    [InlineData("Mr Fred Smith", "Mr", "Fred", "Smith")]
    [InlineData("Fred  Smith", "", "Fred", "Smith")]
    [InlineData("Smith", "", "Not Specified", "Smith")]
    [InlineData("Dr. Smith", "Dr.", "Not Specified", "Smith")]
    public void SalutationFirstAndLastNamesAreSplitFromAName(string name, string salutation, string first, string last)
    {
        // Leading titles such as "Mr" and "Dr." become the salutation, and a doubled space does
        // not add an empty part. When only one name remains, the first name is "Not Specified".
        string s, f, l;
        CalneVik.setSalutationFirstLastNames(name, out s, out f, out l);
        Assert.Equal(new[] { salutation, first, last }, new[] { s, f, l });
    }

    /// <summary>
    /// A signature is a semicolon-separated list of strokes, each given as comma-separated
    /// coordinates. The control renders it into a JPEG of the given box size, which is decoded into
    /// a Bitmap for pixel checks.
    /// </summary>
    static Bitmap Drawn(int width, int height, string signature)
    {
        string jpeg = new CalneVik.SignatureControl(width, height, signature).asBase64JPeg();
        return new Bitmap(new MemoryStream(Convert.FromBase64String(jpeg)));
    }

    /// <summary>
    /// Half brightness is the cut-off, which tolerates JPEG blurring around the drawn lines.
    /// </summary>
    static bool Dark(Bitmap image, int x, int y)
    {
        return image.GetPixel(x, y).GetBrightness() < 0.5;
    }

    [Fact]
    public void SignatureIsDrawnOnAWhiteJpegOfTheBoxSizeAndScaledDownToFit()
    {
        // A flat stroke at y 10 ends up dark at the box's middle row, not at y 10, so the drawing
        // is centred in the box. The corner stays white.
        Bitmap fits = Drawn(100, 50, "10,10,90,10");
        Assert.Equal(new Size(100, 50), fits.Size);
        Assert.False(Dark(fits, 2, 2));
        Assert.True(Dark(fits, 50, 25));
        Assert.False(Dark(fits, 50, 10));

        // 400 wide in a 200 wide box: halved, so the lines 100 apart land 50 apart, centred.
        Bitmap scaled = Drawn(200, 100, "0,0,400,0;0,100,400,100");
        Assert.True(Dark(scaled, 100, 25));
        Assert.True(Dark(scaled, 100, 75));
        // Between the two halved lines, and at the top edge, the background stays white.
        Assert.False(Dark(scaled, 100, 50));
        Assert.False(Dark(scaled, 100, 2));
    }
}
