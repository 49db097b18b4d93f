// Stand-in for System.Windows.Forms.DataVisualization (the chart control), whose Mono build throws
// NotImplementedException. It keeps the chart areas, series, legends and points that callers set,
// and draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public enum SeriesChartType { Point, Line, Column, ErrorBar, StackedArea, StackedArea100, StackedBar, StackedBar100, StackedColumn, StackedColumn100 }

    public enum Docking { Top, Right, Bottom, Left }

    public enum IntervalAutoMode { FixedCount, VariableCount }

    /// <summary>
    /// The real HitTestResult carries the hit element type, series and point index; this stub's
    /// class has no members at all.
    /// </summary>
    public class HitTestResult
    {
    }

    /// <summary>
    /// Nothing is painted here, while the real control renders its areas, series and legends; the
    /// stub only keeps what callers set.
    /// </summary>
    public class Chart : Control
    {
        public Chart()
        {
            ChartAreas = new NamedElementCollection<ChartArea>();
            Series = new SeriesCollection(this);
            Legends = new NamedElementCollection<Legend>();
        }

        public NamedElementCollection<ChartArea> ChartAreas { get; private set; }
        public SeriesCollection Series { get; private set; }
        public NamedElementCollection<Legend> Legends { get; private set; }
    }

    public abstract class ChartNamedElement
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// Elements found by index or by name. A second element under a name already there throws
    /// ArgumentException, as does a name that is not there.
    /// </summary>
    public class NamedElementCollection<T> : Collection<T> where T : ChartNamedElement
    {
        public T this[string name]
        {
            get
            {
                T element = this.FirstOrDefault(e => e.Name == name);
                if (element == null)
                    throw new ArgumentException("No chart element named '" + name + "'.");
                return element;
            }
        }

        protected override void InsertItem(int index, T item)
        {
            if (this.Any(e => e.Name == item.Name))
                throw new ArgumentException("A chart element named '" + item.Name + "' already exists.");
            base.InsertItem(index, item);
        }
    }

    /// <summary>
    /// A series added with no chart area takes the chart's first area.
    /// </summary>
    public class SeriesCollection : NamedElementCollection<Series>
    {
        private readonly Chart _chart;

        public SeriesCollection(Chart chart)
        {
            _chart = chart;
        }

        public Series Add(string name)
        {
            Series series = new Series(name);
            Add(series);
            return series;
        }

        protected override void InsertItem(int index, Series item)
        {
            base.InsertItem(index, item);
            if (string.IsNullOrEmpty(item.ChartArea) && _chart.ChartAreas.Count != 0)
                item.ChartArea = _chart.ChartAreas[0].Name;
        }
    }

    public class ChartArea : ChartNamedElement
    {
        public ChartArea(string name)
        {
            Name = name;
            AxisX = new Axis();
            AxisY = new Axis();
            Area3DStyle = new ChartArea3DStyle();
        }

        public Axis AxisX { get; private set; }
        public Axis AxisY { get; private set; }
        public ChartArea3DStyle Area3DStyle { get; private set; }
    }

    public class ChartArea3DStyle
    {
        public bool Enable3D { get; set; }
    }

    public class Axis
    {
        public Axis()
        {
            Minimum = double.NaN;
            Maximum = double.NaN;
            MajorGrid = new Grid();
            MinorGrid = new Grid();
            MajorTickMark = new TickMark();
            MinorTickMark = new TickMark();
            LabelStyle = new LabelStyle();
        }

        public string Title { get; set; }
        public bool IsLabelAutoFit { get; set; }
        public IntervalAutoMode IntervalAutoMode { get; set; }
        /// <summary>NaN until set, which means automatic.</summary>
        public double Minimum { get; set; }
        public double Maximum { get; set; }
        public bool IsMarginVisible { get; set; }
        public Grid MajorGrid { get; private set; }
        public Grid MinorGrid { get; private set; }
        public TickMark MajorTickMark { get; private set; }
        public TickMark MinorTickMark { get; private set; }
        public LabelStyle LabelStyle { get; private set; }
    }

    public class Grid
    {
        /// <summary>
        /// Enabled starts false for every grid and tick mark here; in the real control the major
        /// grid and the major tick marks start enabled.
        /// </summary>
        public bool Enabled { get; set; }
    }

    public class TickMark : Grid
    {
    }

    public class LabelStyle
    {
        public string Format { get; set; }
    }

    public class Legend : ChartNamedElement
    {
        public Legend(string name)
        {
            Name = name;
            InsideChartArea = "";
        }

        public string InsideChartArea { get; set; }
        /// <summary>
        /// Docking starts as Top, the enum's first value; a real legend starts docked Right.
        /// </summary>
        public Docking Docking { get; set; }
    }

    public class Series : ChartNamedElement
    {
        private readonly Dictionary<string, string> _customProperties = new Dictionary<string, string>();

        public Series(string name)
        {
            Name = name;
            Points = new DataPointCollection();
            YValuesPerPoint = 1;
        }

        public string ChartArea { get; set; }
        /// <summary>
        /// ChartType starts as Point, the enum's first value; a real series starts as Column.
        /// </summary>
        public SeriesChartType ChartType { get; set; }
        public Color Color { get; set; }
        public bool IsValueShownAsLabel { get; set; }
        public string LabelFormat { get; set; }
        public int YValuesPerPoint { get; set; }
        public DataPointCollection Points { get; private set; }

        /// <summary>Custom properties such as "ErrorBarStyle".</summary>
        public string this[string name]
        {
            get { return _customProperties.ContainsKey(name) ? _customProperties[name] : null; }
            set { _customProperties[name] = value; }
        }
    }

    public class DataPoint
    {
        public DataPoint(object xValue, double[] yValues)
        {
            XValue = ToDouble(xValue);
            YValues = yValues;
        }

        /// <summary>An X value that is not a number is kept as 0.</summary>
        public double XValue { get; private set; }
        public double[] YValues { get; private set; }

        internal static double ToDouble(object value)
        {
            double result;
            if (value is string)
                return double.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0;
            try
            {
                return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            catch (InvalidCastException)
            {
                return 0;
            }
        }
    }

    public class DataPointCollection : Collection<DataPoint>
    {
        /// <summary>
        /// Replaces the points with one point per X value, taking the Y value at the same index
        /// from each Y list.
        /// </summary>
        public void DataBindXY(IEnumerable xValue, params IEnumerable[] yValues)
        {
            List<object>[] yLists = yValues.Select(y => y.Cast<object>().ToList()).ToArray();
            Clear();
            int i = 0;
            foreach (object x in xValue)
            {
                Add(new DataPoint(x, yLists.Select(y => DataPoint.ToDouble(y[i])).ToArray()));
                i++;
            }
        }

        public void AddXY(object xValue, params object[] yValue)
        {
            Add(new DataPoint(xValue, yValue.Select(DataPoint.ToDouble).ToArray()));
        }
    }
}
