using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using DataProcessing;

namespace ASC_PARSER
{
    /// <summary>
    /// Reads one delimited log file into a DataSet named "File" holding a single table "Data",
    /// whose first column is the path of the file the row came from.
    /// </summary>
    public class Asc2DataSet
    {
        private char[] _separators;
        private FileEncoding _fileEncoding;
        public enum FileEncoding { ASCII_ENCODING, UNICODE_ENCODING };

        
        /// <summary>
        /// Each character of valueSeparators is a separate delimiter; the encoding picks ASCII or
        /// UTF-16 when the file is opened.
        /// </summary>
        public Asc2DataSet(FileEncoding fileEncoding, string valueSeparators)
        {
            _fileEncoding = fileEncoding;
            _separators = valueSeparators.ToCharArray();
        }


        /// <summary>
        /// Splits on tabs that sit outside double quotes. A line's last field is read whether or not
        /// a tab follows it, and fields past the last header are left out. The info argument is not
        /// used here.
        /// </summary>
        public DataSet ConvertWithRegex(NumberFormatInfo info, string sLogFile, bool bTrimWhiteSpace, Dictionary<string, string> columnTypes)
        {
            if (!File.Exists(sLogFile))
                return null;
            if (_fileEncoding == FileEncoding.ASCII_ENCODING)
                stream = new StreamReader(sLogFile, Encoding.ASCII);
            else
                stream = new StreamReader(sLogFile, Encoding.Unicode);

            try
            {
            DataSet ds = new DataSet("File"); 
            DataTable dt = ds.Tables.Add("Data"); 

            // The table is new, so this always adds the source path column at index 0 and header
            // columns start at index 1.
            if (!dt.Columns.Contains("sourcefilepath"))
                dt.Columns.Add("sourcefilepath", typeof(string));


            
            // The lookahead accepts a tab only when an even number of quotes follows it, which
            // keeps tabs inside quoted fields from splitting them.
            Regex tabsOutsideQuotes = new Regex("\\t(?=([^\"]*\"[^\"]*\")*(?![^\"]*\"))");

            val = NextLine(stream);
            // A tab is added after a last field that has none, so the split below reads it too.
            if (val.Length != 0 && !val.EndsWith("\t"))
                val += "\t";

            Int32 last = 0;
            string s;
            
            //First line contains column names
            int column = 1;
            foreach (Match m in tabsOutsideQuotes.Matches(val))
            {
                s = val.Substring(last, m.Index - last);
                s = s.Trim('"');

                if (bTrimWhiteSpace)
                    s = s.Trim();

                if (columnTypes != null)
                {
                    if (columnTypes.ContainsKey(s))
                        dt.Columns.Add(s, Type.GetType(columnTypes[s]));
                    else
                        dt.Columns.Add(s, typeof(string));
                }
                else
                    dt.Columns.Add(s, typeof(string));


                last = m.Index + 1;
                column++;
            }

            DataRow row;
            val = NextLine(stream);            
     
            // NextLine skips blank lines, so only the end of the file ends reading.
            while (val != "")
            {
                if (!val.EndsWith("\t"))
                    val += "\t";
                last = 0;
                column = 1;
                row = dt.NewRow();
                row[0] = sLogFile;
                
                foreach (Match m in tabsOutsideQuotes.Matches(val))
                {
                    s = val.Substring(last, m.Index - last);
                    s = s.Trim('"');

                    if (bTrimWhiteSpace)
                        s = s.Trim();                    

                    // Fields past the last header column have no column and are left out.
                    if (column < dt.Columns.Count)
                        row[column] = s;

                    last = m.Index + 1;
                    column++;                         
                }
                dt.Rows.Add(row);
                val = NextLine(stream);                        
            }

            return ds;
            }
            finally
            {
                stream.Close();
            }
        }

        /// <summary>
        /// The reader and current line are static, so all instances share them, and calls on
        /// different instances interfere.
        /// </summary>
        static StreamReader stream;
        static string val;

        /// <summary>
        /// Splits each line on the separators and stores values under lower-cased, de-duplicated
        /// header names. A row is kept only when it passes rangesToImport. With bAllConditionsTrue,
        /// every range checked must match; otherwise one match is enough. An empty filter keeps
        /// every row.
        /// </summary>
        public DataSet ConvertWithSplit(NumberFormatInfo info, string sLogFile, bool bTrimWhiteSpace, Dictionary<string, string> columnTypes, 
                                        Dictionary<string, List<StringRange>> rangesToImport, bool bAllConditionsTrue)
        {
            if (!File.Exists(sLogFile))
                return null;

            int column = 0;
            bool bEvaluateRow = true;
            // Stays true while this method adds its own source path column, which pushes data
            // values one column to the right.
            bool bSourcePathColumnAdded = true;

            try
            {
                if (_fileEncoding == FileEncoding.ASCII_ENCODING)
                    stream = new StreamReader(sLogFile, Encoding.ASCII);
                else
                    stream = new StreamReader(sLogFile, Encoding.Unicode);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            
            try
            {
            DataSet ds = new DataSet("File");
            DataTable dt = ds.Tables.Add("Data");            

            val = NextLineSimple(stream);

            string s;

            // An empty file gives a single empty header, and no data columns are then created.
            string[] fields = val.Split(_separators);
          
            List<string> lstHeaders = new List<string>();
            // The positions of the header fields that name a column, in column order: a field
            // under an empty or repeated name, or past the last header, is left out of each line
            // below, so the other values stay under their own columns.
            List<int> headerFields = new List<int>();
            getUniqueHeaders(fields, ref lstHeaders, headerFields);

            if (!lstHeaders.Contains("sourcefilepath"))
                dt.Columns.Add("sourcefilepath", typeof(string));
            else
                bSourcePathColumnAdded = false;

            foreach (string header in lstHeaders)
            {
                if (header.Length != 0)
                {
                    if (columnTypes != null)
                    {
                        if (columnTypes.ContainsKey(header))
                            dt.Columns.Add(header, Type.GetType(columnTypes[header]));
                        else
                            dt.Columns.Add(header, typeof(string));
                    }
                    else
                        dt.Columns.Add(header, typeof(string));
                }
            }    

            DataRow row;
            val = NextLineSimple(stream);

            while (val != "")
            {
                if (bSourcePathColumnAdded)
                    column = 1;
                else
                    column = 0;

                row = dt.NewRow();
                row[0] = sLogFile;
                fields = val.Split(_separators);
                fields = headerFields.Where(k => k < fields.Length).Select(k => fields[k]).ToArray();

                // Under all-conditions mode a row stands until a range fails, so the unfiltered
                // columns read before the filtered ones do not stop it.
                if (rangesToImport.Count == 0 || bAllConditionsTrue)
                    bEvaluateRow = true;
                else
                    bEvaluateRow = false;

                foreach (string field in fields)
                {
                    s = field.Trim('\r');
                    // Fields that still contain a line break after trimming are skipped and do not
                    // advance the column index.
                    s = s.Trim('"');      

                    if (s.Contains("\r") || s.Contains("\n"))
                        continue;

                    if (bTrimWhiteSpace)
                        s = s.Trim();

                    // Values are lower-cased before parsing and comparing, so string ranges must
                    // be given in lower case to match.
                    s = s.ToLower();

                    if (s.Length == 0)
                    {
                        // The bound check applies only to empty values.
                        if (column < lstHeaders.Count)
                            row[column] = DBNull.Value;
                    }
                    else
                    {
                        Type type = dt.Columns[column].DataType;                        

                        if (type == typeof(double))
                        {
                            double tmpDouble;

                            // The check and the store both use info. Values that do not parse
                            // become NaN instead of throwing.
                            if (double.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, info, out tmpDouble))
                                row[column] = Convert.ChangeType(s, type, info);
                            else
                                row[column] = Double.NaN;
                        }
                        else
                            row[column] = Convert.ChangeType(s, type, info);


                        string colName = dt.Columns[column].ColumnName;
                        if (rangesToImport.ContainsKey(colName))
                        {
                            foreach (StringRange range in rangesToImport[colName])
                            {
                                if (Type.GetTypeCode(type) == TypeCode.String)
                                {
                                    // With both bounds set, a range matches on the numeric part of
                                    // the value. For Range1 "a10" and Range2 "a20", the value
                                    // "a15" passes. A value without digits does not match.
                                    // Convert.ToInt32 throws if a bound has no digits.
                                    if (range.Range1 != "" && range.Range2 != "")
                                    {
                                        string range1Alpha, range1Digits, range2Alpha, range2Digits, valueAlpha, valueDigits;

                                        Common.ExtractAlphaAndNumeric(range.Range1, out range1Alpha, out range1Digits);
                                        Common.ExtractAlphaAndNumeric(range.Range2, out range2Alpha, out range2Digits);

                                        Common.ExtractAlphaAndNumeric(Convert.ToString(row[column]), out valueAlpha, out valueDigits);

                                        Int32 lowerBound = Convert.ToInt32(range1Digits);
                                        Int32 upperBound = Convert.ToInt32(range2Digits);
                                        Int32 valueNumber;

                                        if (Int32.TryParse(valueDigits, out valueNumber) && valueNumber >= lowerBound && valueNumber <= upperBound)
                                        {
                                            bEvaluateRow = true;

                                            // Under all-conditions mode, one match does not settle
                                            // the row, so the next range is checked. In
                                            // any-condition mode, a match ends the check.
                                            if (bAllConditionsTrue)
                                                continue;
                                            else
                                                break;
                                        }
                                        else 
                                        {
                                            if (bAllConditionsTrue)
                                            {
                                                bEvaluateRow = false;
                                                break;
                                            }                                            
                                        }
                                    }
                                    else if (Convert.ToString(row[column]) == range.Range1)
                                    {
                                        bEvaluateRow = true;

                                        if (bAllConditionsTrue)
                                            continue;
                                        else
                                            break;
                                    }
                                    else if (bAllConditionsTrue)
                                    {
                                        bEvaluateRow = false;
                                        break;
                                    }
                                }

                                if (Type.GetTypeCode(type) == TypeCode.Double)
                                {
                                    // Both bounds are inclusive. A NaN cell fails every
                                    // comparison, so under any-condition mode it never turns the
                                    // row on.
                                    if (Convert.ToDouble(row[column]) >= Convert.ToDouble(range.Range1) && Convert.ToDouble(row[column]) <= Convert.ToDouble(range.Range2))
                                    {
                                        bEvaluateRow = true;

                                        if (bAllConditionsTrue)
                                            continue;
                                        else
                                            break;
                                    }
                                    else if (bAllConditionsTrue)
                                    {
                                        bEvaluateRow = false;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    column++;

                    // In all-conditions mode, the first failed column stops parsing the rest of
                    // the line.
                    if (bAllConditionsTrue && !bEvaluateRow)
                        break;
                }

                if (bEvaluateRow)
                {
                    dt.Rows.Add(row);
                }
                else
                {
                    // The row was never added, so Delete discards it and changes no table.
                    row.Delete();
                }

                val = NextLineSimple(stream);
            }

            return ds;
            }
            finally
            {
                stream.Close();
            }
        }


        /// <summary>
        /// Reads one line. Leading CR and LF characters are skipped, so CRLF endings and blank lines
        /// are passed over. Square brackets become double quotes, so bracketed fields can be
        /// unquoted like quoted ones. Returns "" at end of file.
        /// </summary>
        private static string NextLine(StreamReader stream)
        {
            string s = "";
            int i;

            i = stream.Read();

            // Every line-break character is skipped, so an empty line never reaches the callers,
            // which treat "" as the end of the data.
            while ((i == '\n') || (i == '\r'))
                i = stream.Read();

            while ((i != '\n') && (i != '\r') && (i != -1))
            {
                if (i == '[')
                    i = '"';

                if (i == ']')
                    i = '"';

                // Concatenating one character at a time costs quadratic time on long lines.
                s = s + (char)i;
                i = stream.Read();
            }

            return s;
        }

        /// <summary>
        /// Same as NextLine, but without turning brackets into quotes.
        /// </summary>
        private static string NextLineSimple(StreamReader stream)
        {
            int i = stream.Read();
            string s = "";

            while ((i == '\n') || (i == '\r'))
                i = stream.Read();

            while ((i != '\n') && (i != '\r') && (i != -1))
            {
                s = s + (char)i;
                i = stream.Read();
            }

            return s;
        }		


        /// <summary>
        /// Loads the whole file as strings into a table named "Header".
        /// </summary>
        public DataSet getUniqueHeaders(string filePath)
        {
            if (!File.Exists(filePath))
                return null;

            if (_fileEncoding == FileEncoding.ASCII_ENCODING)
                stream = new StreamReader(filePath, Encoding.ASCII);
            else
                stream = new StreamReader(filePath, Encoding.Unicode);

            DataSet ds = new DataSet("File"); 
            DataTable dt = ds.Tables.Add("Header"); 

            val = NextLine(stream);
            int column;
            string[] fields = val.Split(_separators);

            string s;
            foreach (string field in fields)
            {
                s = field.Trim('"');
                s = s.Trim('\r');
                // Duplicate header names throw, because DataTable column names must be unique
                // without regard to case.
                dt.Columns.Add(s, typeof(string));
            }

            DataRow row;
            val = NextLine(stream);

            while (val != "")
            {
                column = 0;
                row = dt.NewRow();
                fields = val.Split(_separators);

                string value;
                foreach (string field in fields)
                {
                    value = field.Trim('"');
                    value = value.Trim('\r');

                    if (column < dt.Columns.Count)
                        row[column] = value;
                    column++;
                }
                dt.Rows.Add(row);
                val = NextLine(stream);
            }

            stream.Close();
            return ds;
        }
        
        
        /// <summary>
        /// Adds the lower-cased first-line headers to the caller's list. Names already in the list
        /// are left out, so calling this for several files builds their union.
        /// </summary>
        public void getUniqueHeaders(string filePath, ref List<string> headers)
        {
            if (!File.Exists(filePath))
                return;

            if (_fileEncoding == FileEncoding.ASCII_ENCODING)
                stream = new StreamReader(filePath, Encoding.ASCII);
            else
                stream = new StreamReader(filePath, Encoding.Unicode);

            val = NextLine(stream);
            
            string[] fields = val.Split(_separators);

            string s;
            foreach (string field in fields)
            {
                s = field.Trim('"');
                s = s.Trim('\r');
                s = s.ToLower();

                if (!headers.Contains(s))
                    headers.Add(s);
            }

            stream.Close();
        }        

        /// <summary>
        /// Empty and repeated names are dropped here, so callers that place row values by position
        /// must leave out the fields under those names: positions gets the index of each field
        /// whose name is kept.
        /// </summary>
        private void getUniqueHeaders(string[] values, ref List<string> uniqueHeaders, List<int> positions)
        {
            string s;
            int position = 0;
            
            foreach (string field in values)
            {
                s = field.Trim('\r');
                s = s.Trim('"');
                s = s.Trim();
                s = s.ToLower();

                if((s.Length != 0) && !uniqueHeaders.Contains(s))
                {
                    uniqueHeaders.Add(s);
                    positions.Add(position);
                }
                position++;
            }
        }
    }
}
