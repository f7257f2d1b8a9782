using System.Collections.Generic;
using DMS.DataTables;
using BralaNex.Diagnostics;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.CommonClasses;

namespace MIREVEX.Metadata {
    /// <summary>
    /// Extends the ObjectComparer to create method to query sets of data
    /// <seealso cref="MIREVEX.CommonClasses.ObjectComparer"/>
    /// </summary>
    class QueryComparer : ObjectComparer {
        /// <summary>
        /// Perform the specified query on the specified table.
        /// </summary>
        /// <param name="table">A table with rows and columns.</param>
        /// <param name="queryList">A set of criteria to query on, these will be copied to a sorted data structure for speed.</param>
        /// <returns>True if the table matches the criteria, false otherwise.</returns>
        public static bool PerformQuery(DMSDataTable table, QueryRecord[] queryList) {
            // if no conditions are enabled, success!
            if (queryList.Length == 0)
                return true;

            // preprocess table columns - NOTE: We are assuming that all tables have the same layout.
            Dictionary<string, List<int>> colDict = new Dictionary<string, List<int>>();
            for (int i = 0; i < table.Rows.Count; i++) {
                DMSDataRow colRow = table.Rows[i];
                string colName = (string)colRow[MetadataManager.NamePos];
                bool isSession = (bool)colRow[MetadataManager.IsSessionPos];

                // only session values are recorded for querying
                if (isSession) {
                    List<int> lookupList = null;
                    colDict.TryGetValue(colName, out lookupList);
                    if (lookupList == null) {
                        lookupList = new List<int>();
                        colDict.Add(colName, lookupList);
                    }
                    lookupList.Add(i);
                }
            }


            // perform operations
            // start by figuring out how many matches we're looking for
            int foundCount = queryList.Length;
            foreach (QueryRecord arg in queryList) {
                // make sure something exists in the list to find
                if (string.IsNullOrEmpty(arg.FieldName)) {
                    foundCount--;
                    continue;
                }

                // is it possible to match this item?
                if (colDict.ContainsKey(arg.FieldName)) {
                    List<int> selectedRows = colDict[arg.FieldName];
                    foreach (int rowId in selectedRows) {
                        {
                            QueryOperation curOper = arg.Operator;
                            DMSDataRow row = table.Rows[rowId];
                            object rowValue = row[MetadataManager.RawValuePos];
                            int compRet = (curOper == QueryOperation.Like || curOper == QueryOperation.NotLike) ? CompareForLike(rowValue, arg.Value) : Compare(rowValue, arg.Value);

                            #region Determine Truthiness
                            bool foundIt = false;
                            switch (curOper) {
                                case QueryOperation.EQ:
                                    foundIt = (compRet == 0);
                                    break;

                                case QueryOperation.NE:
                                    foundIt = (compRet != 0);
                                    break;

                                case QueryOperation.GT:
                                    foundIt = (compRet == 1);
                                    break;

                                case QueryOperation.GE:
                                    foundIt = (compRet != -1);
                                    break;

                                case QueryOperation.LT:
                                    foundIt = (compRet == -1);
                                    break;

                                case QueryOperation.LE:
                                    foundIt = (compRet != 1);
                                    break;

                                case QueryOperation.IN:
                                    foundIt = (compRet == 0);
                                    break;

                                case QueryOperation.NotIN:
                                    foundIt = (compRet != 0);
                                    break;

                                case QueryOperation.Like:
                                    foundIt = (compRet == 0);
                                    break;

                                case QueryOperation.NotLike:
                                    foundIt = (compRet != 0);
                                    break;

                                default:
                                    throw new System.Exception("Unknown operation: " + arg.Operator.ToString());
                            }
                            #endregion

                            if (foundIt) {
                                foundCount--;
                                break;
                            }
                        }
                    }
                }
            }
            return (foundCount == 0);
        }
    }
}
