using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

namespace DataProcessing
{
    /// <summary>
    /// A window that generateGraph opens for each named chart window other than "Main Window":
    /// a chart with the area "ChartArea1" and one legend, and a list for statistics.
    /// </summary>
    public class PreviewChartForm : Form
    {
        public PreviewChartForm()
        {
            ChartDisplay = new Chart();
            ChartDisplay.ChartAreas.Add(new ChartArea("ChartArea1"));
            ChartDisplay.Legends.Add(new Legend("Legend1"));
            ChartDisplay.Dock = DockStyle.Fill;

            StatisticListView = new ListView();
            StatisticListView.Dock = DockStyle.Bottom;

            Controls.Add(ChartDisplay);
            Controls.Add(StatisticListView);
        }

        public Chart ChartDisplay { get; private set; }
        public ListView StatisticListView { get; private set; }
    }
}
