using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

namespace DataProcessing
{
    public interface ChartInteraction
    {
        /// <summary>
        /// Write-only, so callers push in the hit-test result of a click, and implementers cannot
        /// read it back through this interface.
        /// </summary>
        HitTestResult SetHitTestResult
        {
            set;
        }

        string ContextWindowName
        {
            set;
        }

        Chart CurrentChart { get; set; }

        /// <summary>
        /// Called when someone makes a mouse selection on the chart.
        /// </summary>
        void handleChartClick(MouseEventArgs e);
    }
}
