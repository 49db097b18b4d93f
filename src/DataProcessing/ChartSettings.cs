/*
 * Plain settings types for charts, chart windows and database connections, shaped so XmlSerializer
 * can write and read them. XMLSerializableDictionary turns a dictionary into a list of key/value
 * items, because XmlSerializer cannot write an IDictionary. ChartSettings keeps series colors in
 * one such wrapper and exposes a second, string-valued wrapper for XML, so each Color crosses as
 * invariant text. On writing, the wrapper's list is rebuilt from Original. On reading, Original
 * stays null, the items fill the list, and ToDictionary turns them back into a dictionary.
 */
using System.Windows.Forms.DataVisualization.Charting;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using System.Xml;
using System.Drawing;
using System;
using System.Linq;

namespace DataProcessing
{
    [Serializable]
    public class XMLSerializableDictionary<K, V>
    {
        /// <summary>
        /// Created on first get and reused afterwards. While Original is set, every get clears and
        /// refills it, so items added to it by hand are then lost.
        /// </summary>
        private Collection<KeyAndValue> _list;
        /// <summary>
        /// Ignored by XmlSerializer, so only KeysAndValues carries the entries into XML.
        /// </summary>
        [XmlIgnore]
        public IDictionary<K, V> Original
        {
            get;
            set;
        }
        public XMLSerializableDictionary(IDictionary<K, V> original)
        {
            this.Original = original;
        }

        public XMLSerializableDictionary()
        {
        }

        [XmlElement]
        public Collection<KeyAndValue> KeysAndValues
        {
            // With Original null, the getter returns the same stored list, so XmlSerializer can
            // add items to it on reading even though the property has no setter.
            get
            {
                if (this._list == null)
                {
                    _list = new Collection<KeyAndValue>();
                }

                if (this.Original == null)
                {
                    return _list;
                }

                // Clearing first keeps the list equal to Original; without it, each get would
                // append the entries again and duplicate them.
                this._list.Clear();
                foreach (KeyValuePair<K, V> entry in this.Original)
                {
                    _list.Add(new KeyAndValue
                    {
                        Key = entry.Key,
                        Value = entry.Value
                    });
                }
                return _list;
            }

        }

        /// <summary>
        /// Reads through KeysAndValues, so it copies Original when that is set and uses the read
        /// items otherwise. A duplicate or null key makes Enumerable.ToDictionary throw.
        /// </summary>
        public Dictionary<K, V> ToDictionary()
        {
            return this.KeysAndValues.ToDictionary(key => key.Key, value => value.Value);
        }

        /// <summary>
        /// A public class with public get/set properties and the implicit parameterless
        /// constructor, so XmlSerializer can create and fill each item.
        /// </summary>
        [Serializable]
        public class KeyAndValue
        {
            public K Key
            {
                get;
                set;
            }
            public V Value
            {
                get;
                set;
            }
        }
    }

    [Serializable]
    public class StringRange
    {
        /// <summary>
        /// Parameterless form for serializers; both ranges start null.
        /// </summary>
        public StringRange() : this(null, null) { }
        public StringRange(string range1, string range2)
        {
            Range1 = range1;
            Range2 = range2;
        }

        public string Range1 { get; set; }
        public string Range2 { get; set; }

    }
    /// <summary>
    /// Has no parameterless constructor, so all five names and five values are given at
    /// construction, paired by number: Filter1Name goes with Filter1Value.
    /// </summary>
    public class FiveUplet
    {
        public FiveUplet(string filter1Name, string filter2Name, string filter3Name, string filter4Name, string filter5Name,
            string filter1Value, string filter2Value, string filter3Value, string filter4Value, string filter5Value )
        {
            Filter1Name = filter1Name;
            Filter2Name = filter2Name;
            Filter3Name = filter3Name;
            Filter4Name = filter4Name;
            Filter5Name = filter5Name;
            Filter1Value = filter1Value;
            Filter2Value = filter2Value;
            Filter3Value = filter3Value;
            Filter4Value = filter4Value;
            Filter5Value = filter5Value;
        }

        public string Filter1Name { get; set; }
        public string Filter2Name { get; set; }
        public string Filter3Name { get; set; }
        public string Filter4Name { get; set; }
        public string Filter5Name { get; set; }
        public string Filter1Value { get; set; }
        public string Filter2Value { get; set; }
        public string Filter3Value { get; set; }
        public string Filter4Value { get; set; }
        public string Filter5Value { get; set; }
    }
    [Serializable]
    public class DatabaseSettings
    {
        public bool bEnable;
        public string ServerName;
        public string Name;
        public string Engine;
        public string UserName;
        public string Password;
    }

    [Serializable]
    public class AllDatabaseSettings
    {
        /// <summary>
        /// A public field, so XmlSerializer writes the list directly; the methods below only wrap
        /// it.
        /// </summary>
        public List<DatabaseSettings> _databaseSettingsList = new List<DatabaseSettings>();

        public AllDatabaseSettings()
        {
        }

        public void Clear()
        {
            _databaseSettingsList.Clear();
        }

        public void Add(DatabaseSettings item)
        {
            _databaseSettingsList.Add(item);
        }

        public int Count()
        {
            return _databaseSettingsList.Count;
        }

        /// <summary>
        /// Gives null instead of throwing when the index is out of range; with two items, Get(2)
        /// and Get(-1) both return null.
        /// </summary>
        public DatabaseSettings Get(int idx)
        {
            if (idx >= 0 && idx < _databaseSettingsList.Count)
            {
                return _databaseSettingsList[idx];
            }
            return null;
        }
    };

    [Serializable]
    public class ChartWindow
    {
        /// <summary>
        /// These values stay only for members that the XML being read does not contain; an element
        /// that is present overwrites them.
        /// </summary>
        public ChartWindow()
        {
            WindowRectangle = new Rectangle();
            Enable3D = false;
            LegendInsideChartArea = "";
            LegendDocking = Docking.Right;
            EnableLegend = true;
        }
        public Rectangle WindowRectangle;
        public bool Enable3D;
        public string LegendInsideChartArea;
        public Docking LegendDocking;
        public bool EnableLegend;
    };

    [Serializable]
    public class ChartSettings
    {
        /// <summary>
        /// The lists and the color wrapper start empty rather than null, so callers can add to them
        /// at once. ConfidenceInterval starts at 1.
        /// </summary>
        public ChartSettings()
        {
            StackedGroups = new List<string>();
            SelectedGroup1 = new List<string>();
            SelectedGroup2 = new List<string>();
            SelectedGroup3 = new List<string>();
            SelectedGroup4 = new List<string>();
            SelectedGroup5 = new List<string>();
            ErrorBarSelectedGroup = new List<string>();
            SelectedXValues = new List<string>();
            SeriesColor = new XMLSerializableDictionary<string, Color>();
            AutoYScale = true;
            AxisXMajorGrid = true;
            AxisXMajorTickMark = false;
            AxisXMinorGrid = false;
            AxisXMinorTickMark = false;
            AxisYMajorGrid = true;
            AxisYMajorTickMark = false;
            AxisYMinorGrid = false;
            AxisYMinorTickMark = false;
            SplitSeries = false;
            ConfidenceInterval = 1;
        }

        public string WindowName { get; set; }
        public string DataTableName { get; set; }
        public System.Windows.Forms.DataVisualization.Charting.SeriesChartType ChartType { get; set; }
        public string ChartAreaName { get; set; }
        public string Title { get; set; }
        public string Group1 { get; set; }
        public string Group2 { get; set; }
        public string Group3 { get; set; }
        public string Group4 { get; set; }
        public string Group5 { get; set; }
        public string ErrorBarGroup { get; set; }
        public List<string> StackedGroups { get; set; }
        public List<string> SelectedGroup1 { get; set; }
        public List<string> SelectedGroup2 { get; set; }
        public List<string> SelectedGroup3 { get; set; }
        public List<string> SelectedGroup4 { get; set; }
        public List<string> SelectedGroup5 { get; set; }
        public List<string> ErrorBarSelectedGroup { get; set; }
        public string DataToPlot { get; set; }
        public string XValues { get; set; }
        public List<string> SelectedXValues { get; set; }
        [XmlIgnore]
        public XMLSerializableDictionary<string, System.Drawing.Color> SeriesColor { get; set; }
        /// <summary>
        /// SeriesColor as text, such as "Red" or "128, 255, 0, 0", for XmlSerializer, which writes
        /// no member of a Color.
        /// </summary>
        [XmlElement("SeriesColor")]
        public XMLSerializableDictionary<string, string> SeriesColorText
        {
            // Each get builds a new wrapper over a fresh string dictionary. Changes made to what
            // it returns never reach SeriesColor.
            get { return SeriesColor == null ? null : new XMLSerializableDictionary<string, string>(SeriesColor.ToDictionary().ToDictionary(entry => entry.Key, entry => new ColorConverter().ConvertToInvariantString(entry.Value))); }
            // XmlSerializer fills a new wrapper and then assigns it here. Its Original is null, so
            // ToDictionary reads the items that were read from XML. Each string is then parsed
            // back into a Color; text that ColorConverter cannot parse makes this setter throw.
            set { SeriesColor = value == null ? null : new XMLSerializableDictionary<string, Color>(value.ToDictionary().ToDictionary(entry => entry.Key, entry => (Color)new ColorConverter().ConvertFromInvariantString(entry.Value))); }
        }
        public bool AutoYScale { get; set; }
        /// <summary>
        /// The constructor leaves YMinimum and YMaximum at 0 until they are set.
        /// </summary>
        public double YMinimum { get; set; }
        public double YMaximum { get; set; }
        public bool AxisXMajorGrid { get; set; }
        public bool AxisXMajorTickMark { get; set; }
        public bool AxisXMinorGrid { get; set; }
        public bool AxisXMinorTickMark { get; set; }
        public bool AxisYMajorGrid { get; set; }
        public bool AxisYMajorTickMark { get; set; }
        public bool AxisYMinorGrid { get; set; }
        public bool AxisYMinorTickMark { get; set; }
        public bool SplitSeries { get; set; }
        public int ConfidenceInterval { get; set; }
    };
}
