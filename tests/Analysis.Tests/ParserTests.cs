/*
 * Tests Asc2DataSet against temporary files written by TestFiles. Each test writes delimited text,
 * runs one parser entry point and checks the result. The import tests check column names, typed
 * cell values and row counts in the "Data" table. The header tests check the "Header" table or a
 * shared header list.
 */
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using ASC_PARSER;
using DataProcessing;
using Xunit;

public class ParserTests
{
    static readonly NumberFormatInfo Invariant = CultureInfo.InvariantCulture.NumberFormat;

    [Fact]
    public void ConvertWithRegexKeepsQuotedTabsAndUnbracketsFields()
    {
        // The quoted "a\tb" must stay one field, "[mm]" must lose its brackets, the blank line
        // must be skipped and row 8's surplus "extra" field dropped.
        string path = TestFiles.Write("id\tnote\tunit\tvalue\t\n7\t\"a\tb\"\t[mm]\t2.5\r\n\r\n8\tc\td\t1\textra\t\n");
        var types = new Dictionary<string, string> { { "id", "System.Int32" }, { "value", "System.Double" } };

        DataTable data = new Asc2DataSet(Asc2DataSet.FileEncoding.ASCII_ENCODING, "\t").ConvertWithRegex(Invariant, path, true, types).Tables["Data"];
        // Opening the file for writing after the import fails the test if the parser still holds
        // it without write sharing.
        File.AppendAllText(path, "");

        Assert.Equal(new[] { "sourcefilepath", "id", "note", "unit", "value" }, data.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        Assert.Equal(typeof(double), data.Columns["value"].DataType);
        Assert.Equal(new object[] { path, 7, "a\tb", "mm", 2.5 }, data.Rows[0].ItemArray);
        // The value "1" comes back as 1.0 because the types map declares that column
        // System.Double.
        Assert.Equal(new object[] { path, 8, "c", "d", 1.0 }, data.Rows[1].ItemArray);
        Assert.Equal(2, data.Rows.Count);
    }

    /// <summary>
    /// The header row uses both ";" and "," as separators. The expected columns show that its empty
    /// field and its second, differently cased RUN are dropped.
    /// </summary>
    static List<string> ImportRuns(bool allConditions)
    {
        string path = TestFiles.Write("Run;;Sample,Value;RUN\r\nr1;x;A15,3.5;r9\r\n\r\nr2;;a25,2;\r\nr3;y;a12,9;;extra\r\nr4;;a30,abc;\r\nr5;;x,2;\r\n");
        var types = new Dictionary<string, string> { { "value", "System.Double" } };
        var ranges = new Dictionary<string, List<StringRange>>
        {
            { "sample", new List<StringRange> { new StringRange("a10", "a20") } },
            { "value", new List<StringRange> { new StringRange("1", "5") } },
        };
        DataTable data = new Asc2DataSet(Asc2DataSet.FileEncoding.ASCII_ENCODING, ";,").ConvertWithSplit(Invariant, path, true, types, ranges, allConditions).Tables["Data"];
        File.AppendAllText(path, "");

        Assert.Equal(new[] { "sourcefilepath", "run", "sample", "value" }, data.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        Assert.Equal(3.5, data.Rows[0]["value"]);
        return data.Rows.Cast<DataRow>().Select(r => (string)r["run"]).ToList();
    }

    [Fact]
    public void ConvertWithSplitFiltersRowsOnAllOrAnyCondition()
    {
        // r1 is the only row that passes both ranges: A15 for sample and 3.5 for value.
        Assert.Equal(new[] { "r1" }, ImportRuns(true));
        // With any condition, r2 and r5 pass on value 2 and r3 passes on sample a12. r4 fails
        // both, because a30 is out of range and abc is not a number.
        Assert.Equal(new[] { "r1", "r2", "r3", "r5" }, ImportRuns(false));
    }

    [Fact]
    public void ConvertWithSplitParsesDoublesWithInfoUnderAnotherCulture()
    {
        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        // fr-FR uses a decimal comma, so "3.5" is read as 3.5 only if the parser uses the
        // NumberFormatInfo it is given.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("fr-FR");
        try
        {
            DataTable data = TestFiles.Import("v\n3.5\nabc\n", new Dictionary<string, string> { { "v", "System.Double" } }).Tables["Data"];

            Assert.Equal(3.5, data.Rows[0]["v"]);
            // An unparsable double is expected as NaN rather than an error or a dropped row.
            Assert.True(double.IsNaN((double)data.Rows[1]["v"]));
        }
        finally
        {
            // The culture is restored because the next tests on this thread run with it.
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }

    [Fact]
    public void GetUniqueHeadersReadsTheWholeFileAsStrings()
    {
        string path = TestFiles.Write("A;B\n1;[x]\n2;y;z\n");

        DataTable header = new Asc2DataSet(Asc2DataSet.FileEncoding.ASCII_ENCODING, ";").getUniqueHeaders(path).Tables["Header"];
        File.AppendAllText(path, "");

        Assert.Equal(new[] { "A", "B" }, header.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        // All cells are strings and brackets are stripped. The row count of 2 shows the third
        // line's surplus "z" does not add a row.
        Assert.Equal(new object[] { "1", "x" }, header.Rows[0].ItemArray);
        Assert.Equal(2, header.Rows.Count);
    }

    [Fact]
    public void GetUniqueHeadersHonoursTheUnicodeEncoding()
    {
        // This writes UTF-16 little-endian without a byte order mark, so decoding depends on the
        // UNICODE_ENCODING setting.
        string path = TestFiles.Write("Température;Zone\n21;Nord\n", new UnicodeEncoding(false, false));

        DataTable header = new Asc2DataSet(Asc2DataSet.FileEncoding.UNICODE_ENCODING, ";").getUniqueHeaders(path).Tables["Header"];

        Assert.Equal(new[] { "Température", "Zone" }, header.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        Assert.Equal(new object[] { "21", "Nord" }, header.Rows[0].ItemArray);
    }

    [Fact]
    public void GetUniqueHeadersOfSeveralFilesGivesTheirLowerCasedUnion()
    {
        var parser = new Asc2DataSet(Asc2DataSet.FileEncoding.ASCII_ENCODING, ";");
        var headers = new List<string>();

        // The list passed by ref collects headers across calls. "SAMPLE" merges with "sample"
        // after lower-casing, so each name is kept once, in order of first appearance.
        parser.getUniqueHeaders(TestFiles.Write("Run;Sample\n1;a\n"), ref headers);
        parser.getUniqueHeaders(TestFiles.Write("SAMPLE;Value\nb;2\n"), ref headers);

        Assert.Equal(new[] { "run", "sample", "value" }, headers);
    }
}
