using System.Extension;
using ClosedXML.Excel;
using Shared.Core;
using Shared.Extension;
using Xunit;

namespace FolderExplorer.Tests;

public class SharedCoreTests
{
    public class Row
    {
        public string Name { get; set; }
        public int Count { get; set; }
        public double Rate { get; set; }
        public DateTime When { get; set; }
    }

    [Fact]
    public void WaveletForwardAndInverse()
    {
        Assert.Equal(new[] { 2, 7, 0, 2 }, Wavelet.ForwardLiftingWaveletTransform(new[] { 2, 4, 6, 8 }));
        Assert.Equal(new[] { 2, 4, 6, 8 }, Wavelet.InverseLiftingWaveletTransform(new[] { 2, 7, 0, 2 }));
        Assert.Throws<ArgumentException>(() => Wavelet.ForwardLiftingWaveletTransform(new[] { 1, 2, 3 }));
    }

    [Fact]
    public void CsvRoundTripKeepsEveryColumn()
    {
        var when = new DateTime(2024, 12, 6, 13, 25, 10);
        var rows = new List<Row> { new() { Name = "a", Count = 3, Rate = 1.5, When = when }, new() { Name = "b", Count = -1, Rate = 0, When = when } };
        var csv = rows.ConvertToCSV(true, System.Text.Encoding.Unicode);
        Assert.StartsWith("Name,Count,Rate,When", csv.TrimStart('\uFEFF'));
        var back = ListExtensionCsv.ConvertFromCSV<Row>(csv.TrimStart('\uFEFF'), true);
        Assert.Equal(2, back.Count);
        Assert.Equal(("a", 3, 1.5), (back[0].Name, back[0].Count, back[0].Rate));
        Assert.Equal(when.ToString(), back[1].When.ToString());
        Assert.Equal(-1, back[1].Count);
    }

    [Fact]
    public void JsonSaveExThenLoadGivesTheTypedObject()
    {
        var file = Path.GetTempFileName();
        try
        {
            new Row { Name = "x", Count = 7 }.SaveEx(file);
            var back = Assert.IsType<Row>(ObjectExtensionJson.Load(file));
            Assert.Equal(("x", 7), (back.Name, back.Count));
            Assert.Null(ObjectExtensionJson.Load(file + ".missing"));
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
            sheet.Cell(3, 1).Value = "second"; sheet.Cell(3, 2).Value = 34;
            book.SaveAs(file);
        }
        try
        {
            var pairs = new List<MemberPair>
            {
                new() { Source = "Name", Destination = "Name", Index = new List<int> { 1 } },
                new() { Source = "Count", Destination = "Count", Index = new List<int> { 2 } },
            };
            var rows = ObjectExtensionJson.ImportFromExcelFile<Row>(null, file, "Data", pairs);
            Assert.Equal(new[] { "first", "second" }, rows.Select(r => r.Name));
            Assert.Equal(new[] { 12, 34 }, rows.Select(r => r.Count));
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
        Assert.Equal((dto, dto.Offset), (back, back.Offset));
        Assert.Equal(2024341, dt.ToDateLong());
    }
}
