/*
 * Checks the data steps of Common one at a time on small hand-made tables. It covers merging rows
 * and files, new columns, the sub-total methods and sub-totals of sub-totals, the tabs and grids
 * for sub-total tables, and the name and string helpers. The sub-total tests follow the order
 * Program uses. They lay out every sub-total table with updateSubTotalsTableStructure before
 * calling addSubTotal for each sub-total. An Events object takes the row-selection handlers in
 * place of a window.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using DataProcessing;
using Xunit;

public class CommonTests
{
    /// <summary>The caller's part that addSubTotal hangs its handlers on.</summary>
    class Events : EventInterface
    {
        public event Common.onRowSelection RowSelectionEvent;
        public event Common.onEndRowSelection EndRowSelectionEvent;
    }

    /// <summary>
    /// Columns named value or run are typed double and every other column is text; the names come
    /// as one comma-separated string with no spaces.
    /// </summary>
    static DataTable Table(string name, string columns, params object[][] rows)
    {
        var table = new DataTable(name);
        foreach (string column in columns.Split(','))
            table.Columns.Add(column, column == "value" || column == "run" ? typeof(double) : typeof(string));
        foreach (object[] row in rows)
            table.Rows.Add(row);
        return table;
    }

    static object[] R(params object[] values) { return values; }

    static void AddSubTotals(DataSet dataSet, params Configuration.NewColumn[] subTotals)
    {
        // Lays out the target tables for all the given sub-totals first, with no new-column
        // settings, then fills them one by one; null is passed where Program passes its window.
        Common.updateSubTotalsTableStructure(ref dataSet, subTotals.ToList(), new List<Configuration.NewColumn>());
        foreach (Configuration.NewColumn subTotal in subTotals)
        {
            string target;
            Common.addSubTotal(null, new Events(), ref dataSet, Common.subTotalsRowSelectionEvent, Common.subTotalsEndRowSelectionEvent, subTotal, out target);
        }
    }

    static Configuration.NewColumn SubTotal(string method, string table, string groups)
    {
        // Builds a sub-total whose name and method are the same word, over the value column, in
        // the form METHOD(value grouped by columns []).
        return new Configuration.NewColumn(method, method, table, "") { _expression = method + "(value grouped by " + groups + " [])" };
    }

    [Fact]
    public void MergeRowsThenMergeFilesStacksTheMergedRunsOfEveryFile()
    {
        var files = new List<DataSet>
        {
            TestFiles.Import("run;sample;a;b\n1;s1;5;\n2;s1;7;8\n1;s1;;2\n1;s1;6;\n"),
            TestFiles.Import("run;sample;c\n3;s2;9\n"),
        };
        var criteria = new List<string> { "run", "sample" };
        DataSet merged = new DataSet(), final = new DataSet();

        // Rows of a file that agree on run and sample merge into one, with a later non-empty cell
        // replacing an earlier one: the three run-1 rows of the first file give a = 6 (5, then 6)
        // and b = 2, and run 2 stays alone.
        Assert.True(Common.mergeRows(ref files, ref criteria));
        Assert.True(Common.mergeFiles(ref files, ref merged, ref final));

        DataTable table = final.Tables["Final"];
        // The final table starts with sourcefilepath and holds the union of both files' columns in
        // first-seen order.
        Assert.Equal(new[] { "sourcefilepath", "run", "sample", "a", "b", "c" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        // Skip(1) leaves out the source path; empty cells print as nothing, so the first file's
        // rows end in a space for the missing c and the second file's row has gaps for a and b.
        Assert.Equal(new[] { "1 s1 6 2 ", "2 s1 7 8 ", "3 s2   9" }, table.Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray.Skip(1))));
    }

    [Fact]
    public void MergeRowsFailsOnASetWithoutRows()
    {
        var files = new List<DataSet> { TestFiles.Import("run;a\n") };
        var criteria = new List<string> { "run" };

        // A set with a header but no rows makes mergeRows return false, the result that makes
        // Program exit with 1.
        Assert.False(Common.mergeRows(ref files, ref criteria));
    }

    [Fact]
    public void ProcessNewColumnsAddsEachColumnToItsOwnTableOnly()
    {
        var dataSet = new DataSet();
        dataSet.Tables.Add(Table("Final", "a,value", R("x", 2.0)));
        dataSet.Tables.Add(Table("SubTotals1", "value"));
        var newColumns = new List<Configuration.NewColumn>
        {
            new Configuration.NewColumn("twice", "Final", "Final", "System.Double") { _expression = "value * 2" },
            new Configuration.NewColumn("half", "SubTotals1", "SubTotals1", "System.Double") { _expression = "value / 2" },
        };

        // Only Final is named here: the column meant for SubTotals1 is not added to Final, and
        // Final's column is not added to SubTotals1.
        Common.processNewColumns(ref dataSet, "Final", ref newColumns);

        // 2 times 2 gives 4 in the one Final row.
        Assert.Equal(4.0, dataSet.Tables["Final"].Rows[0]["twice"]);
        Assert.False(dataSet.Tables["Final"].Columns.Contains("half"));
        Assert.False(dataSet.Tables["SubTotals1"].Columns.Contains("twice"));
    }

    [Fact]
    public void SubTotalMethodsComputeOneRowPerGroup()
    {
        var dataSet = new DataSet();
        // Group n holds 5, 9, 2, 4, 7, 4, 5, 4; group s holds 1, a DBNull and 3; group o'k holds
        // only 6.
        dataSet.Tables.Add(Table("Final", "region,value", new[] { 5, 9, 2, 4, 7, 4, 5, 4 }.Select(v => R("n", (double)v)).Concat(new[] { R("s", 1.0), R("s", DBNull.Value), R("s", 3.0), R("o'k", 6.0) }).ToArray()));
        string[] methods = { "SUM", "NUMBER", "AVERAGE", "MAX", "MIN", "SD", "ERRORBAR", "FIRSTQUARTILE", "THIRDQUARTILE" };

        AddSubTotals(dataSet, methods.Select(m => SubTotal(m, "Final", "region")).ToArray());

        DataTable subTotals = dataSet.Tables["SubTotals1"];
        // One sub-total table takes all nine methods, with the method name in SubTotalName1 and
        // one row per method and region.
        Assert.Equal(new[] { "SubTotalName1", "region", "value" }, subTotals.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        // Looks up one row by method and region with a DataTable filter and expects exactly one.
        Func<string, string, double> value = (method, region) => (double)subTotals.Select("SubTotalName1 = '" + method + "' AND region = '" + region + "'").Single()["value"];
        Assert.Equal(40, value("SUM", "n"));
        Assert.Equal(8, value("NUMBER", "n"));
        Assert.Equal(5, value("AVERAGE", "n"));
        Assert.Equal(9, value("MAX", "n"));
        Assert.Equal(2, value("MIN", "n"));
        // SD divides by the count: the squared deviations from the mean 5 sum to 32, 32 / 8 is 4,
        // and its root is 2.
        Assert.Equal(2, value("SD", "n"));
        // ERRORBAR is SD over the square root of the count, 2 over the root of 8, compared to ten
        // decimals.
        Assert.Equal(2 / Math.Sqrt(8), value("ERRORBAR", "n"), 10);
        // Both quartiles fit interpolation between sorted values at index (count - 1) times the
        // fraction: in 2,4,4,4,5,5,7,9 index 1.75 lies between 4 and 4, and index 5.25 between 5
        // and 7, which gives 5.5.
        Assert.Equal(4, value("FIRSTQUARTILE", "n"));
        Assert.Equal(5.5, value("THIRDQUARTILE", "n"));
        // With a DBNull among s's three cells the third quartile comes out -1, while the average,
        // max and min use only 1 and 3.
        Assert.Equal(-1, value("THIRDQUARTILE", "s"));
        Assert.Equal(2, value("AVERAGE", "s"));
        Assert.Equal(new[] { 3.0, 1.0 }, new[] { value("MAX", "s"), value("MIN", "s") });
        // The quote in o'k is doubled inside the filter string, as DataTable.Select needs.
        Assert.Equal(6, value("SUM", "o''k"));
    }

    [Fact]
    public void SubTotalsOfSubTotalsAccumulateRunningTotals()
    {
        var dataSet = new DataSet();
        dataSet.Tables.Add(Table("Final", "region,run,value", R("n", 1.0, 2.0), R("n", 2.0, 1.0), R("n", 2.0, 2.0), R("n", 3.0, 5.0), R("s", 2.0, 4.0)));

        // SUM by region and run gives n/1 2, n/2 3, n/3 5 and s/2 4 in SubTotals1; sub-totalling
        // SubTotals1 then writes to SubTotals2.
        AddSubTotals(dataSet, SubTotal("SUM", "Final", "region, run"));
        AddSubTotals(dataSet, SubTotal("ACCUMULATE", "SubTotals1", "region, run"));

        DataTable accumulated = dataSet.Tables["SubTotals2"];
        Assert.Equal(new[] { "SubTotalName2", "region", "run", "value" }, accumulated.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        // ACCUMULATE keeps a running total per region in run order (2, 2+3, 5+5) and starts over
        // at 4 for s; the source's SubTotalName1 column is not carried over.
        Assert.Equal(new[] { "ACCUMULATE n 1 2", "ACCUMULATE n 2 5", "ACCUMULATE n 3 10", "ACCUMULATE s 2 4" }, accumulated.Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray)));
    }

    [Fact]
    public void SubTotalTablesGetATabAndABoundGridFoundBackByName()
    {
        var dataSet = new DataSet();
        dataSet.Tables.Add(Table("Final", "value"));
        dataSet.Tables.Add(Table("SubTotals1", "value"));
        dataSet.Tables.Add(Table("SubTotals2", "value"));
        var grids = new Dictionary<string, DataGridView>();
        var tabs = new TabControl();
        tabs.TabPages.Add(new TabPage("Final") { Tag = "Final" });

        // Final already has its tab, marked by Tag, so only the two sub-total tables get new tabs.
        Common.updateDataGridViewsAndTabControl(ref dataSet, ref grids, tabs);

        // Display names put a hyphen after Sub; the two lookup helpers translate between the forms
        // through the tabs, and a name with no tab gives an empty string.
        Assert.Equal(new[] { "Final", "Sub-Totals1", "Sub-Totals2" }, tabs.TabPages.Cast<TabPage>().Select(p => p.Text));
        // Each grid is kept under its table name, bound to that table, and is the first control of
        // its tab.
        Assert.Same(dataSet.Tables["SubTotals2"], grids["SubTotals2"].DataSource);
        Assert.Same(grids["SubTotals1"], tabs.TabPages[1].Controls[0]);
        Assert.Equal("SubTotals2", Common.getTableNameFromTableDisplayName("Sub-Totals2", tabs));
        Assert.Equal("Sub-Totals1", Common.getTableDisplayNameFromTableName("SubTotals1", tabs));
        Assert.Equal("", Common.getTableNameFromTableDisplayName("Sub-Totals3", tabs));
    }

    [Fact]
    public void SubTotalTargetFollowsTheSourceNumber()
    {
        // The target is SubTotals followed by the source's number plus one, with Final counting as
        // 0; a name with no number comes back unchanged.
        Assert.Equal("SubTotals1", Common.getSubTotalTargetTableFromSourceTable("Final"));
        Assert.Equal("SubTotals3", Common.getSubTotalTargetTableFromSourceTable("SubTotals2"));
        Assert.Equal("SubTotals", Common.getSubTotalTargetTableFromSourceTable("SubTotals"));
    }

    [Fact]
    public void ExtractAlphaAndNumericSplitsTheTrailingDigits()
    {
        string alpha, numeric;
        // Only trailing digits split off: Run12 gives Run and 12, 42 gives an empty prefix, and
        // a1b does not end in a digit, so all of it is alpha.
        Common.ExtractAlphaAndNumeric("Run12", out alpha, out numeric);
        Assert.Equal(new[] { "Run", "12" }, new[] { alpha, numeric });
        Common.ExtractAlphaAndNumeric("42", out alpha, out numeric);
        Assert.Equal(new[] { "", "42" }, new[] { alpha, numeric });
        Common.ExtractAlphaAndNumeric("a1b", out alpha, out numeric);
        Assert.Equal(new[] { "a1b", "" }, new[] { alpha, numeric });
    }

    [Fact]
    public void FindSerieFromChartAreaNameGivesEachSeriesOfTheAreaOnce()
    {
        var chart = new Chart();
        chart.ChartAreas.Add(new ChartArea("A"));
        chart.ChartAreas.Add(new ChartArea("B"));
        chart.Series.Add("s1").ChartArea = "B";
        chart.Series.Add("s2").ChartArea = "A";
        chart.Series.Add("s3").ChartArea = "B";

        // The series of area B come back in the order they were added, and s2 of area A is left
        // out.
        Assert.Equal(new[] { "s1", "s3" }, Common.findSerieFromChartAreaName(chart, "B").Select(s => s.Name));
    }

    [Fact]
    public void ComposeFileNamePutsTheSuffixBeforeTheExtension()
    {
        // The suffix goes before the extension, and the result uses a backslash separator even
        // though a slash was given.
        Assert.Equal("dir\\a_out.csv", Common.composeFileName("dir/a.csv", "_out"));
    }

    [Fact]
    public void GetUniqueValuesKeepsFirstSeenOrderAndGivesEmptyForNull()
    {
        DataTable table = Table("Final", "a", R("b"), R("a"), R("b"), R(DBNull.Value));

        // Values keep the order in which they were first seen, repeats are dropped, and DBNull
        // becomes an empty string.
        Assert.Equal(new[] { "b", "a", "" }, Common.getUniqueValues(table, "a"));
    }
}
