using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using DataProcessing;

namespace Analysis
{
    /// <summary>
    /// The caller's main window: the tabs and grids of the tables above the chart and statistics
    /// list of a chart window. It is the EventInterface that addSubTotal is handed.
    /// </summary>
    public class MainWindow : PreviewChartForm, EventInterface
    {
        public event Common.onRowSelection RowSelectionEvent;
        public event Common.onEndRowSelection EndRowSelectionEvent;

        private Dictionary<string, DataGridView> _subTotalsDataGridViews = new Dictionary<string, DataGridView>();

        public MainWindow()
        {
            Text = "Main Window";
            Width = 900;
            Height = 700;

            TableTabs = new TabControl();
            TableTabs.Dock = DockStyle.Top;
            TableTabs.Height = 300;
            Controls.Add(TableTabs);
        }

        public TabControl TableTabs { get; private set; }

        /// <summary>
        /// A "Final" tab with its grid, then a tab and a grid per sub-total table.
        /// </summary>
        public void ShowTables(DataSet finalDataSet)
        {
            TabPage finalPage = new TabPage("Final");
            finalPage.Tag = "Final";
            DataGridView finalGrid = new DataGridView();
            finalGrid.Dock = DockStyle.Fill;
            finalPage.Controls.Add(finalGrid);
            TableTabs.TabPages.Add(finalPage);
            finalGrid.DataSource = finalDataSet.Tables["Final"];

            Common.updateDataGridViewsAndTabControl(ref finalDataSet, ref _subTotalsDataGridViews, TableTabs);
        }
    }
}
