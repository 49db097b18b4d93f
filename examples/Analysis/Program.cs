/*
 * Runs a saved analysis from the command line. It reads the XML settings, imports each log file
 * with the semicolon parser, and merges rows and then files into the "Final" table. It then adds
 * new columns and sub-total tables, shows the tables, draws the charts, prints all of it and opens
 * the main window. The Common steps work on one data set in this order, each reading what the
 * previous one wrote. The main window is both the owner of any preview windows and the receiver of
 * the sub-total row-selection handlers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.Xml.Serialization;
using ASC_PARSER;
using DataProcessing;

namespace Analysis
{
    /// <summary>
    /// Runs a saved analysis on semicolon-separated log files: import, merge, new columns,
    /// sub-totals and charts, then prints the tables and the charts' points and shows the main
    /// window. Arguments: the settings file, then one or more log files.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            // Needs the settings file and at least one log; with fewer arguments it prints the
            // usage and exits with 1.
            if (args.Length < 2)
            {
                Console.WriteLine("Usage: Analysis settings.xml log1 [log2 ...]");
                return 1;
            }

            Configuration settings;
            using (StreamReader reader = new StreamReader(args[0]))
            {
                settings = (Configuration)new XmlSerializer(typeof(Configuration)).Deserialize(reader);
            }

            // The column types of the example's own logs.
            Dictionary<string, string> columnTypes = new Dictionary<string, string> { { "run", "System.Double" }, { "value", "System.Double" } };
            Asc2DataSet parser = new Asc2DataSet(Asc2DataSet.FileEncoding.ASCII_ENCODING, ";");
            List<DataSet> importedDataSets = new List<DataSet>();
            // Each log becomes a data set of its own, filtered on import by the saved import
            // filter; the merge steps below join them.
            foreach (string logFile in args.Skip(1))
            {
                importedDataSets.Add(parser.ConvertWithSplit(CultureInfo.InvariantCulture.NumberFormat, logFile, true, columnTypes, settings._importFilterParams.ToDictionary(), settings._bAllConditionsTrueToImport));
            }

            DataSet mergedDataSet = new DataSet();
            DataSet finalDataSet = new DataSet();
            // mergeRows returns false, for instance for a log that has a header but no rows, and
            // the run then stops with 1.
            if (!Common.mergeRows(ref importedDataSets, ref settings._mergeRowsParams))
                return 1;
            Common.mergeFiles(ref importedDataSets, ref mergedDataSet, ref finalDataSet);
            Common.processNewColumns(ref finalDataSet, "Final", ref settings._newColumnsParams);

            MainWindow mainWindow = new MainWindow();
            // Lays out the sub-total tables before addSubTotal fills them one by one, the same
            // order the tests use.
            Common.updateSubTotalsTableStructure(ref finalDataSet, settings._subTotalsParams, settings._newColumnsParams);
            foreach (Configuration.NewColumn subTotal in settings._subTotalsParams)
            {
                string targetTableName;
                Common.addSubTotal(mainWindow, mainWindow, ref finalDataSet, Common.subTotalsRowSelectionEvent, Common.subTotalsEndRowSelectionEvent, subTotal, out targetTableName);
            }
            // Called after the sub-totals so that their tables get tabs next to Final.
            mainWindow.ShowTables(finalDataSet);

            List<string> chartWindowNames;
            // Settings for "Main Window" draw into this window's own chart and list; each other
            // window name opens a preview form owned by mainWindow, and those names come back in
            // chartWindowNames.
            Common.generateGraph(mainWindow, mainWindow.ChartDisplay, mainWindow.StatisticListView, settings._chartsWindows.ToDictionary(), settings._chartsSettings, finalDataSet, null, null, null, null, null, null, null, 2, 1, out chartWindowNames);

            foreach (DataTable table in finalDataSet.Tables)
            {
                Console.WriteLine("Table " + table.TableName + ": " + string.Join(", ", table.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
                foreach (DataRow row in table.Rows)
                    Console.WriteLine("  " + string.Join(" | ", row.ItemArray));
            }
            printChart(mainWindow.Text, mainWindow.ChartDisplay);
            // The preview windows are found again as the owned forms of the main window.
            foreach (PreviewChartForm previewForm in mainWindow.OwnedForms.OfType<PreviewChartForm>())
                printChart(previewForm.Text, previewForm.ChartDisplay);

            // Blocks until the main window is closed.
            Application.Run(mainWindow);
            return 0;
        }

        private static void printChart(string windowName, Chart chart)
        {
            Console.WriteLine("Chart " + windowName + ":");
            foreach (Series series in chart.Series)
                Console.WriteLine("  " + series.Name + ": " + string.Join(" ", series.Points.Select(p => "(" + p.XValue + "; " + string.Join(", ", p.YValues) + ")")));
        }
    }
}
