using System;
using System.Collections;
using System.Collections.Generic;

namespace DMS.DataTables
{
    /// <summary>
    /// The tables of a <see cref="DMSDataSet"/> in the order they were added. Two tables may have
    /// the same name; looking a name up finds the first of them.
    /// </summary>
    public class DMSDataTableCollection : IEnumerable<DMSDataTable>
    {
        #region Private Members

        private readonly DMSDataSet _dataSet;
        private readonly List<DMSDataTable> _tables = new List<DMSDataTable>();

        #endregion

        #region Constructors

        internal DMSDataTableCollection(DMSDataSet dataSet)
        {
            _dataSet = dataSet;
        }

        #endregion

        #region Public Members

        public int Count
        {
            get { return _tables.Count; }
        }

        public DMSDataTable this[int index]
        {
            get { return _tables[index]; }
        }

        /// <summary>
        /// The first table of that name (compared without regard to case when no exact match), or
        /// null when the set has none.
        /// </summary>
        public DMSDataTable this[string tableName]
        {
            get
            {
                int index = IndexOf(tableName);
                return index < 0 ? null : _tables[index];
            }
        }

        public void Add(DMSDataTable table)
        {
            table.DataSet = _dataSet;
            _tables.Add(table);
        }

        public DMSDataTable Add(string tableName)
        {
            DMSDataTable table = new DMSDataTable(tableName);
            Add(table);
            return table;
        }

        public bool Contains(string tableName)
        {
            return IndexOf(tableName) >= 0;
        }

        public void Remove(string tableName)
        {
            int index = IndexOf(tableName);
            if (index < 0)
            {
                throw new ArgumentException("Table " + tableName + " does not belong to this DataSet.");
            }
            _tables[index].DataSet = null;
            _tables.RemoveAt(index);
        }

        public IEnumerator<DMSDataTable> GetEnumerator()
        {
            return _tables.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region Private Members

        private int IndexOf(string tableName)
        {
            int index = _tables.FindIndex(table => table.TableName == tableName);
            if (index < 0)
            {
                index = _tables.FindIndex(table => string.Compare(table.TableName, tableName, StringComparison.OrdinalIgnoreCase) == 0);
            }
            return index;
        }

        #endregion
    }
}
