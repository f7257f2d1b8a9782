using System;
using System.Collections;
using System.Collections.Generic;

namespace DMS.DataTables
{
    /// <summary>
    /// The columns of a <see cref="DMSDataTable"/> in the order they were added; a column's Ordinal
    /// is its position here. Adding or removing a column adds or removes its value in every row.
    /// </summary>
    public class DMSDataColumnCollection : IEnumerable<DMSDataColumn>
    {
        #region Private Members

        private readonly DMSDataTable _table;
        private readonly List<DMSDataColumn> _columns = new List<DMSDataColumn>();

        #endregion

        #region Constructors

        internal DMSDataColumnCollection(DMSDataTable table)
        {
            _table = table;
        }

        #endregion

        #region Public Members

        public int Count
        {
            get { return _columns.Count; }
        }

        public DMSDataColumn this[int index]
        {
            get { return _columns[index]; }
        }

        /// <summary>
        /// The column of that name (compared without regard to case when no exact match), or null.
        /// </summary>
        public DMSDataColumn this[string columnName]
        {
            get
            {
                int index = IndexOf(columnName);
                return index < 0 ? null : _columns[index];
            }
        }

        public void Add(DMSDataColumn column)
        {
            if (column.Table != null)
            {
                throw new ArgumentException("Column '" + column.ColumnName + "' already belongs to table " + column.Table.TableName + ".");
            }
            column.Table = _table;
            column.Ordinal = _columns.Count;
            _columns.Add(column);
            foreach (DMSDataRow row in _table.Rows)
            {
                row.AddSlot(column.DefaultValue);
            }
        }

        public DMSDataColumn Add(string columnName, Type type)
        {
            DMSDataColumn column = new DMSDataColumn(columnName, type);
            Add(column);
            return column;
        }

        public void Remove(string columnName)
        {
            int index = IndexOf(columnName);
            if (index < 0)
            {
                throw new ArgumentException("Column '" + columnName + "' does not belong to table " + _table.TableName + ".");
            }
            DMSDataColumn column = _columns[index];
            _columns.RemoveAt(index);
            column.Table = null;
            column.Ordinal = -1;
            for (int ordinal = index; ordinal < _columns.Count; ordinal++)
            {
                _columns[ordinal].Ordinal = ordinal;
            }
            foreach (DMSDataRow row in _table.Rows)
            {
                row.RemoveSlot(index);
            }
        }

        /// <summary>
        /// The position of the column of that name, or -1 when the table has none.
        /// </summary>
        public int IndexOf(string columnName)
        {
            int index = _columns.FindIndex(column => column.ColumnName == columnName);
            if (index < 0)
            {
                index = _columns.FindIndex(column => string.Compare(column.ColumnName, columnName, StringComparison.OrdinalIgnoreCase) == 0);
            }
            return index;
        }

        public IEnumerator<DMSDataColumn> GetEnumerator()
        {
            return _columns.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
