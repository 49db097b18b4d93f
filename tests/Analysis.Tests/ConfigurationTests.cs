/*
 * Round-trips one fully filled Configuration through BinaryFormatter and XmlSerializer. It
 * compares the XML of what went in with the XML of what came back, so a setting lost on either
 * path changes the text. Saved gives every field a non-default value, including nested
 * dictionaries, ranges, chart windows and colours. It also adds two chart settings, the second
 * with a fixed Y scale but no limits. The database settings list is checked through XML alone.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms.DataVisualization.Charting;
using System.Xml.Serialization;
using DataProcessing;
using Xunit;

public class ConfigurationTests
{
    static Configuration Saved()
    {
        var configuration = new Configuration();
        // One import filter: sample limited to the range a10 to a20.
        configuration._importFilterParams = new XMLSerializableDictionary<string, List<StringRange>>(new Dictionary<string, List<StringRange>> { { "sample", new List<StringRange> { new StringRange("a10", "a20") } } });
        configuration._bAllConditionsTrueToImport = true;
        configuration._mergeRowsParams.Add("run");
        configuration._newColumnsParams.Add(new Configuration.NewColumn("twice", "Final", "Final", "System.Double") { _expression = "value * 2" });
        configuration._visibleColumns.Add("run");
        configuration._columnsDisplayIndex = new XMLSerializableDictionary<string, int>(new Dictionary<string, int> { { "run", 3 } });
        configuration._subTotalsParams.Add(new Configuration.NewColumn("SUM", "SUM", "Final", "") { _expression = "SUM(value grouped by region [])" });
        configuration._bDispatchDataByKey = true;
        configuration._dispatchDataKey = "k1";
        configuration._dispatchDataKey2 = "k2";
        configuration._dispatchDataKey3 = "k3";
        configuration._dispatchDataKey4 = "k4";
        configuration._dispatchDataKey5 = "k5";
        configuration._chartsWindows = new XMLSerializableDictionary<string, ChartWindow>(new Dictionary<string, ChartWindow> { { "Preview", new ChartWindow { WindowRectangle = new Rectangle(1, 2, 3, 4), LegendDocking = Docking.Bottom } } });
        var chart = new ChartSettings { WindowName = "Preview", ChartType = SeriesChartType.Column, Group1 = "region", AutoYScale = false, YMinimum = 1, YMaximum = 9 };
        chart.SelectedGroup1.Add("Any value");
        chart.SeriesColor = new XMLSerializableDictionary<string, Color>(new Dictionary<string, Color> { { "value-n", Color.Red } });
        configuration._chartsSettings.Add(chart);
        // AutoYScale is off with no Y limits set, the case that the binary load turns back to
        // automatic.
        configuration._chartsSettings.Add(new ChartSettings { WindowName = "Main Window", AutoYScale = false });
        return configuration;
    }

    /// <summary>
    /// Serializes to a string so that two objects can be compared as text.
    /// </summary>
    static string Xml<T>(T value)
    {
        var writer = new StringWriter();
        new XmlSerializer(typeof(T)).Serialize(writer, value);
        return writer.ToString();
    }

    static T FromXml<T>(string xml)
    {
        return (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(xml));
    }

    [Fact]
    public void BinaryRoundTripKeepsEverySettingAndTurnsEmptyFixedYScalesBackToAuto()
    {
        Configuration saved = Saved();
        var stream = new MemoryStream();
        new BinaryFormatter().Serialize(stream, saved);
        stream.Position = 0;

        var loaded = (Configuration)new BinaryFormatter().Deserialize(stream);

        // After the binary load, the chart setting without limits is automatic again, while the
        // one with limits 1 and 9 keeps its fixed scale.
        Assert.True(loaded._chartsSettings[1].AutoYScale);
        Assert.False(loaded._chartsSettings[0].AutoYScale);
        Assert.Equal(Color.Red, loaded._chartsSettings[0].SeriesColor.ToDictionary()["value-n"]);
        // Setting the flag on the saved copy too removes the only expected difference, so the XML
        // of both must then match.
        saved._chartsSettings[1].AutoYScale = true;
        Assert.Equal(Xml(saved), Xml(loaded));
    }

    [Fact]
    public void XmlRoundTripKeepsEverySetting()
    {
        string xml = Xml(Saved());
        var databases = new AllDatabaseSettings();
        databases.Add(new DatabaseSettings { bEnable = true, ServerName = "localhost", Name = "runs", Engine = "sqlite", UserName = "u", Password = "p" });
        // The second entry sets only a name, so fields left at their defaults take part in the
        // round trip too.
        databases.Add(new DatabaseSettings { Name = "second" });
        string databasesXml = Xml(databases);

        var loaded = FromXml<Configuration>(xml);
        var loadedDatabases = FromXml<AllDatabaseSettings>(databasesXml);

        // k5 in the text shows that the fifth dispatch key is written.
        Assert.Contains("k5", xml);
        // Writing the loaded object again must give the same XML, text for text.
        Assert.Equal(xml, Xml(loaded));
        // A nested value, the upper end of the filter range, survives the XML round trip.
        Assert.Equal("a20", loaded._importFilterParams.ToDictionary()["sample"][0].Range2);
        Assert.Equal(new Rectangle(1, 2, 3, 4), loaded._chartsWindows.ToDictionary()["Preview"].WindowRectangle);
        Assert.Equal(Color.Red, loaded._chartsSettings[0].SeriesColor.ToDictionary()["value-n"]);
        Assert.Equal(2, loadedDatabases.Count());
        Assert.Equal(databasesXml, Xml(loadedDatabases));
        Assert.Contains("localhost", databasesXml);
    }
}
