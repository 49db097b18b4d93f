/*
 * Turns imported DataSets into a merged "Final" table, adds computed columns and sub-total tables
 * to it, and draws charts from the result. mergeRows collapses each dataset's "Data" rows into a
 * "MergedData" table, and mergeFiles joins these tables into finalDataSet's "Final" table.
 * updateSubTotalsTableStructure creates the SubTotalsN tables. addSubTotal then runs selectData
 * over every combination of group-by values and hands each group to a callback such as
 * subTotalsRowSelectionEvent, which writes the statistic rows. generateGraph and drawChart read
 * ChartSettings and bind one chart series per selected group combination, and
 * updateDataGridViewsAndTabControl shows each SubTotals table in its own tab.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms.DataVisualization.Charting;
using System.Linq;
using System.IO;
using System.Windows.Forms;

namespace DataProcessing
{
    /// <summary>
    /// Holds no fields; every member is static and works only on the DataSets, charts and controls
    /// passed in.
    /// </summary>
    public class Common
    {
        /// <summary>
        /// Called once by selectData after all groups are handled, whether or not any group was
        /// processed.
        /// </summary>
        public delegate void onEndRowSelection(object sender);
        /// <summary>
        /// Called by selectData once per non-empty group. fiveUplet names the group-by columns and
        /// their values, and rows holds the group's rows. accumulateFilter and
        /// accumulateCombinations describe the ACCUMULATE column, and args is forwarded unchanged
        /// from selectData's caller; for sub-totals it holds name, target table, value columns and
        /// method.
        /// </summary>
        public delegate void onRowSelection(object sender, ref DataSet finalDataSet, FiveUplet fiveUplet, string accumulateFilter, List<string> accumulateCombinations, ref DataRow[] rows, params object[] args);

        /// <summary>
        /// Sorts each dataset's "Data" table by the criteria columns and merges each run of
        /// consecutive rows with equal criteria values into one row of a new "MergedData" table.
        /// Later non-null cells overwrite earlier ones. Example with criteria [Run]: rows (Run=1,
        /// A=5, B=null) and (Run=1, A=null, B=7) give one row (Run=1, A=5, B=7). Returns false when
        /// a Select fails or a dataset has no rows; datasets already handled keep their new table.
        /// </summary>
        public static Boolean mergeRows(ref List<DataSet> importedDataSets, ref List<string> criterias)
        {
            string order;
            DataRow[] rows;
            bool sameRun;
            Dictionary<string, string> lastValueDictionary;
            for (int i = 0; i < importedDataSets.Count; i++)
            {
                // Removing an earlier result lets the method run again on the same datasets, since
                // Tables.Add below rejects a duplicate table name.
                if (importedDataSets[i].Tables.Contains("MergedData"))
                {
                    importedDataSets[i].Tables.Remove("MergedData");
                }

                // Clone copies only the schema, so the merged table has exactly Data's columns and
                // starts empty.
                DataTable mergedTable = importedDataSets[i].Tables["Data"].Clone();
                mergedTable.TableName = "MergedData";

                order = null;
                lastValueDictionary = new Dictionary<string, string>();
                // Builds the sort text: criteria Run and Step give "Run, Step ASC", where ASC
                // applies to the last column and the earlier ones sort ascending by default. Each
                // criterion also gets a slot in lastValueDictionary.
                for (int j = 0; j < criterias.Count; j++)
                {
                    string critere = criterias[j].ToString();
                    lastValueDictionary[critere] = "";
                    order += critere;
                    if (j != criterias.Count - 1) { order += ", "; }
                }
                // With no criteria, order stays null and Select returns the rows unsorted.
                if (criterias.Count != 0) order += " ASC";

                try
                {
                    // Select throws if a criterion names a missing column; the catch then shows
                    // the file named in the first row's sourcefilepath column and stops the whole
                    // merge.
                    rows = importedDataSets[i].Tables["Data"].Select(null, order, DataViewRowState.CurrentRows);
                }
                catch (Exception ex)
                {
                    string message = ex.Message + "\nFile is " + importedDataSets[i].Tables["Data"].Rows[0]["sourcefilepath"].ToString();
                    MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                // Returns before MergedData is added for this dataset, and later datasets are not
                // processed.
                if (rows.Length == 0) { return false; }

                // Seeds the current run with the first row's criteria values; comparisons go by
                // ToString, so DBNull reads as "".
                foreach (string critere in criterias)
                {
                    lastValueDictionary[critere] = rows[0][critere].ToString();
                }

                // The pending merged row starts as a full copy of the first row and is added to
                // the table only when its run ends.
                DataRow mergedRow = mergedTable.NewRow();
                foreach (DataColumn col in mergedTable.Columns) { mergedRow[col.ColumnName] = rows[0][col.ColumnName]; }

                for (long k = 1; k < rows.Length; k++)
                {
                    sameRun = true;
                    // A row continues the run only if every criterion matches the run's values as
                    // text.
                    foreach (var critere in lastValueDictionary.Keys) { if (lastValueDictionary[critere] != rows[k][critere].ToString()) { sameRun = false; break; } }
                    // Without criteria every row starts its own run, so MergedData ends up as a
                    // plain copy of the sorted rows.
                    if (lastValueDictionary.Keys.Count == 0) { sameRun = false; }
                    if (sameRun)
                    {
                        // Null cells in a later row leave the earlier value, so each column keeps
                        // the last non-null value seen in the run.
                        foreach (DataColumn col in mergedTable.Columns)
                        {
                            if (rows[k][col.ColumnName] != DBNull.Value)
                            {
                                mergedRow[col.ColumnName] = rows[k][col.ColumnName];
                            }
                        }
                    }
                    else
                    {
                        // Closes the finished run, then starts a new pending row from the current
                        // row and records its criteria values as the new run key.
                        mergedTable.Rows.Add(mergedRow);

                        mergedRow = mergedTable.NewRow();
                        foreach (DataColumn col in mergedTable.Columns) { mergedRow[col.ColumnName] = rows[k][col.ColumnName]; }

                        foreach (string critere in criterias) { lastValueDictionary[critere] = rows[k][critere].ToString(); }
                    }
                }
                // Adds the last run, which the loop never adds because it only adds a row when a
                // run ends.
                mergedTable.Rows.Add(mergedRow);

                importedDataSets[i].Tables.Add(mergedTable);
            }
            return true;
        }

        /// <summary>
        /// Joins the MergedData tables of all datasets into one table and publishes a copy of it as
        /// finalDataSet's "Final" table, replacing any earlier one. mergeRows must have run first
        /// so that every dataset has MergedData. mergedDataSet must not hold a "MergedData" table
        /// yet, since Tables.Add rejects a duplicate name. Returns true whenever it finishes;
        /// errors surface as exceptions.
        /// </summary>
        public static Boolean mergeFiles(ref List<DataSet> importedDataSets, ref DataSet mergedDataSet, ref DataSet finalDataSet)
        {
            // Copy takes schema and rows, so the first dataset's own table is left unchanged by
            // the Merge calls below.
            DataTable tableCopy = importedDataSets[0].Tables["MergedData"].Copy();
            tableCopy.TableName = "MergedData";
            mergedDataSet.Tables.Add(tableCopy);

            for (int i = 1; i < importedDataSets.Count; i++)
            {
                // MissingSchemaAction.Add lets a column that exists only in a later dataset be
                // added to the merged table instead of being ignored.
                mergedDataSet.Tables["MergedData"].Merge(importedDataSets[i].Tables["MergedData"], true, MissingSchemaAction.Add);
            }

            // A second copy keeps mergedDataSet and finalDataSet separate, so computed columns
            // added to Final later do not appear in MergedData.
            DataTable finalTableCopy = mergedDataSet.Tables["MergedData"].Copy();
            if (finalDataSet.Tables.Contains("Final"))
            {
                finalDataSet.Tables.Remove("Final");
            }
            finalTableCopy.TableName = "Final";
            finalDataSet.Tables.Add(finalTableCopy);

            return true;
        }

        /// <summary>
        /// Adds each configured computed column whose _table equals tableName, with the type read
        /// from _type by Type.GetType and the value given by a DataColumn expression. Columns for
        /// other tables are skipped. An expression can only refer to columns that already exist, so
        /// a new column that uses another new column must come after it in the list.
        /// </summary>
        public static void processNewColumns(ref DataSet finalDataSet, string tableName, ref List<Configuration.NewColumn> newColumns)
        {
            foreach (Configuration.NewColumn newColumn in newColumns)
            {
                // Type.GetType needs a full type name such as "System.Double".
                DataColumn dc = new DataColumn(newColumn._name, Type.GetType(newColumn._type));

                string targetTable = newColumn._table;
                if (tableName == targetTable)
                {
                    finalDataSet.Tables[tableName].Columns.Add(dc);

                    // Setting Expression after Columns.Add makes the column computed from each
                    // row's values, e.g. "A * 2", and read-only.
                    finalDataSet.Tables[tableName].Columns[newColumn._name].Expression = newColumn._expression;
                }
            }
        }

        /// <summary>
        /// Creates one sub-total table per distinct source table named in subTotals. Each table
        /// gets the columns the sub-totals write: a SubTotalNameN label column, the group-by
        /// columns, then the value columns. Types come from the source table's column when it has
        /// one, otherwise from the matching entry in newColumns. Existing tables and columns are
        /// kept, so repeated calls only add what is missing. Must run before addSubTotal, because
        /// subTotalsRowSelectionEvent writes into these columns.
        /// </summary>
        public static void updateSubTotalsTableStructure(ref DataSet finalDataSet, List<Configuration.NewColumn> subTotals, List<Configuration.NewColumn> newColumns)
        {
            Dictionary<string, string> sourceToTargetTable = new Dictionary<string, string>();
            foreach (Configuration.NewColumn subTotal in subTotals)
            {
                string sourceTableName = subTotal._table;
                // Source "Final" maps to "SubTotals1" and "SubTotals1" maps to "SubTotals2", so
                // sub-totals of sub-totals land one table further.
                string targetTableName = getSubTotalTargetTableFromSourceTable(sourceTableName);
                
                if (!finalDataSet.Tables.Contains(targetTableName))
                {
                    DataTable dt = new DataTable(targetTableName);
                    finalDataSet.Tables.Add(dt);
                }
                // Several sub-totals on the same source share one target table; the dictionary
                // keeps each source once so its headers are gathered in one pass.
                if (!sourceToTargetTable.ContainsKey(sourceTableName))
                {
                    sourceToTargetTable.Add(sourceTableName, targetTableName);
                }
            }

            foreach (string sourceTableName in sourceToTargetTable.Keys)
            {
                string targetTableName = sourceToTargetTable[sourceTableName];

                List<string> allHeaders = new List<string>();
                // Collects the headers of all sub-totals on this source, group-by columns first,
                // each listed once.
                retrieveAllSubTotalHeaders(sourceTableName, subTotals, ref allHeaders);

                // For target "SubTotals2" the label column is "SubTotalName2";
                // subTotalsRowSelectionEvent builds the same name from the table's number.
                string subTotalHeader = "SubTotalName" + targetTableName.Substring("SubTotals".Length);

                if (!finalDataSet.Tables[targetTableName].Columns.Contains(subTotalHeader))
                {
                    finalDataSet.Tables[targetTableName].Columns.Add(subTotalHeader, typeof(string));
                }

                foreach (string col in allHeaders)
                {
                    if (!finalDataSet.Tables[targetTableName].Columns.Contains(col))
                    {
                        // A header found in the source table copies that column's data type.
                        if (finalDataSet.Tables[sourceTableName].Columns.Contains(col))
                        {
                            finalDataSet.Tables[targetTableName].Columns.Add(col, finalDataSet.Tables[sourceTableName].Columns[col].DataType);
                        }
                        else
                        {
                            // Otherwise the first newColumns entry with the same name supplies the
                            // type text, which is read with Type.GetType.
                            string colType = "";
                            for (int i = 0; i < newColumns.Count; i++)
                            {
                                if (newColumns[i]._name == col)
                                {
                                    colType = newColumns[i]._type;
                                    break;
                                }
                            }
                            finalDataSet.Tables[targetTableName].Columns.Add(col, Type.GetType(colType));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses each sub-total expression on sourceTableName and appends its group-by columns,
        /// then its value columns, to headers. Each list keeps first-seen order without duplicates.
        /// For "SUM(A, B grouped by G1, G2 [])" it yields G1, G2, A, B. Only the first five
        /// group-by names are read, matching the five filter slots of selectData. Returns true in
        /// every case.
        /// </summary>
        private static Boolean retrieveAllSubTotalHeaders(string sourceTableName, List<Configuration.NewColumn> subTotals, ref List<string> headers)
        {
            List<string> set1Headers = new List<string>();
            List<string> set2Headers = new List<string>();

            foreach (Configuration.NewColumn ns in subTotals)
            {
                if (ns._table == sourceTableName)
                {
                    string expression = ns._expression;

                    // Takes the text between "grouped by" and the last '[', which is " G1, G2 "
                    // for the example; it is split on commas and trimmed below.
                    string groupByCriterias = expression.Substring(expression.LastIndexOf("grouped by") + 10, expression.LastIndexOf('[') - expression.LastIndexOf(" grouped by") - 11);
                    string[] groupByCriteriasSplit = groupByCriterias.Split(',');

                    string filter1 = groupByCriteriasSplit[0].Trim();
                    string filter2 = "";
                    string filter3 = "";
                    string filter4 = "";
                    string filter5 = "";

                    // Group-by names past the fifth are dropped; unused slots stay "" and are
                    // skipped when headers are added.
                    if (groupByCriteriasSplit.Length > 1) { filter2 = groupByCriteriasSplit[1].Trim(); }
                    if (groupByCriteriasSplit.Length > 2) { filter3 = groupByCriteriasSplit[2].Trim(); }
                    if (groupByCriteriasSplit.Length > 3) { filter4 = groupByCriteriasSplit[3].Trim(); }
                    if (groupByCriteriasSplit.Length > 4) { filter5 = groupByCriteriasSplit[4].Trim(); }

                    if (!set1Headers.Contains(filter1)) set1Headers.Add(filter1);
                    if (filter2 != "" && !set1Headers.Contains(filter2)) set1Headers.Add(filter2);
                    if (filter3 != "" && !set1Headers.Contains(filter3)) set1Headers.Add(filter3);
                    if (filter4 != "" && !set1Headers.Contains(filter4)) set1Headers.Add(filter4);
                    if (filter5 != "" && !set1Headers.Contains(filter5)) set1Headers.Add(filter5);

                    // Value columns lie between the last '(' and "grouped by": "A, B " splits into
                    // "A" and " B ", which are trimmed next.
                    string[] valueColumns = expression.Substring(expression.LastIndexOf("(") + 1, expression.LastIndexOf("grouped by") - expression.LastIndexOf("(") - 1).Split(',');

                    for (int i = 0; i < valueColumns.Length; i++)
                    {
                        valueColumns[i] = valueColumns[i].Trim();
                    }

                    foreach (string item in valueColumns)
                    {
                        if (!set2Headers.Contains(item)) set2Headers.Add(item);
                    }
                }
            }

            // Group-by columns come first, so the sub-total table lists the grouping keys before
            // the computed values.
            headers.AddRange(set1Headers);
            headers.AddRange(set2Headers);

            return true;
        }

        /// <summary>
        /// Computes one configured sub-total. It parses the expression into method, value columns
        /// and up to five group-by columns, then runs selectData on the source table so that
        /// rowSelectionMethod receives each group's rows. targetTableName returns the table the
        /// rows go to, which updateSubTotalsTableStructure must have created. The handlers are
        /// attached to eventInterface's events only for the length of this call.
        /// </summary>
        public static void addSubTotal(object sender, EventInterface eventInterface, ref DataSet finalDataSet, onRowSelection rowSelectionMethod, onEndRowSelection endRowSelectionMethod, Configuration.NewColumn subTotal, out string targetTableName)
        {
            targetTableName = getSubTotalTargetTableFromSourceTable(subTotal._table);

            eventInterface.RowSelectionEvent += rowSelectionMethod;
            eventInterface.EndRowSelectionEvent += endRowSelectionMethod;

            string expression = subTotal._expression;
            // The method is the text before the first '(', e.g. "SUM" in "SUM(A, B grouped by G1,
            // G2 [])".
            string method = expression.Substring(0, expression.IndexOf("("));

            // Gives "A, B" for the example; it stays one comma-separated string, and
            // subTotalsRowSelectionEvent splits it per column.
            string valueColumns = expression.Substring(expression.LastIndexOf("(") + 1, expression.LastIndexOf("grouped")- expression.LastIndexOf("(") - 1);
            valueColumns = valueColumns.Trim();

            // Takes the group-by text after "grouped by", stopping one character before the last
            // '[', so it is " G1, G2" for the example.
            string groupByCriterias = expression.Substring(expression.LastIndexOf("grouped by") + 10, expression.LastIndexOf('[') - expression.LastIndexOf("grouped by") - 11);

            string[] groupByCriteriasSplit = groupByCriterias.Split(',');

            string filter1 = groupByCriteriasSplit[0].Trim();
            string filter2 = "";
            string filter3 = "";
            string filter4 = "";
            string filter5 = "";

            if (groupByCriteriasSplit.Length > 1) { filter2 = groupByCriteriasSplit[1].Trim(); }
            if (groupByCriteriasSplit.Length > 2) { filter3 = groupByCriteriasSplit[2].Trim(); }
            if (groupByCriteriasSplit.Length > 3) { filter4 = groupByCriteriasSplit[3].Trim(); }
            if (groupByCriteriasSplit.Length > 4) { filter5 = groupByCriteriasSplit[4].Trim(); }
  
            string accumulate = expression.Substring(expression.LastIndexOf("[") + 1, expression.LastIndexOf(']') - expression.LastIndexOf("[") - 1);
            accumulate = accumulate.Trim();

            // args become (name, target table, value columns, method) in that order. selectData
            // reads args[3] to detect ACCUMULATE, and subTotalsRowSelectionEvent reads all four by
            // position.
            selectData(sender, ref finalDataSet, finalDataSet.Tables[subTotal._table], filter1, filter2, filter3, filter4, filter5, rowSelectionMethod, endRowSelectionMethod, subTotal._name, targetTableName, valueColumns, method);

            // Detaching here keeps repeated calls from stacking the same handlers on the events.
            eventInterface.RowSelectionEvent -= rowSelectionMethod;
            eventInterface.EndRowSelectionEvent -= endRowSelectionMethod;
        }

        /// <summary>
        /// Groups sourceDT by up to five columns and hands each non-empty group to
        /// rowSelectionMethod. It takes the distinct values of each named filter, builds every
        /// combination of them as a DataTable.Select expression, and selects the rows of each
        /// combination. A filter counts only while every filter before it yields values; an empty
        /// one ends the nesting. endRowSelectionMethod runs once at the end in every case, and the
        /// method returns true.
        /// </summary>
        public static Boolean selectData(object sender, ref DataSet finalDataSet, DataTable sourceDT, string filter1, string filter2, string filter3, string filter4, string filter5, onRowSelection rowSelectionMethod, onEndRowSelection endRowSelectionMethod, params object[] args)
        {
            // An empty filter1, a null table or a null callback skips all grouping, but the end
            // callback below still runs.
            if (filter1 != null && filter1 != "")
            {
                if (sourceDT != null)
                {
                    if (rowSelectionMethod != null)
                    {
                        // Each list holds the column's distinct values as text, with DBNull cells
                        // giving "".
                        List<string> filter1Values = getUniqueValues(sourceDT, filter1);
                        List<string> filter2Values = new List<string>();
                        if (filter2 != "")
                        {
                            filter2Values = getUniqueValues(sourceDT, filter2);
                        }
                        List<string> filter3Values = new List<string>();
                        if (filter3 != "")
                        {
                            filter3Values = getUniqueValues(sourceDT, filter3);
                        }
                        List<string> filter4Values = new List<string>();
                        if (filter4 != "")
                        {
                            filter4Values = getUniqueValues(sourceDT, filter4);
                        }
                        List<string> filter5Values = new List<string>();
                        if (filter5 != "")
                        {
                            filter5Values = getUniqueValues(sourceDT, filter5);
                        }

                        string accumulateFilter = "";
                        List<string> accumulateFilterValues = new List<string>();
                        // For ACCUMULATE, the deepest filter after the first that has values is
                        // taken out of the grouping. Its name becomes accumulateFilter, and its
                        // non-empty values go to the callback. With filters Run and Step, groups
                        // form per Run only and each group spans all Step values, so the running
                        // total runs across steps. filter1 is never chosen, so with a single
                        // filter no accumulate column is set. A non-empty args needs at least four
                        // items for this check.
                        if (args.Length != 0 && args[3].ToString() == "ACCUMULATE")
                        {
                            if (filter5Values.Count != 0)
                            {
                                accumulateFilter = filter5;
                                // Removing "" drops the value that stands for DBNull cells from
                                // the combinations passed on.
                                if (filter5Values.Contains("")) filter5Values.Remove("");
                                accumulateFilterValues.AddRange(filter5Values);
                                // Clearing the list makes the nesting below stop at the level
                                // above, which is what takes this column out of the grouping.
                                filter5Values.Clear();
                            }
                            else if (filter4Values.Count != 0)
                            {
                                accumulateFilter = filter4;
                                if (filter4Values.Contains("")) filter4Values.Remove("");
                                accumulateFilterValues.AddRange(filter4Values);
                                filter4Values.Clear();
                            }
                            else if (filter3Values.Count != 0)
                            {
                                accumulateFilter = filter3;
                                if (filter3Values.Contains("")) filter3Values.Remove("");
                                accumulateFilterValues.AddRange(filter3Values);
                                filter3Values.Clear();
                            }
                            else if (filter2Values.Count != 0)
                            {
                                accumulateFilter = filter2;
                                if (filter2Values.Contains("")) filter2Values.Remove("");
                                accumulateFilterValues.AddRange(filter2Values);
                                filter2Values.Clear();
                            }
                        }

                        // selections and fiveUplets are filled in step, so index i of one always
                        // matches index i of the other.
                        List<string> selections = new List<string>();
                        List<FiveUplet> fiveUplets = new List<FiveUplet>();
                        // The combinations are the full cross product of distinct values. For
                        // example, 3 values of filter1 and 4 of filter2 give 12 selections,
                        // including pairs that never occur together; those select no rows and are
                        // skipped below.
                        foreach (string value1 in filter1Values)
                        {
                            if (filter2Values.Count != 0)
                            {
                                foreach (string value2 in filter2Values)
                                {
                                    if (filter3Values.Count != 0)
                                    {
                                        foreach (string value3 in filter3Values)
                                        {
                                            if (filter4Values.Count != 0)
                                            {
                                                foreach (string value4 in filter4Values)
                                                {
                                                    if (filter5Values.Count != 0)
                                                    {
                                                        foreach (string value5 in filter5Values)
                                                        {
                                                            // Values are wrapped in single quotes for
                                                            // DataTable.Select, so a quote inside a value
                                                            // is doubled.
                                                            selections.Add(filter1 + " = '" + value1.Replace("'", "''") + "' AND " + filter2 + " = '" + value2.Replace("'", "''") + "' AND " + filter3 + " = '" + value3.Replace("'", "''") + "' AND " + filter4 + " = '" + value4.Replace("'", "''") + "' AND " + filter5 + " = '" + value5.Replace("'", "''") + "'");
                                                            fiveUplets.Add(new FiveUplet(filter1, filter2, filter3, filter4, filter5, value1, value2, value3, value4, value5));
                                                        }
                                                    }
                                                    else
                                                    {
                                                        selections.Add(filter1 + " = '" + value1.Replace("'", "''") + "' AND " + filter2 + " = '" + value2.Replace("'", "''") + "' AND " + filter3 + " = '" + value3.Replace("'", "''") + "' AND " + filter4 + " = '" + value4.Replace("'", "''") + "'");
                                                        fiveUplets.Add(new FiveUplet(filter1, filter2, filter3, filter4, "", value1, value2, value3, value4, ""));
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                selections.Add(filter1 + " = '" + value1.Replace("'", "''") + "' AND " + filter2 + " = '" + value2.Replace("'", "''") + "' AND " + filter3 + " = '" + value3.Replace("'", "''") + "'");
                                                fiveUplets.Add(new FiveUplet(filter1, filter2, filter3, "", "", value1, value2, value3, "", ""));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        selections.Add(filter1 + " = '" + value1.Replace("'", "''") + "' AND " + filter2 + " = '" + value2.Replace("'", "''") + "'");
                                        fiveUplets.Add(new FiveUplet(filter1, filter2, "", "", "", value1, value2, "", "", ""));
                                    }
                                }
                            }
                            else
                            {
                                // With only filter1 in play, each value gets one selection, and
                                // the FiveUplet carries "" for the unused names, which the
                                // callback treats as unset.
                                selections.Add(filter1 + " = '" + value1.Replace("'", "''") + "'");
                                fiveUplets.Add(new FiveUplet(filter1, "", "", "", "", value1, "", "", "", ""));
                            }
                        }

                        for (int i = 0; i < selections.Count; i++)
                        {
                            DataRow[] selectedRows;
                            try
                            {
                                // Select scans the whole table once per combination, so the work
                                // grows with the number of combinations times the number of rows.
                                selectedRows = sourceDT.Select(selections[i], null, DataViewRowState.CurrentRows);
                                if (selectedRows.LongLength == 0) continue;
                                // An exception from Select or from the callback is caught for this
                                // group only, and the loop goes on with the next combination.
                                rowSelectionMethod.Invoke(sender, ref finalDataSet, fiveUplets[i], accumulateFilter, accumulateFilterValues, ref selectedRows, args);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }

            // Runs whether or not any group was processed.
            if (endRowSelectionMethod != null) { endRowSelectionMethod.Invoke(sender); }

            return true;
        }

        /// <summary>
        /// Maps a tab's visible text to the table name stored in its Tag; the first matching tab
        /// wins, and "" means no match. It relies on Tag holding the table name, as
        /// updateDataGridViewsAndTabControl sets it.
        /// </summary>
        public static string getTableNameFromTableDisplayName(string displayName, TabControl tabControl)
        {
            string retVar = "";
            for (int i = 0; i < tabControl.TabPages.Count; i++)
            {
                if (displayName == tabControl.TabPages[i].Text)
                {
                    retVar = tabControl.TabPages[i].Tag.ToString();
                    break;
                }
            }
            return retVar;
        }

        /// <summary>
        /// Reverse lookup: returns the Text of the first tab whose Tag text equals tableName, or ""
        /// when none does.
        /// </summary>
        public static string getTableDisplayNameFromTableName(string tableName, TabControl tabControl)
        {
            string retVar = "";
            for (int i = 0; i < tabControl.TabPages.Count; i++)
            {
                if (tableName == tabControl.TabPages[i].Tag.ToString())
                {
                    retVar = tabControl.TabPages[i].Text;
                    break;
                }
            }
            return retVar;
        }

        /// <summary>
        /// Names the table that sub-totals of sourceTableName go into. A name without "SubTotals"
        /// maps to "SubTotals1", and "SubTotalsN" maps to "SubTotals(N+1)", so "SubTotals2" gives
        /// "SubTotals3". A bare "SubTotals" has no number and comes back unchanged. Text after
        /// "SubTotals" that is not an integer makes Convert.ToInt32 throw.
        /// </summary>
        public static string getSubTotalTargetTableFromSourceTable(string sourceTableName)
        {
            string retVar = "SubTotals";
            int tableNumber = 1;
            if (sourceTableName.Contains("SubTotals"))
            {
                string stringIndex = sourceTableName.Substring("SubTotals".Length);
                if (stringIndex.Length != 0)
                {
                    tableNumber = Convert.ToInt32(stringIndex);
                    tableNumber++;
                    retVar = "SubTotals" + tableNumber.ToString();
                }
            }
            else { retVar = "SubTotals1"; }

            return retVar;
        }

        /// <summary>
        /// Has no body; sub-total rows are added as each group is handled, so nothing remains to do
        /// at the end.
        /// </summary>
        public static void subTotalsEndRowSelectionEvent(object sender) { }

        /// <summary>
        /// Builds the sub-total row or rows for one group and adds them to the target table. args
        /// must be (name, target table, value columns, method) as passed by addSubTotal. The row
        /// gets the sub-total name, the group's key values, and for each value column the statistic
        /// chosen by method; ACCUMULATE instead adds one running-total row per non-empty cell. The
        /// target table needs the columns created by updateSubTotalsTableStructure.
        /// </summary>
        public static void subTotalsRowSelectionEvent(object sender, ref DataSet finalDataSet, FiveUplet fiveUplet, string accumulateFilter, List<string> accumulateCombinations, ref DataRow[] rows, params object[] args)
        {
            if (rows.Length == 0) { return; }
            DataRow row = finalDataSet.Tables[args[1].ToString()].NewRow();

            string subTotalName = Convert.ToString(args[0]);
            // Target "SubTotals3" gives i = 3, so the name goes into column "SubTotalName3".
            int i = Convert.ToInt32(args[1].ToString().Substring("SubTotals".Length));
            row["SubTotalName" + i.ToString()] = subTotalName;

            // Names are "" for filter slots that selectData did not use, so only the grouping
            // columns receive values.
            if (fiveUplet.Filter1Name != "") { row[fiveUplet.Filter1Name] = fiveUplet.Filter1Value; }
            if (fiveUplet.Filter2Name != "") { row[fiveUplet.Filter2Name] = fiveUplet.Filter2Value; }
            if (fiveUplet.Filter3Name != "") { row[fiveUplet.Filter3Name] = fiveUplet.Filter3Value; }
            if (fiveUplet.Filter4Name != "") { row[fiveUplet.Filter4Name] = fiveUplet.Filter4Value; }
            if (fiveUplet.Filter5Name != "") { row[fiveUplet.Filter5Name] = fiveUplet.Filter5Value; }

            string[] selectedColumns = Convert.ToString(args[2]).Split(',');
            for (int j = 0; j < selectedColumns.Length; j++)
            {
                selectedColumns[j] = selectedColumns[j].Trim();
            }

            string method = Convert.ToString(args[3]);
            List<DataRow> accumulateRows = null;
            // Each processor writes its result into row for every value column. An unknown method
            // leaves those columns unset, and the row is still added with only its name and keys.
            switch (method)
            {
                case "SUM":
                    processSumSubTotals(ref selectedColumns, ref rows, ref row);
                    break;
                case "NUMBER":
                    processNumberSubTotals(ref selectedColumns, ref rows, ref row);
                    break;
                case "AVERAGE":
                    processAverageSubTotals(ref selectedColumns, ref rows, ref row);
                    break;
                case "MAX":
                    processMaxSubTotals(ref selectedColumns, ref rows, ref row);
                    break;
                case "MIN":
                    processMinSubTotals(ref selectedColumns, ref rows, ref row);
                    break;
                case "SD":
                    processSDSubTotals(ref selectedColumns, ref rows, ref row);
                    break;
                case "ACCUMULATE":
                    processAccumulateSubTotals(ref selectedColumns, ref rows, ref row, accumulateFilter, accumulateCombinations, out accumulateRows);
                    break;
                case "ERRORBAR":
                    processErrorBarSubTotals(ref selectedColumns, ref rows, ref row);
                    break;
                case "FIRSTQUARTILE":
                    processQuartileSubTotals(ref selectedColumns, ref rows, ref row, 1);
                    break;
                case "SECONDQUARTILE":
                    processQuartileSubTotals(ref selectedColumns, ref rows, ref row, 2);
                    break;
                case "THIRDQUARTILE":
                    processQuartileSubTotals(ref selectedColumns, ref rows, ref row, 3);
                    break;
                default:
                    break;
            }
            // Only ACCUMULATE sets accumulateRows. The template row is then dropped, and the
            // running-total rows, which copied its name and keys, are added in its place.
            if (accumulateRows != null)
            {
                row.Delete();
                for (int ii = 0; ii < accumulateRows.Count; ii++)
                {
                    finalDataSet.Tables[args[1].ToString()].Rows.Add(accumulateRows[ii]);
                }
            }
            else 
            {
                finalDataSet.Tables[args[1].ToString()].Rows.Add(row);
            }
        }

        /// <summary>
        /// Makes a running total over the group's rows. For every non-empty cell, it clones
        /// newDataRow, sets accumulateFilter to the matching combination, and stores the total so
        /// far. For example, cells 2, 3 and 5 give rows holding 2, 5 and 10. Each running-total row
        /// keeps the accumulateFilter value of the row it comes from.
        /// </summary>
        public static void processAccumulateSubTotals(ref string[] subTotalsColumns, ref DataRow[] rows, ref DataRow newDataRow, string accumulateFilter, List<string> accumulateCombinations, out List<DataRow> accumulateRows)
        {
            // Totals run per column across all rows of the group, so each new row holds the sum up
            // to and including that cell.
            double[] subTotals = new double[subTotalsColumns.Length];
            accumulateRows = new List<DataRow>();
            
            for (long i = 0; i < rows.LongLength; i++)
            {
                for (int j = 0; j < subTotalsColumns.Length; j++)
                {
                    string xRef = rows[i][subTotalsColumns[j]].ToString();
                    if (xRef != "")
                    {
                        subTotals[j] += Convert.ToDouble(xRef);
                        
                        // NewRow on the same table gives a detached row with its schema; copying
                        // ItemArray brings over the template's name, keys and other values.
                        DataRow row = newDataRow.Table.NewRow();
                        row.ItemArray = newDataRow.ItemArray;
                        if (accumulateFilter != "")
                            row[accumulateFilter] = rows[i][accumulateFilter];
                        // With two value columns, a row updates only the column its cell comes
                        // from; the other column keeps whatever the template holds there.
                        row[subTotalsColumns[j]] = subTotals[j];
                        accumulateRows.Add(row);
                    }
                }
            }
        }

        public static void processSumSubTotals(ref string[] subTotalsColumns, ref DataRow[] rows, ref DataRow newDataRow)
        {
            double[] subTotals = new double[subTotalsColumns.Length];
            for (long i = 0; i < rows.LongLength; i++)
            {
                for (int j = 0; j < subTotalsColumns.Length; j++)
                {
                    string xRef = rows[i][subTotalsColumns[j]].ToString();
                    if (xRef != "")
                    {
                        subTotals[j] += Convert.ToDouble(xRef);
                    }
                }
            }

            for (int j = 0; j < subTotalsColumns.Length; j++)
            {
                newDataRow[subTotalsColumns[j]] = subTotals[j];
            }
        }


        /// <summary>
        /// Counts the group's rows and writes that count to every value column without reading the
        /// cells; a group of 5 rows gives 5 in each column, even where cells are empty.
        /// </summary>
        public static void processNumberSubTotals(ref string[] subTotalsColumns, ref DataRow[] rows, ref DataRow newDataRow)
        {
            double[] subTotals = new double[subTotalsColumns.Length];
            for (long i = 0; i < rows.LongLength; i++)
            {
                for (int j = 0; j < subTotalsColumns.Length; j++)
                {
                    subTotals[j]++;
                }
            }

            for (int j = 0; j < subTotalsColumns.Length; j++)
            {
                newDataRow[subTotalsColumns[j]] = subTotals[j];
            }
        }

        /// <summary>
        /// Mean of each value column over the cells that are neither empty nor NaN. Example: cells
        /// 2, "" and 4 give a count of 2 and 6 / 2 = 3. The count starts at the row total and drops
        /// once per skipped cell.
        /// </summary>
        public static void processAverageSubTotals(ref string[] subTotalsColumns, ref DataRow[] rows, ref DataRow newDataRow)
        {
            double[] subTotals = new double[subTotalsColumns.Length];

            double[] numberNonNillOrNaN = new double[subTotalsColumns.Length];
            for (int j = 0; j < subTotalsColumns.Length; j++)
            {
                numberNonNillOrNaN[j] = rows.LongLength;
            }

            for (long i = 0; i < rows.LongLength; i++)
            {
                for (int j = 0; j < subTotalsColumns.Length; j++)
                {
                    string xRef = rows[i][subTotalsColumns[j]].ToString();
                    // NaN is matched by the text of Double.NaN.ToString(), which follows the
                    // current culture in the same way as the cell's own text.
                    if (xRef == "" || xRef == Double.NaN.ToString())
                    {
                        numberNonNillOrNaN[j]--;
                    }
                    else
                    {
                        subTotals[j] += Convert.ToDouble(xRef);
                    }
                }
            }

            for (int j = 0; j < subTotalsColumns.Length; j++)
            {
                // If every cell of a column was skipped, this is 0 / 0, which is NaN in double
                // arithmetic.
                newDataRow[subTotalsColumns[j]] = subTotals[j] / numberNonNillOrNaN[j];
            }
        }

        /// <summary>
        /// The largest value per column. Empty cells are skipped, and a column without a value
        /// gives -Infinity.
        /// </summary>
        public static void processMaxSubTotals(ref string[] subTotalsColumns, ref DataRow[] rows, ref DataRow newDataRow)
        {
            double[] subTotals = new double[subTotalsColumns.Length];
            
            for (int j = 0; j < subTotalsColumns.Length; j++)
            {
                // Starting at -Infinity lets the first parsed value replace it, including negative
                // values.
                subTotals[j] = Double.NegativeInfinity;
            }

            for (long i = 0; i < rows.LongLength; i++)
            {
                for (int j = 0; j < subTotalsColumns.Length; j++)
                {
                    string xRef = rows[i][subTotalsColumns[j]].ToString();
                    // A NaN cell gets past this check, but every comparison with NaN is false, so
                    // it never becomes the maximum.
                    if (xRef == "")
                        continue;
                    double currentValue = Convert.ToDouble(xRef);
                    if (currentValue > subTotals[j])
                    {
                        subTotals[j] = currentValue;
                    }
                }
            }

            for (int j = 0; j < subTotalsColumns.Length; j++)
            {
                newDataRow[subTotalsColumns[j]] = subTotals[j];
            }
        }

        /// <summary>
        /// The smallest value per column, with the same rule for empty cells as the maximum. A
        /// column without a value gives +Infinity.
        /// </summary>
        public static void processMinSubTotals(ref string[] subTotalsColumns, ref DataRow[] rows, ref DataRow newDataRow)
        {
            double[] subTotals = new double[subTotalsColumns.Length];

            for (int j = 0; j < subTotalsColumns.Length; j++)
            {
                // Starting at +Infinity lets the first parsed value replace it; NaN cells never
                // compare smaller, so they never become the minimum.
                subTotals[j] = Double.PositiveInfinity;
            }

            for (long i = 0; i < rows.LongLength; i++)
            {
                for (int j = 0; j < subTotalsColumns.Length; j++)
                {
                    string xRef = rows[i][subTotalsColumns[j]].ToString();
                    if (xRef == "")
                        continue;
                    double currentValue = Convert.ToDouble(xRef);
                    if (currentValue < subTotals[j])
                    {
                        subTotals[j] = currentValue;
                    }
                }
            }

            for (int j = 0; j < subTotalsColumns.Length; j++)
            {
                newDataRow[subTotalsColumns[j]] = subTotals[j];
            }
        }

        /// <summary>
        /// Population standard deviation per value column: the mean over cells that are neither
        /// empty nor NaN, then the square root of the mean squared deviation, dividing by the count
        /// n rather than n - 1. Example: 2, 4, 4, 4, 5, 5, 7, 9 have mean 5 and squared deviations
        /// summing to 32, so 32 / 8 = 4 and the result is 2.
        /// </summary>
        public static void processSDSubTotals(ref string[] subTotalsColumns, ref DataRow[] rows, ref DataRow newDataRow)
        {
            double[] avg = new double[subTotalsColumns.Length];
            double[] stdev = new double[subTotalsColumns.Length];
            double[] numberNonNillOrNaN = new double[subTotalsColumns.Length];
            for (int j = 0; j < subTotalsColumns.Length; j++)
            {
                numberNonNillOrNaN[j] = rows.LongLength;
            }

            for (long i = 0; i < rows.LongLength; i++)
            {
                for (int j = 0; j < subTotalsColumns.Length; j++)
                {
                    string xRef = rows[i][subTotalsColumns[j]].ToString();
                    if (xRef == "" || xRef == Double.NaN.ToString())
                    {
                        numberNonNillOrNaN[j]--;
                    }
                    else
                    {
                        avg[j] += Convert.ToDouble(xRef);
                    }
                }
            }

            for (int j = 0; j < subTotalsColumns.Length; j++)
            {
                // The first pass leaves a sum in avg; dividing here gives the mean that the second
                // pass needs.
                avg[j] /= numberNonNillOrNaN[j];
            }

            for (long i = 0; i < rows.LongLength; i++)
            {
                for (int j = 0; j < subTotalsColumns.Length; j++)
                {
                    string xRef = rows[i][subTotalsColumns[j]].ToString();
                    // Skips the same cells as the first pass, so the squared deviations and the
                    // count cover the same values.
                    if (xRef != "" && xRef != Double.NaN.ToString())
                    {
                        stdev[j] += (Convert.ToDouble(xRef) - avg[j]) * (Convert.ToDouble(xRef) - avg[j]);
                    }
                }
            }

            for (int j = 0; j < subTotalsColumns.Length; j++)
            {
                newDataRow[subTotalsColumns[j]] = Math.Sqrt(stdev[j] / numberNonNillOrNaN[j]);
            }
        }

        /// <summary>
        /// Standard error of the mean per value column: the population standard deviation, computed
        /// as in processSDSubTotals, divided by the square root of the count of non-empty, non-NaN
        /// cells. For 2, 4, 4, 4, 5, 5, 7, 9 the deviation is 2 and the count 8, so the result is 2
        /// / √8 ≈ 0.707.
        /// </summary>
        public static void processErrorBarSubTotals(ref string[] subTotalsColumns, ref DataRow[] rows, ref DataRow newDataRow)
        {
            double[] avg = new double[subTotalsColumns.Length];
            double[] stdev = new double[subTotalsColumns.Length];
            double[] numberNonNillOrNaN = new double[subTotalsColumns.Length];
            for (int j = 0; j < subTotalsColumns.Length; j++)
            {
                numberNonNillOrNaN[j] = rows.LongLength;
            }

            for (long i = 0; i < rows.LongLength; i++)
            {
                for (int j = 0; j < subTotalsColumns.Length; j++)
                {
                    string xRef = rows[i][subTotalsColumns[j]].ToString();
                    if (xRef == "" || xRef == Double.NaN.ToString())
                    {
                        numberNonNillOrNaN[j]--;
                    }
                    else
                    {
                        avg[j] += Convert.ToDouble(xRef);
                    }
                }
            }

            for (int j = 0; j < subTotalsColumns.Length; j++)
            {
                avg[j] /= numberNonNillOrNaN[j];
            }

            for (long i = 0; i < rows.LongLength; i++)
            {
                for (int j = 0; j < subTotalsColumns.Length; j++)
                {
                    string xRef = rows[i][subTotalsColumns[j]].ToString();
                    if (xRef != "" && xRef != Double.NaN.ToString())
                    {
                        stdev[j] += (Convert.ToDouble(xRef) - avg[j]) * (Convert.ToDouble(xRef) - avg[j]);
                    }
                }
            }

            for (int j = 0; j < subTotalsColumns.Length; j++)
            {
                // sqrt(sum / n) / sqrt(n) is the same as sqrt(sum) / n.
                newDataRow[subTotalsColumns[j]] = Math.Sqrt(stdev[j] / numberNonNillOrNaN[j]) / Math.Sqrt(numberNonNillOrNaN[j]);
            }
        }

        /// <summary>
        /// Quartile by linear interpolation at the 1-based position q / 4 * (n - 1) + 1, taken in
        /// ascending order of each column, where empty and NaN cells come first. Groups with fewer
        /// than 4 rows get -1 as a marker. If either neighbour is empty or NaN, the column stays 0.
        /// </summary>
        public static void processQuartileSubTotals(ref string[] subTotalsColumns, ref DataRow[] rows, ref DataRow newDataRow, int quartileNumber)
        {
            double[] subTotals = new double[subTotalsColumns.Length];

            if (rows.LongLength < 4)
            {
                for (int j = 0; j < subTotalsColumns.Length; j++)
                {
                    subTotals[j] = -1;
                }
            }
            else
            {
                // For example, with n = 8 and q = 1, the position is 0.25 * 7 + 1 = 2.75. That
                // gives a = 2 and termB = 0.75, so the result is sorted[1] + 0.75 * (sorted[2] -
                // sorted[1]). With n >= 4, a stays at most n - 1, so sorted[a] is within range.
                double position = quartileNumber / 4.0 * (rows.LongLength - 1) + 1;
                int a = (int)position;
                double termB = position - a;
                for (int j = 0; j < subTotalsColumns.Length; j++)
                {
                    string column = subTotalsColumns[j];
                    // Each column is sorted on its own, so a row's position can differ between
                    // columns; OrderBy is stable, so equal values keep the group's row order.
                    DataRow[] sorted = rows.OrderBy(r => r[column].ToString() == "" ? Double.NaN : Convert.ToDouble(r[column].ToString())).ToArray();
                    string xRef = sorted[a - 1][column].ToString();
                    if (xRef != "" && xRef != Double.NaN.ToString())
                    {
                        string yRef = sorted[a][column].ToString();
                        if (yRef != "" && yRef != Double.NaN.ToString())
                        {
                            double x = Convert.ToDouble(xRef);
                            double y = Convert.ToDouble(yRef);
                            // Moves from sorted[a - 1] toward sorted[a]; termB = 0 gives x
                            // exactly, e.g. n = 5 and q = 2 give position 3 and the middle value.
                            subTotals[j] = x + termB * (y - x);
                        }
                    }
                }
            }

            for (int j = 0; j < subTotalsColumns.Length; j++)
            {
                newDataRow[subTotalsColumns[j]] = subTotals[j];
            }
        }

        /// <summary>
        /// Returns the distinct values of one column as text, read through the table's DefaultView,
        /// so any RowFilter or Sort set on that view limits or orders the result. DBNull cells give
        /// "".
        /// </summary>
        public static List<string> getUniqueValues(DataTable table, string columnName)
        {
            DataTable uniqueDT = table.DefaultView.ToTable(true, columnName);
            List<string> retVar = new List<string>();

            foreach (DataRow dr in uniqueDT.Rows)
            {
                retVar.Add(dr.ItemArray[0].ToString());
            }
            return retVar;
        }

        /// <summary>
        /// Sets up the chart area for one ChartSettings and plots one series per selected
        /// combination of group values. filter1 to filter5 are single-column tables of distinct
        /// values for Group1 to Group5, and a null table ends the nesting so deeper values are
        /// passed as "". A value is plotted when the matching SelectedGroup list holds it or holds
        /// "Any value". Does nothing if Group1 is unset.
        /// </summary>
        public static void drawChart(DataTable filter1, DataTable filter2, DataTable filter3, DataTable filter4, DataTable filter5, DataSet dataSet, ChartSettings chartDefinition, Boolean enable3D, Chart chart, ListView statisticListView, int accuracyInDigits, int confidenceInterval)
        {
            if (chartDefinition.Group1 == null || chartDefinition.Group1 == "") { return; }

            if (chartDefinition.SplitSeries)
            {
                // The new area is named by the count before adding, e.g. "2" when two areas exist.
                // The name is written back into chartDefinition so that the axis settings below
                // and plotSerie use this area.
                ChartArea area = new ChartArea(chart.ChartAreas.Count.ToString());
                chart.ChartAreas.Add(area);
                
                chartDefinition.ChartAreaName = area.Name;
            }

            // Every axis setting below is looked up by ChartAreaName, so that area must already
            // exist in the chart when SplitSeries is off.
            chart.ChartAreas[chartDefinition.ChartAreaName].AxisX.IsLabelAutoFit = true;
            chart.ChartAreas[chartDefinition.ChartAreaName].AxisX.IntervalAutoMode = IntervalAutoMode.VariableCount;
            chart.ChartAreas[chartDefinition.ChartAreaName].AxisX.Title = chartDefinition.XValues;
            chart.ChartAreas[chartDefinition.ChartAreaName].AxisY.Title = chartDefinition.DataToPlot;
            chart.ChartAreas[chartDefinition.ChartAreaName].Area3DStyle.Enable3D = enable3D;

            // The fixed Y limits apply only when automatic scaling is off.
            if (!chartDefinition.AutoYScale)
            {
                chart.ChartAreas[chartDefinition.ChartAreaName].AxisY.Minimum = chartDefinition.YMinimum;
                chart.ChartAreas[chartDefinition.ChartAreaName].AxisY.Maximum = chartDefinition.YMaximum;
            }

            chart.ChartAreas[chartDefinition.ChartAreaName].AxisX.MajorGrid.Enabled = chartDefinition.AxisXMajorGrid;
            chart.ChartAreas[chartDefinition.ChartAreaName].AxisX.MajorTickMark.Enabled = chartDefinition.AxisXMajorTickMark;
            chart.ChartAreas[chartDefinition.ChartAreaName].AxisX.MinorGrid.Enabled = chartDefinition.AxisXMinorGrid;
            chart.ChartAreas[chartDefinition.ChartAreaName].AxisX.MinorTickMark.Enabled = chartDefinition.AxisXMinorTickMark;

            chart.ChartAreas[chartDefinition.ChartAreaName].AxisY.MajorGrid.Enabled = chartDefinition.AxisYMajorGrid;
            chart.ChartAreas[chartDefinition.ChartAreaName].AxisY.MajorTickMark.Enabled = chartDefinition.AxisYMajorTickMark;
            chart.ChartAreas[chartDefinition.ChartAreaName].AxisY.MinorGrid.Enabled = chartDefinition.AxisYMinorGrid;
            chart.ChartAreas[chartDefinition.ChartAreaName].AxisY.MinorTickMark.Enabled = chartDefinition.AxisYMinorTickMark;

            chart.ChartAreas[chartDefinition.ChartAreaName].AxisX.IsMarginVisible = false;

            for (int i = 0; i < filter1.Rows.Count; i++)
            {
                DataRow row1 = filter1.Rows[i];
                string value1 = row1.ItemArray[0].ToString();
                
                // "Any value" in a selection list acts as a wildcard for that level.
                if ((chartDefinition.SelectedGroup1.Contains("Any value")) || chartDefinition.SelectedGroup1.Contains(value1))
                {
                    // Deeper values stay "" when their filter table is null, and plotSerie stops
                    // adding group conditions at the first "".
                    string value2 = "", value3 = "", value4 = "", value5 = "";
                
                    if (filter2 != null)
                    {
                        foreach (DataRow row2 in filter2.Rows)
                        {
                            value2 = row2.ItemArray[0].ToString();
                            if ((chartDefinition.SelectedGroup2.Contains("Any value")) || chartDefinition.SelectedGroup2.Contains(value2))
                            {
                                if (filter3 != null)
                                {
                                    foreach (DataRow row3 in filter3.Rows)
                                    {
                                        value3 = row3.ItemArray[0].ToString();
                                        if ((chartDefinition.SelectedGroup3.Contains("Any value")) || chartDefinition.SelectedGroup3.Contains(value3))
                                        {
                                            if (filter4 != null)
                                            {
                                                foreach (DataRow row4 in filter4.Rows)
                                                {
                                                    value4 = row4.ItemArray[0].ToString();
                                                    if ((chartDefinition.SelectedGroup4.Contains("Any value")) || chartDefinition.SelectedGroup4.Contains(value4))
                                                    {
                                                        if (filter5 != null)
                                                        {
                                                            foreach (DataRow row5 in filter5.Rows)
                                                            {
                                                                value5 = row5.ItemArray[0].ToString();
                                                                if ((chartDefinition.SelectedGroup5.Contains("Any value")) || chartDefinition.SelectedGroup5.Contains(value5))
                                                                {
                                                                    plotSerie(chart, statisticListView, dataSet.Tables[chartDefinition.DataTableName], chartDefinition, value1, value2, value3, value4, value5, accuracyInDigits, confidenceInterval);
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            plotSerie(chart, statisticListView, dataSet.Tables[chartDefinition.DataTableName], chartDefinition, value1, value2, value3, value4, "", accuracyInDigits, confidenceInterval);
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                plotSerie(chart, statisticListView, dataSet.Tables[chartDefinition.DataTableName], chartDefinition, value1, value2, value3, "", "", accuracyInDigits, confidenceInterval);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    plotSerie(chart, statisticListView, dataSet.Tables[chartDefinition.DataTableName], chartDefinition, value1, value2, "", "", "", accuracyInDigits, confidenceInterval);
                                }
                            }
                        }
                    }
                    else
                    {
                        plotSerie(chart, statisticListView, dataSet.Tables[chartDefinition.DataTableName], chartDefinition, value1, "", "", "", "", accuracyInDigits, confidenceInterval);
                    }
                }
            }
        }

        /// <summary>
        /// Plots one series for a single combination of group values. It builds a Select filter on
        /// Group1 to Group5 from the non-empty values, a sort order ending in XValues, and a series
        /// name made from the values. It then reads X and DataToPlot from the matching rows and
        /// binds them to the chart. ErrorBar charts also read a second row set where ErrorBarGroup
        /// equals the first ErrorBarSelectedGroup entry, and stacked charts add one series per
        /// StackedGroups column.
        /// </summary>
        private static void plotSerie(Chart chart, ListView statisticListView, DataTable sourceDataTable, ChartSettings chartSettings, string currentValue1, string currentValue2, string currentValue3, string currentValue4, string currentValue5, int accuracyInDigits, int confidenceInterval)
        {
            string sortOrder = chartSettings.Group1;
            string errorBarSortOrder = chartSettings.ErrorBarGroup;

            string seriesName = currentValue1;
            // Values holding a backslash are shortened to their file name: "C:\data\run1.csv" with
            // "A" gives the series name "run1.csv-A".
            if (currentValue1.Contains('\\'))
            {
                seriesName = Path.GetFileName(currentValue1);
            }
            string selection = chartSettings.Group1 + " = '" + currentValue1.Replace("'", "''") + "'";
            string errorBarSelection = "";
            // The error-bar rows share the deeper group conditions below but use ErrorBarGroup in
            // place of Group1; they must line up row for row with the plotted rows after sorting.
            if (chartSettings.ChartType == SeriesChartType.ErrorBar)
            {
                errorBarSelection = chartSettings.ErrorBarGroup + " = '" + chartSettings.ErrorBarSelectedGroup[0].Replace("'", "''") + "'";
            }

            // Conditions and sort keys are added level by level and stop at the first empty value,
            // so a "" at level 3 also leaves out levels 4 and 5.
            if (currentValue2 != "")
            {
                sortOrder += "," + chartSettings.Group2;
                errorBarSortOrder += "," + chartSettings.Group2;
                if (currentValue2.Contains('\\'))
                {
                    seriesName += "-" + Path.GetFileName(currentValue2);
                }
                else { seriesName += "-" + currentValue2; }
                selection += " AND " + chartSettings.Group2 + " = '" + currentValue2.Replace("'", "''") + "'";
                errorBarSelection += " AND " + chartSettings.Group2 + " = '" + currentValue2.Replace("'", "''") + "'";

                if (currentValue3 != "")
                {
                    sortOrder += "," + chartSettings.Group3;
                    errorBarSortOrder += "," + chartSettings.Group3;
                    if (currentValue3.Contains('\\'))
                    {
                        seriesName += "-" + Path.GetFileName(currentValue3);
                    }
                    else { seriesName += "-" + currentValue3; }
                    selection += " AND " + chartSettings.Group3 + " = '" + currentValue3.Replace("'", "''") + "'";
                    errorBarSelection += " AND " + chartSettings.Group3 + " = '" + currentValue3.Replace("'", "''") + "'";

                    if (currentValue4 != "")
                    {
                        sortOrder += "," + chartSettings.Group4;
                        errorBarSortOrder += "," + chartSettings.Group4;
                        if (currentValue4.Contains('\\'))
                        {
                            seriesName += "-" + Path.GetFileName(currentValue4);
                        }
                        else { seriesName += "-" + currentValue4; }
                        selection += " AND " + chartSettings.Group4 + " = '" + currentValue4.Replace("'", "''") + "'";
                        errorBarSelection += " AND " + chartSettings.Group4 + " = '" + currentValue4.Replace("'", "''") + "'";

                        if (currentValue5 != "")
                        {
                            sortOrder += "," + chartSettings.Group5;
                            errorBarSortOrder += "," + chartSettings.Group5;
                            if (currentValue5.Contains('\\'))
                            {
                                seriesName += "-" + Path.GetFileName(currentValue5);
                            }
                            else { seriesName += "-" + currentValue5; }
                            selection += " AND " + chartSettings.Group5 + " = '" + currentValue5.Replace("'", "''") + "'";
                            errorBarSelection += " AND " + chartSettings.Group5 + " = '" + currentValue5.Replace("'", "''") + "'";
                        }
                    }
                }
            }

            // X is appended as the last sort key unless it is already one of the group columns.
            if (!sortOrder.Split(',').Contains(chartSettings.XValues))
            {
                sortOrder += "," + chartSettings.XValues;
            }
            // Group1 Run, Group2 Step and XValues Time give the sort order "Run,Step,Time ASC".
            sortOrder += " ASC";

            if (chartSettings.ChartType == SeriesChartType.ErrorBar)
            {
                if (!errorBarSortOrder.Split(',').Contains(chartSettings.XValues))
                {
                    errorBarSortOrder += "," + chartSettings.XValues;
                }
                errorBarSortOrder += " ASC";
            }

            DataRow[] rows = sourceDataTable.Select(selection, sortOrder, DataViewRowState.CurrentRows);
            // When no rows match, nothing is added to the chart for this combination.
            if (rows.Length == 0) return;

            DataRow[] errorBarRows = null;
            if (chartSettings.ChartType == SeriesChartType.ErrorBar)
            {
                errorBarRows = sourceDataTable.Select(errorBarSelection, errorBarSortOrder, DataViewRowState.CurrentRows);
            }

            string currentSerieName = chartSettings.DataToPlot + "-" + seriesName;
            // Chart.Series.Add throws on a name already in the chart, so each combination together
            // with DataToPlot must give a distinct name.
            chart.Series.Add(currentSerieName);

            // With SplitSeries each series gets its own new area, named by the area count in the
            // same way as in drawChart.
            if (chartSettings.SplitSeries)
            {
                ChartArea area = new ChartArea(chart.ChartAreas.Count.ToString());
                chart.ChartAreas.Add(area);

                chart.Series[currentSerieName].ChartArea = area.Name;
            }
            else
            {
                chart.Series[currentSerieName].ChartArea = chartSettings.ChartAreaName;
            }

            // A colour saved for this exact series name overrides the chart's default palette.
            if (chartSettings.SeriesColor != null && chartSettings.SeriesColor.ToDictionary().ContainsKey(currentSerieName))
            {
                chart.Series[currentSerieName].Color = chartSettings.SeriesColor.ToDictionary()[currentSerieName];
            }

            // The arrays are sized for all rows; when X values are filtered, the unused tail slots
            // stay null and 0 until the resize below.
            Object[] xValuesObject = new object[rows.Length];
            double[] yValuesObject = new double[rows.Length];
            long nbRows = 0;
            foreach (DataRow row in rows)
            {
                // The X filter applies only to string X columns. A row passes when there is no
                // selection, the selection holds "Any value", or it lists the row's X text.
                if (!(sourceDataTable.Columns[chartSettings.XValues].DataType == typeof(string)) || chartSettings.SelectedXValues == null || chartSettings.SelectedXValues.Contains("Any value") || chartSettings.SelectedXValues.Contains(row[chartSettings.XValues].ToString()))
                {
                    xValuesObject[nbRows] = row[chartSettings.XValues];
                    string yData = row[chartSettings.DataToPlot].ToString();
                    // An empty Y cell stops this series with a warning before any points are
                    // bound.
                    if (yData.Length == 0)
                    {
                        string message = "Empty value detected for column " + chartSettings.DataToPlot + ". Please check your criterias";
                        MessageBox.Show(message, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    yValuesObject[nbRows] = Convert.ToDouble(yData);
                    nbRows++;
                }
            }

            // Trims the arrays to the nbRows kept points: 10 rows with 6 selected X values leave
            // arrays of length 6.
            if (sourceDataTable.Columns[chartSettings.XValues].DataType == typeof(string) && chartSettings.SelectedXValues != null && chartSettings.SelectedXValues.Count != 0)
            {
                Array.Resize(ref xValuesObject, Convert.ToInt32(nbRows));
                Array.Resize(ref yValuesObject, Convert.ToInt32(nbRows));
            }

            chart.Series[currentSerieName].IsValueShownAsLabel = true;
            // "F" plus the digit count is a fixed-point format, e.g. accuracyInDigits 2 shows
            // 3.14159 as "3.14".
            chart.ChartAreas[chart.Series[currentSerieName].ChartArea].AxisX.LabelStyle.Format = "F" + accuracyInDigits;
            chart.ChartAreas[chart.Series[currentSerieName].ChartArea].AxisY.LabelStyle.Format = "F" + accuracyInDigits;
            chart.Series[currentSerieName].LabelFormat = "F" + accuracyInDigits;

            #region Manage ErrorBar

            if (chartSettings.ChartType == SeriesChartType.ErrorBar)
            {
                // The main series is given no explicit chart type here; the error bars are a
                // second series drawn over the same X values.
                chart.Series[currentSerieName].Points.DataBindXY(xValuesObject, yValuesObject);

                Series errorBarSeries = new Series("Error Bars-" + seriesName);
                chart.Series.Add(errorBarSeries);
                errorBarSeries.ChartType = SeriesChartType.ErrorBar;
                // Error-bar points carry three Y values: the centre, the lower end and the upper
                // end.
                errorBarSeries.YValuesPerPoint = 3;
                errorBarSeries["ErrorBarStyle"] = "Both";
                errorBarSeries["ErrorBarCenterMarkerStyle"] = "None";

                // errorBarValues is indexed like xValuesObject, so the error-bar rows must pass
                // the same X filter in the same order as the plotted rows.
                double[] errorBarValues = new double[errorBarRows.Length];
                nbRows = 0;
                foreach (DataRow row in errorBarRows)
                {
                    if (!(sourceDataTable.Columns[chartSettings.XValues].DataType == typeof(string)) || chartSettings.SelectedXValues == null || chartSettings.SelectedXValues.Contains("Any value") || chartSettings.SelectedXValues.Contains(row[chartSettings.XValues].ToString()))
                    {
                        string errorBarData = row[chartSettings.DataToPlot].ToString();
                        errorBarValues[nbRows] = Convert.ToDouble(errorBarData);
                        nbRows++;
                    }
                }

                for (int i = 0; i < xValuesObject.Length; i++)
                {
                    // Each bar spans y ± confidenceInterval × error: y = 10, error 0.5 and
                    // confidenceInterval 2 give 10, 9 and 11.
                    errorBarSeries.Points.AddXY(xValuesObject[i], new object[] { yValuesObject[i], yValuesObject[i] - confidenceInterval * errorBarValues[i], yValuesObject[i] + confidenceInterval * errorBarValues[i] });
                }
            }
            #endregion
            #region Manage Stacked
            else if (chartSettings.ChartType == SeriesChartType.StackedArea || chartSettings.ChartType == SeriesChartType.StackedArea100 || chartSettings.ChartType == SeriesChartType.StackedBar || chartSettings.ChartType == SeriesChartType.StackedBar100 || chartSettings.ChartType == SeriesChartType.StackedColumn || chartSettings.ChartType == SeriesChartType.StackedColumn100)
            {
                chart.Series[currentSerieName].Points.DataBindXY(xValuesObject, yValuesObject);

                chart.Series[currentSerieName].ChartType = chartSettings.ChartType;

                // Each StackedGroups column becomes its own series over the same rows, named
                // "column-seriesName", reusing the X and Y arrays.
                foreach (string stackedGroup in chartSettings.StackedGroups)
                {
                    currentSerieName = stackedGroup + "-" + seriesName;

                    chart.Series.Add(currentSerieName);

                    nbRows = 0;
                    foreach (DataRow row in rows)
                    {
                        if (!(sourceDataTable.Columns[chartSettings.XValues].DataType == typeof(string)) || chartSettings.SelectedXValues == null || chartSettings.SelectedXValues.Contains("Any value") || chartSettings.SelectedXValues.Contains(row[chartSettings.XValues].ToString()))
                        {
                            // Refills the shared arrays in place; the same X filter keeps the
                            // point count equal to that of the main series.
                            xValuesObject[nbRows] = row[chartSettings.XValues];

                            string yData = row[stackedGroup].ToString();
                            yValuesObject[nbRows] = Convert.ToDouble(yData);
                            nbRows++;
                        }
                    }

                    chart.Series[currentSerieName].IsValueShownAsLabel = true;
                    chart.ChartAreas[chart.Series[currentSerieName].ChartArea].AxisX.LabelStyle.Format = "F" + accuracyInDigits;
                    chart.ChartAreas[chart.Series[currentSerieName].ChartArea].AxisY.LabelStyle.Format = "F" + accuracyInDigits;
                    chart.Series[currentSerieName].LabelFormat = "F" + accuracyInDigits;

                    chart.Series[currentSerieName].ChartType = chartSettings.ChartType;

                    chart.Series[currentSerieName].Points.DataBindXY(xValuesObject, yValuesObject);
                }
            }
            #endregion
            else
            {
                chart.Series[currentSerieName].ChartType = chartSettings.ChartType;
                chart.Series[currentSerieName].Points.DataBindXY(xValuesObject, yValuesObject);
            }
        }

        /// <summary>
        /// Splits a string into its text part and the run of digits at its end, scanning from the
        /// last character back. "Run12" gives "Run" and "12", "123" gives "" and "123", and "12a"
        /// gives "12a" and "". char.IsNumber also accepts non-ASCII numeric characters.
        /// </summary>
        public static void ExtractAlphaAndNumeric(string inputStr, out string alphaStr, out string numericStr)
        {
            alphaStr = "";
            numericStr = "";

            for (int i = inputStr.Length - 1; i >= 0; i--)
            {
                if (char.IsNumber(inputStr[i]))
                {
                    numericStr = inputStr[i] + numericStr;
                    continue;
                }

                alphaStr = inputStr.Substring(0, i + 1);
                break;
            }
        }

        /// <summary>
        /// Returns the series placed in the chart area named chartAreaName, or an empty list when
        /// the chart has no such area. The outer loop only checks that the area exists; area names
        /// are unique in the collection, so each series is added at most once.
        /// </summary>
        public static List<Series> findSerieFromChartAreaName(Chart chart, string chartAreaName)
        {
            List<Series> retVar = new List<Series>();
            foreach (ChartArea area in chart.ChartAreas)
            {
                foreach (Series serie in chart.Series)
                {
                    if (area.Name == chartAreaName && serie.ChartArea == chartAreaName)
                    {
                        retVar.Add(serie);
                    }
                }
            }
            return retVar;
        }

        /// <summary>
        /// Inserts suffix between file name and extension and keeps the directory:
        /// "C:\out\data.csv" with "_final" gives "C:\out\data_final.csv".
        /// </summary>
        public static string composeFileName(string inputFileName, string suffix)
        {
            string directory = Path.GetDirectoryName(inputFileName) + "\\";
            string brutFileName = Path.GetFileNameWithoutExtension(inputFileName);
            string outputFileName = directory + brutFileName + suffix + Path.GetExtension(inputFileName);

            return outputFileName;
        }

        /// <summary>
        /// Gives each sub-total table of dataSet its own grid and tab, skipping tables that already
        /// have a grid in subTotalsDataGridViews. The loop starts at index 1, and every later table
        /// must be named "SubTotals" plus a number N. The tab reads "Sub-TotalsN", its Tag holds
        /// the table name that getTableNameFromTableDisplayName returns, and it is inserted at tab
        /// index N.
        /// </summary>
        public static void updateDataGridViewsAndTabControl(ref DataSet dataSet, ref Dictionary<string, DataGridView> subTotalsDataGridViews, TabControl tabControl)
        {
            for (int i = 1; i < dataSet.Tables.Count; i++)
            {
                string subTotalsTable = dataSet.Tables[i].TableName;
                string num = subTotalsTable.Substring("SubTotals".Length);

                if (!subTotalsDataGridViews.ContainsKey(subTotalsTable))
                {
                    DataGridView dgv = new DataGridView();
                    TabPage page = new TabPage("Sub-Totals" + num);
                    page.Tag = "SubTotals" + num;
                    dgv.GridColor = SystemColors.ControlDark;
                    dgv.Name = subTotalsTable;
                    page.Controls.Add(dgv);
                    dgv.Visible = true;
                    dgv.Dock = DockStyle.Fill;
                    dgv.AllowUserToAddRows = false;
                    subTotalsDataGridViews[subTotalsTable] = dgv;

                    // Insert needs N to be at most the current tab count, so "SubTotals3" can only
                    // be placed once tabs up to index 2 exist.
                    tabControl.TabPages.Insert(Convert.ToInt32(num), page);
                    // The grid binds to the table itself, so rows added to it later show up
                    // without rebinding.
                    dgv.DataSource = dataSet.Tables[subTotalsTable];
                }
            }
        }

        /// <summary>
        /// Opens one PreviewChartForm per saved window other than "Main Window", then draws every
        /// ChartSettings into the chart of its window. For each setting it builds distinct-value
        /// tables for the group and error-bar columns from the setting's table and passes them to
        /// drawChart. Windows are found among owner.OwnedForms by their Text. chartWindowNames
        /// returns each preview window that received a chart, once; "Main Window" is never listed.
        /// </summary>
        public static void generateGraph(Form owner, Chart chartDisplay, ListView statisticListView, Dictionary<string, ChartWindow> chartsWindows, List<ChartSettings> chartsSettings, DataSet finalDataSet, DataTable graphXValuesKeys, DataTable graphSeriesKeys1, DataTable graphSeriesKeys2, DataTable graphSeriesKeys3, DataTable graphSeriesKeys4, DataTable graphSeriesKeys5, DataTable errorBarSeriesKeys, int accuracyInDigits, int confidenceInterval, out List<string> chartWindowNames)
        {
            chartWindowNames = new List<string>();
            //Create windows
            foreach (string winName in chartsWindows.Keys)
            {
                if (winName == "Main Window") { continue; }
                ChartWindow win = chartsWindows[winName];
                PreviewChartForm chartForm = new PreviewChartForm();
                chartForm.Text = winName;
                // Showing with owner places the form in owner.OwnedForms, which is where the
                // drawing loop below finds it by title.
                chartForm.Show(owner);
                chartForm.Location = win.WindowRectangle.Location;
                chartForm.Size = win.WindowRectangle.Size;
            }

            //Trace
            foreach (ChartSettings chartSetting in chartsSettings)
            {
                graphXValuesKeys = finalDataSet.Tables[chartSetting.DataTableName].DefaultView.ToTable(true, chartSetting.XValues);
                // Distinct values of each grouping column; an unset group gets null, which ends
                // drawChart's nesting at that level.
                graphSeriesKeys1 = finalDataSet.Tables[chartSetting.DataTableName].DefaultView.ToTable(true, chartSetting.Group1);

                if (chartSetting.Group2 != null && chartSetting.Group2 != "")
                {
                    graphSeriesKeys2 = finalDataSet.Tables[chartSetting.DataTableName].DefaultView.ToTable(true, chartSetting.Group2);
                }
                else { graphSeriesKeys2 = null; }

                if (chartSetting.Group3 != null && chartSetting.Group3 != "")
                {
                    graphSeriesKeys3 = finalDataSet.Tables[chartSetting.DataTableName].DefaultView.ToTable(true, chartSetting.Group3);
                }
                else { graphSeriesKeys3 = null; }

                if (chartSetting.Group4 != null && chartSetting.Group4 != "")
                {
                    graphSeriesKeys4 = finalDataSet.Tables[chartSetting.DataTableName].DefaultView.ToTable(true, chartSetting.Group4);
                }
                else { graphSeriesKeys4 = null; }

                if (chartSetting.Group5 != null && chartSetting.Group5 != "")
                {
                    graphSeriesKeys5 = finalDataSet.Tables[chartSetting.DataTableName].DefaultView.ToTable(true, chartSetting.Group5);
                }
                else { graphSeriesKeys5 = null; }

                if (chartSetting.ErrorBarGroup != null && chartSetting.ErrorBarGroup != "")
                {
                    errorBarSeriesKeys = finalDataSet.Tables[chartSetting.DataTableName].DefaultView.ToTable(true, chartSetting.ErrorBarGroup);
                }
                else { errorBarSeriesKeys = null; }

                PreviewChartForm previewForm = null;
                Chart tmpChart = chartDisplay;
                ListView tmpListView = statisticListView;
                // chartsWindows needs an entry for every WindowName used in the settings,
                // including "Main Window".
                Boolean enable3D = chartsWindows[chartSetting.WindowName].Enable3D;
                if (chartSetting.WindowName != "Main Window")
                {
                    // The first owned form whose Text equals the window name receives the chart.
                    foreach (Form form in owner.OwnedForms)
                    {
                        if (form.Text == chartSetting.WindowName)
                        {
                            previewForm = (PreviewChartForm)form;
                            tmpChart = previewForm.ChartDisplay;
                            tmpListView = previewForm.StatisticListView;
                            break;
                        }
                    }

                    Common.drawChart(graphSeriesKeys1, graphSeriesKeys2, graphSeriesKeys3, graphSeriesKeys4, graphSeriesKeys5, finalDataSet, chartSetting, enable3D, tmpChart, tmpListView, accuracyInDigits, confidenceInterval);

                    // previewForm comes from the owned-form search above; the windows opened at
                    // the start supply one for each name in chartsWindows.
                    if (!chartWindowNames.Contains(previewForm.Text))
                    {
                        chartWindowNames.Add(previewForm.Text);
                    }
                }
                else
                {
                    Common.drawChart(graphSeriesKeys1, graphSeriesKeys2, graphSeriesKeys3, graphSeriesKeys4, graphSeriesKeys5, finalDataSet, chartSetting, enable3D, tmpChart, statisticListView, accuracyInDigits, confidenceInterval);
                }

                // Legend placement comes from the window, so the last setting drawn into a chart
                // decides it; the chart needs at least one legend.
                tmpChart.Legends[0].InsideChartArea = chartsWindows[chartSetting.WindowName].LegendInsideChartArea;
                tmpChart.Legends[0].Docking = chartsWindows[chartSetting.WindowName].LegendDocking;
            }
            
            graphXValuesKeys = null;
            graphSeriesKeys1 = null;
            graphSeriesKeys2 = null;
            graphSeriesKeys3 = null;
            graphSeriesKeys4 = null;
            graphSeriesKeys5 = null;
            errorBarSeriesKeys = null;
        }
    }
}
