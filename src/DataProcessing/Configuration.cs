/*
 * Holds user settings for import filters, row merging, added columns, column visibility and
 * display order, subtotals, dispatching data by up to five keys, and charts. They are saved and
 * loaded through ISerializable under fixed string keys: GetObjectData writes each field under its
 * key, and the serialization constructor reads the same keys back. Because the two sides pair up
 * only by key name, a key renamed or added on one side must be matched on the other. After
 * loading, chart settings are adjusted so that an unset manual Y range falls back to automatic
 * scaling.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DataProcessing
{
    [Serializable]
    public class Configuration : ISerializable
    {
        public XMLSerializableDictionary<string, List<StringRange>> _importFilterParams = new XMLSerializableDictionary<string, List<StringRange>>();
        public string _version;
        public string _description;
        public bool _bAllConditionsTrueToImport;
        public List<string> _mergeRowsParams = new List<string>();
        public List<NewColumn> _newColumnsParams = new List<NewColumn>();
        
        public List<string> _visibleColumns = new List<string>();
        public XMLSerializableDictionary<string, int> _columnsDisplayIndex = new XMLSerializableDictionary<string, int>();

        public List<NewColumn> _subTotalsParams = new List<NewColumn>();

        public bool _bDispatchDataByKey;
        public string _dispatchDataKey;
        public string _dispatchDataKey2;
        public string _dispatchDataKey3;
        public string _dispatchDataKey4;
        public string _dispatchDataKey5;

        public XMLSerializableDictionary<string, ChartWindow> _chartsWindows = new XMLSerializableDictionary<string, ChartWindow>();
        public List<ChartSettings> _chartsSettings = new List<ChartSettings>();
                               
        public Configuration()
        {

        }
   
        /// <summary>
        /// Every key read here must be present in the stored data. GetValue throws for a missing
        /// name, so data saved without one of these keys cannot be loaded by this constructor.
        /// </summary>
        public Configuration(SerializationInfo info, StreamingContext ctxt)
        {
            // Field initializers run before this body, so calling GetType() on them gives the
            // declared type for each lookup. The initial instances are then replaced by the stored
            // ones.
            _importFilterParams = (XMLSerializableDictionary<string, List<StringRange>>)info.GetValue("importFilterParams", _importFilterParams.GetType());
            _bAllConditionsTrueToImport = (bool)info.GetValue("bAllConditionsTrueToImport", _bAllConditionsTrueToImport.GetType());

            _mergeRowsParams = (List<string>)info.GetValue("mergeRowsParams", _mergeRowsParams.GetType());
            _newColumnsParams = (List<NewColumn>)info.GetValue("newColumnsParams", _newColumnsParams.GetType());            
            
            _visibleColumns = (List<string>)info.GetValue("visibleColumns", _visibleColumns.GetType());
            _columnsDisplayIndex = (XMLSerializableDictionary<string, int>)info.GetValue("columnsDisplayIndex", _columnsDisplayIndex.GetType());            

            _subTotalsParams = (List<NewColumn>)info.GetValue("subTotalsParams", _subTotalsParams.GetType());

            _bDispatchDataByKey = (bool)info.GetValue("bDispatchDataByKey", _bDispatchDataByKey.GetType());
            // The string fields are still null at this point, and calling GetType() on them would
            // throw, so their type is given as typeof(string).
            _dispatchDataKey = (string)info.GetValue("dispatchDataKey", typeof(string));
            _dispatchDataKey2 = (string)info.GetValue("dispatchDataKey2", typeof(string));
            _dispatchDataKey3 = (string)info.GetValue("dispatchDataKey3", typeof(string));
            _dispatchDataKey4 = (string)info.GetValue("dispatchDataKey4", typeof(string));
            _dispatchDataKey5 = (string)info.GetValue("dispatchDataKey5", typeof(string));

            _chartsWindows = (XMLSerializableDictionary<string, ChartWindow>)info.GetValue("chartsWindows", _chartsWindows.GetType());
            _chartsSettings = (List<ChartSettings>)info.GetValue("chartsSettings", _chartsSettings.GetType());

            // Manual scaling with YMinimum and YMaximum both at 0 is treated as never set and is
            // switched to automatic. A manual range of exactly 0 to 0 is therefore not kept across
            // a load.
            foreach (ChartSettings settings in _chartsSettings)
            {
                if (!settings.AutoYScale && settings.YMinimum == 0 && settings.YMaximum == 0)
                    settings.AutoYScale = true;
            }
        }

        /// <summary>
        /// Writes the same keys the constructor reads. _version and _description are not written,
        /// so they come back null after a round trip.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("importFilterParams", _importFilterParams);
            info.AddValue("bAllConditionsTrueToImport", _bAllConditionsTrueToImport);

            info.AddValue("mergeRowsParams", _mergeRowsParams);
            info.AddValue("newColumnsParams", _newColumnsParams);            

            info.AddValue("visibleColumns", _visibleColumns);
            info.AddValue("columnsDisplayIndex", _columnsDisplayIndex);

            info.AddValue("subTotalsParams", _subTotalsParams);

            info.AddValue("bDispatchDataByKey", _bDispatchDataByKey);
            info.AddValue("dispatchDataKey", _dispatchDataKey);
            info.AddValue("dispatchDataKey2", _dispatchDataKey2);
            info.AddValue("dispatchDataKey3", _dispatchDataKey3);
            info.AddValue("dispatchDataKey4", _dispatchDataKey4);
            info.AddValue("dispatchDataKey5", _dispatchDataKey5);

            info.AddValue("chartsWindows", _chartsWindows);
            info.AddValue("chartsSettings", _chartsSettings);
        }

        [Serializable]
        public class NewColumn
        {
            public string _name;
            public string _tableDisplayName;
            public string _table;
            public string _type;
            public string _expression;

            public NewColumn()
            {
                _name = "";
                _tableDisplayName = "";
                _table = "";
                _type = "";
                _expression = "";
            }

            /// <summary>
            /// With this constructor _expression starts empty and has to be set separately.
            /// </summary>
            public NewColumn(string name, string tableDisplayName, string table, string type)
            {
                _name = name;
                _tableDisplayName = tableDisplayName;
                _table = table;
                _type = type;
                _expression = "";
            }
        }
    }
}
