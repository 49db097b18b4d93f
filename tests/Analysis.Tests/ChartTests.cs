/*
 * Drives Common.drawChart and Common.generateGraph against the chart stub and checks the series,
 * points, colours, axes and windows they leave behind. Each test builds a fresh chart with the
 * area "ChartArea1" and one legend, as PreviewChartForm does, and most of them share one "Final"
 * data set. Draw turns the settings' group columns into tables of distinct keys before calling
 * drawChart. Points prints a series as "x:y" pairs, with several Y values joined by "/", so that
 * one string compares both the order and the values.
 */
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using DataProcessing;
using Xunit;

public class ChartTests
{
    /// <summary>
    /// Builds a one-table set whose region and sample columns are text and whose run, value and
    /// other columns are doubles; each object array is one row, in column order.
    /// </summary>
    static DataSet Data(string table, params object[][] rows)
    {
        var dataSet = new DataSet();
        DataTable t = dataSet.Tables.Add(table);
        t.Columns.Add("region");
        t.Columns.Add("sample");
        t.Columns.Add("run", typeof(double));
        t.Columns.Add("value", typeof(double));
        t.Columns.Add("other", typeof(double));
        foreach (object[] row in rows)
            t.Rows.Add(row);
        return dataSet;
    }

    /// <summary>
    /// Shared by several tests and only read. The first two n/s1 rows come in descending run order,
    /// so a series whose points read 1 then 2 shows the points were sorted by X; o'k is a group
    /// value that holds a quote.
    /// </summary>
    static readonly DataSet Final = Data("Final",
        new object[] { "n", "s1", 2.0, 20.0, 1.0 }, new object[] { "n", "s1", 1.0, 10.0, 2.0 }, new object[] { "s", "s1", 1.0, 30.0, 3.0 },
        new object[] { "n", "s2", 1.0, 40.0, 4.0 }, new object[] { "e", "s2", 1.0, 50.0, 5.0 }, new object[] { "o'k", "s3", 1.0, 60.0, 6.0 });

    static Chart NewChart()
    {
        var chart = new Chart();
        chart.ChartAreas.Add(new ChartArea("ChartArea1"));
        chart.Legends.Add(new Legend("Legend1"));
        return chart;
    }

    /// <summary>
    /// A Line chart of "value" against "run" on the Final table in ChartArea1, grouped by group1
    /// and limited to the selected values of it; the first test passes "Any value" and keeps every
    /// region.
    /// </summary>
    static ChartSettings Settings(string window, string group1, params string[] selected1)
    {
        var settings = new ChartSettings { WindowName = window, DataTableName = "Final", ChartAreaName = "ChartArea1", ChartType = SeriesChartType.Line, Group1 = group1, DataToPlot = "value", XValues = "run" };
        settings.SelectedGroup1.AddRange(selected1);
        return settings;
    }

    static void Draw(Chart chart, DataSet dataSet, ChartSettings settings)
    {
        DataTable table = dataSet.Tables[settings.DataTableName];
        // Group2 is optional, so its key table stays null when no second group is set;
        // ToTable(true, column) keeps one row per distinct value.
        DataTable keys2 = settings.Group2 == null ? null : table.DefaultView.ToTable(true, settings.Group2);
        Common.drawChart(table.DefaultView.ToTable(true, settings.Group1), keys2, null, null, null, dataSet, settings, false, chart, new ListView(), 2, 2);
    }

    static string Points(Series series)
    {
        return string.Join(" ", series.Points.Select(p => p.XValue + ":" + string.Join("/", p.YValues)));
    }

    [Fact]
    public void DrawChartAddsASeriesPerAllowedGroupCombinationInXOrder()
    {
        var chart = NewChart();
        ChartSettings settings = Settings("Main Window", "region", "Any value");
        settings.Group2 = "sample";
        settings.SelectedGroup2.AddRange(new[] { "s1", "s3" });
        settings.AutoYScale = false;
        settings.YMinimum = 5;
        settings.YMaximum = 60;
        settings.SeriesColor = new XMLSerializableDictionary<string, Color>(new Dictionary<string, Color> { { "value-n-s1", Color.Red } });

        Draw(chart, Final, settings);

        // Region is open to any value but sample only to s1 and s3, so n/s2 and e/s2 give no
        // series; each name joins the plotted column and the group values with hyphens.
        Assert.Equal(new[] { "value-n-s1", "value-s-s1", "value-o'k-s3" }, chart.Series.Select(s => s.Name));
        // The n/s1 rows come in as run 2 then run 1 and leave as 1:10 2:20, sorted by X.
        Assert.Equal("1:10 2:20", Points(chart.Series["value-n-s1"]));
        Assert.Equal("1:30", Points(chart.Series["value-s-s1"]));
        // Only value-n-s1 has an entry in SeriesColor, and it gets that colour.
        Assert.Equal(Color.Red, chart.Series["value-n-s1"].Color);
        Assert.Equal(SeriesChartType.Line, chart.Series["value-s-s1"].ChartType);
        Axis axisY = chart.ChartAreas["ChartArea1"].AxisY;
        // AutoYScale is off, so the fixed limits 5 and 60 land on the Y axis, whose title is the
        // plotted column.
        Assert.Equal(new[] { 5.0, 60.0 }, new[] { axisY.Minimum, axisY.Maximum });
        Assert.Equal("value", axisY.Title);
    }

    [Fact]
    public void DrawChartPutsSplitSeriesIntoNewAreas()
    {
        var chart = NewChart();
        ChartSettings settings = Settings("Main Window", "region", "n", "s");
        settings.SplitSeries = true;

        Draw(chart, Final, settings);

        string[] areas = chart.Series.Select(s => s.ChartArea).ToArray();
        // Splitting n and s gives two series, each in a new area of its own rather than
        // ChartArea1; the name indexer throws for an area that was not added to the chart.
        Assert.Equal(2, areas.Distinct().Count());
        Assert.DoesNotContain("ChartArea1", areas);
        Assert.All(areas, area => Assert.NotNull(chart.ChartAreas[area]));
    }

    [Fact]
    public void StackedChartsAddASeriesPerStackedGroup()
    {
        var chart = NewChart();
        ChartSettings settings = Settings("Main Window", "sample", "s2");
        settings.ChartType = SeriesChartType.StackedColumn;
        settings.StackedGroups.Add("other");

        Draw(chart, Final, settings);

        // A stacked type adds one series per stacked column after the plotted one, both over the
        // same s2 rows: n gives 40 and 4, e gives 50 and 5, all at run 1.
        Assert.Equal(new[] { "value-s2", "other-s2" }, chart.Series.Select(s => s.Name));
        Assert.Equal("1:40 1:50", Points(chart.Series["value-s2"]));
        Assert.Equal("1:4 1:5", Points(chart.Series["other-s2"]));
        Assert.All(chart.Series, s => Assert.Equal(SeriesChartType.StackedColumn, s.ChartType));
    }

    [Fact]
    public void ErrorBarsSpanTheIntervalTimesTheErrorValueForEachSeries()
    {
        var chart = NewChart();
        // A sub-total table: the AVERAGE rows hold the means and the ERRORBAR rows the error
        // values for the same sample and run.
        DataSet subTotals = Data("SubTotals1",
            new object[] { "AVERAGE", "a", 2.0, 20.0, null }, new object[] { "AVERAGE", "a", 1.0, 10.0, null },
            new object[] { "ERRORBAR", "a", 1.0, 0.5, null }, new object[] { "ERRORBAR", "a", 2.0, 1.0, null },
            new object[] { "AVERAGE", "b", 1.0, 30.0, null }, new object[] { "ERRORBAR", "b", 1.0, 2.0, null });
        ChartSettings settings = Settings("Main Window", "region", "AVERAGE");
        settings.DataTableName = "SubTotals1";
        settings.ChartType = SeriesChartType.ErrorBar;
        settings.Group2 = "sample";
        settings.SelectedGroup2.Add("Any value");
        settings.ErrorBarGroup = "region";
        settings.ErrorBarSelectedGroup.Add("ERRORBAR");

        Draw(chart, subTotals, settings);

        Assert.Equal("1:10 2:20", Points(chart.Series["value-AVERAGE-a"]));
        // Each error-bar point holds the mean, then the mean minus and plus twice the error value:
        // for a, 10 with 0.5 gives 10/9/11 and 20 with 1 gives 20/18/22.
        Assert.Equal("1:10/9/11 2:20/18/22", Points(chart.Series["Error Bars-AVERAGE-a"]));
        Assert.Equal("1:30", Points(chart.Series["value-AVERAGE-b"]));
        // For b, 30 with 2 gives 26 and 34, and the error-bar series keeps three Y values per
        // point.
        Assert.Equal("1:30/26/34", Points(chart.Series["Error Bars-AVERAGE-b"]));
        Assert.Equal(3, chart.Series["Error Bars-AVERAGE-b"].YValuesPerPoint);
    }

    [Fact]
    public void GenerateGraphDrawsEachSettingIntoItsWindow()
    {
        // The form passed as owner collects the preview windows that generateGraph opens, so
        // OwnedForms can be searched afterwards.
        var owner = new Form();
        var mainChart = NewChart();
        var windows = new Dictionary<string, ChartWindow>
        {
            { "Main Window", new ChartWindow() },
            { "Preview", new ChartWindow { WindowRectangle = new Rectangle(10, 20, 300, 200), LegendDocking = Docking.Bottom } },
        };
        var settings = new List<ChartSettings> { Settings("Main Window", "region", "n"), Settings("Preview", "region", "s") };
        List<string> names;

        Common.generateGraph(owner, mainChart, new ListView(), windows, settings, Final, null, null, null, null, null, null, null, 2, 2, out names);

        // Only the Preview setting opens a window; the Main Window setting is drawn into
        // mainChart, and only Preview's name comes back in names.
        var preview = (PreviewChartForm)owner.OwnedForms.Single();
        Assert.Equal(new[] { "Preview" }, names);
        Assert.Equal("Preview", preview.Text);
        Assert.Equal(new Rectangle(10, 20, 300, 200), preview.Bounds);
        Assert.Equal(new[] { "value-n" }, mainChart.Series.Select(s => s.Name));
        Assert.Equal("1:30", Points(preview.ChartDisplay.Series["value-s"]));
        Assert.Equal(Docking.Bottom, preview.ChartDisplay.Legends[0].Docking);
        // Preview's Bottom docking comes from its ChartWindow, while the main chart's legend ends
        // up Right with a default ChartWindow.
        Assert.Equal(Docking.Right, mainChart.Legends[0].Docking);
        // Closes the owned window so that it does not stay open after the test.
        preview.Close();
    }
}
