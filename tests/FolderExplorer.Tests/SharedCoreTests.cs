/*
 * Unit tests for the shared helper library, each driving one helper with fixed input and checking
 * the exact values returned. The CSV, JSON and Excel tests make a real round trip into Row, and
 * temporary files are deleted in finally blocks so a failed assertion leaves none behind.
 */
using System.Extension;
using ClosedXML.Excel;
using Shared.Core;
using Shared.Extension;
using Xunit;

namespace FolderExplorer.Tests;

public class SharedCoreTests
{
    /// <summary>
    /// Mixes plain, nullable and offset-carrying members so each conversion path is exercised.
    /// </summary>
    public class Row
    {
        public string Name { get; set; }
        public int Count { get; set; }
        public double Rate { get; set; }
        public DateTime When { get; set; }
        public bool Flag { get; set; }
        public DateTime? Until { get; set; }
        public int? Spare { get; set; }
        public DateTimeOffset At { get; set; }
    }

    [Fact]
    public void WaveletForwardAndInverse()
    {
        Assert.Equal(new[] { 2, 7, 0, 2 }, Wavelet.ForwardLiftingWaveletTransform(new[] { 2, 4, 6, 8 }));
        // Feeding the forward result back checks that the inverse undoes it.
        Assert.Equal(new[] { 2, 4, 6, 8 }, Wavelet.InverseLiftingWaveletTransform(new[] { 2, 7, 0, 2 }));
        // Odd-length input must throw ArgumentException.
        Assert.Throws<ArgumentException>(() => Wavelet.ForwardLiftingWaveletTransform(new[] { 1, 2, 3 }));
    }

    [Fact]
    public void CsvRoundTripKeepsEveryColumn()
    {
        var when = new DateTime(2024, 12, 6, 13, 25, 10);
        // The first name holds a comma and quotes, so the round trip needs the writer to quote and
        // escape fields.
        var rows = new List<Row> { new() { Name = "a, \"q\"", Count = 3, Rate = 1.5, When = when, Flag = true }, new() { Name = "b", Count = -1, Rate = 0, When = when, Until = when } };
        // Unicode output may start with a byte order mark, hence TrimStart of U+FEFF before
        // checking and parsing.
        var csv = rows.ConvertToCSV(true, System.Text.Encoding.Unicode);
        Assert.StartsWith("Name,Count,Rate,When", csv.TrimStart('\uFEFF'));
        var back = ListExtensionCsv.ConvertFromCSV<Row>(csv.TrimStart('\uFEFF'), true);
        Assert.Equal(2, back.Count);
        Assert.Equal(("a, \"q\"", 3, 1.5, true, (DateTime?)null), (back[0].Name, back[0].Count, back[0].Rate, back[0].Flag, back[0].Until));
        // Compared through ToString, so only the precision ToString shows is checked.
        Assert.Equal(when.ToString(), back[1].Until.ToString());
        Assert.Equal(when.ToString(), back[1].When.ToString());
        Assert.Equal(-1, back[1].Count);
        // An empty list still yields the header.
        Assert.StartsWith("Name,", new List<Row>().ConvertToCSV(true));
    }

    [Fact]
    public void JsonSaveExThenLoadGivesTheTypedObject()
    {
        var file = Path.GetTempFileName();
        try
        {
            new Row { Name = "x", Count = 7 }.SaveEx(file);
            // Load takes no type argument, so the file itself must carry the type; a missing file
            // gives null.
            var back = Assert.IsType<Row>(ObjectExtensionJson.Load(file));
            Assert.Equal(("x", 7), (back.Name, back.Count));
            Assert.Null(ObjectExtensionJson.Load(file + ".missing"));
            Assert.DoesNotContain("$type", Newtonsoft.Json.JsonConvert.SerializeObject(back));
            File.WriteAllText(file, "{\"$type\":\"System.Text.StringBuilder, System.Private.CoreLib\"}", System.Text.Encoding.Unicode);
            // A $type naming StringBuilder must make Load throw instead of building that object.
            Assert.Throws<Newtonsoft.Json.JsonSerializationException>(() => ObjectExtensionJson.Load(file));
        }
        finally { File.Delete(file); }
    }

    [Fact]
    public void XlsxImportReadsRowsUntilTheFirstBlank()
    {
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
        using (var book = new XLWorkbook())
        {
            var sheet = book.AddWorksheet("Data");
            sheet.Cell(1, 1).Value = "Name"; sheet.Cell(1, 2).Value = "Count";
            sheet.Cell(2, 1).Value = "first"; sheet.Cell(2, 2).Value = 12;
            sheet.Cell(3, 1).Value = "second"; sheet.Cell(3, 2).Value = 34; sheet.Cell(3, 3).Value = "5";
            sheet.Cell(3, 4).Value = "2024/12/06 13:25:10"; sheet.Cell(3, 5).Value = "2024/12/06 13:25:10J";
            book.SaveAs(file);
        }
        try
        {
            // Index holds 1-based column numbers matching the cells written above.
            var pairs = new List<MemberPair>
            {
                new() { Source = "Name", Destination = "Name", Index = new List<int> { 1 } },
                new() { Source = "Count", Destination = "Count", Index = new List<int> { 2 } },
                new() { Source = "Spare", Destination = "Spare", Index = new List<int> { 3 } },
                new() { Source = "Until", Destination = "Until", Index = new List<int> { 4 } },
                new() { Source = "At", Destination = "At", Index = new List<int> { 5 } },
            };
            // Row 4 is empty, so reading stops after two rows; row 2 has nothing in columns 3 to
            // 5, giving null Spare and Until and a default At.
            var rows = ObjectExtensionJson.ImportFromExcelFile<Row>(null, file, "Data", pairs);
            Assert.Equal(new[] { "first", "second" }, rows.Select(r => r.Name));
            Assert.Equal(new[] { 12, 34 }, rows.Select(r => r.Count));
            Assert.Equal(new int?[] { null, 5 }, rows.Select(r => r.Spare));
            Assert.Equal(new DateTime?[] { null, new DateTime(2024, 12, 6, 13, 25, 10) }, rows.Select(r => r.Until));
            Assert.Equal(new[] { default, new DateTimeOffset(2024, 12, 6, 13, 25, 10, TimeSpan.FromHours(9)) }, rows.Select(r => r.At));
        }
        finally { File.Delete(file); }
    }

    [Fact]
    public void DateTimeStringsRoundTrip()
    {
        var dt = new DateTime(2024, 12, 6, 14, 9, 40, 123);
        Assert.Equal(dt, dt.ToDateTimeString().FromDateTimeString());
        var dto = new DateTimeOffset(dt, TimeSpan.FromHours(9));
        var back = dto.ToDateTimeOffsetString().FromDateTimeOffsetString();
        // DateTimeOffset equality compares instants only, so Offset is checked separately.
        Assert.Equal((dto, dto.Offset), (back, back.Offset));
        // Year times 1000 plus day of year: 335 days through November plus 6 gives 341.
        Assert.Equal(2024341, dt.ToDateLong());
    }
}
