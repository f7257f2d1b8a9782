using System;
using System.Globalization;

namespace DMS.DataTables
{
    /// <summary>
    /// A row of a <see cref="DMSDataTable"/>. Its values are kept by column position in _data,
    /// which the typed rows of the typed tables read and write directly.
    /// </summary>
    public class DMSDataRow
    {
        #region Protected Members

        /// <summary>
        /// The row's values, one per column in column order; DBNull.Value where a value is null.
        /// </summary>
        protected object[] _data;

        protected internal DMSDataRow(DMSDataRowBuilder builder)
        {
            Table = builder.Table;
            _data = builder.Data;
        }

        #endregion

        #region Public Members

        public DMSDataTable Table { get; private set; }

        /// <summary>
        /// A copy of the row's values. Setting it stores the given values from the first column on;
        /// columns past the end of the array keep their values.
        /// </summary>
        public object[] ItemArray
        {
            get { return (object[])_data.Clone(); }
            set
            {
                if (value.Length > _data.Length)
                {
                    throw new ArgumentException("Input array is longer than the number of columns in table " + Table.TableName);
                }
                for (int index = 0; index < value.Length; index++)
                {
                    this[index] = value[index];
                }
            }
        }

        public object this[int columnIndex]
        {
            get { return _data[columnIndex]; }
            set { _data[columnIndex] = ConvertToColumnType(value, Table.Columns[columnIndex]); }
        }

        public object this[string columnName]
        {
            get { return _data[FindOrdinal(columnName)]; }
            set { this[FindOrdinal(columnName)] = value; }
        }

        #endregion

        #region Internal Members

        /// <summary>
        /// Adds a value at the end of the row for a column added to its table.
        /// </summary>
        internal void AddSlot(object value)
        {
            object[] data = new object[_data.Length + 1];
            Array.Copy(_data, data, _data.Length);
            data[_data.Length] = value;
            _data = data;
        }

        /// <summary>
        /// Takes the value of a column removed from its table out of the row.
        /// </summary>
        internal void RemoveSlot(int ordinal)
        {
            object[] data = new object[_data.Length - 1];
            Array.Copy(_data, 0, data, 0, ordinal);
            Array.Copy(_data, ordinal + 1, data, ordinal, data.Length - ordinal);
            _data = data;
        }

        #endregion

        #region Private Members

        private int FindOrdinal(string columnName)
        {
            int ordinal = Table.Columns.IndexOf(columnName);
            if (ordinal < 0)
            {
                throw new ArgumentException("Column '" + columnName + "' does not belong to table " + Table.TableName + ".");
            }
            return ordinal;
        }

        /// <summary>
        /// null is stored as DBNull; a value of another convertible type is changed to the column's type.
        /// </summary>
        private static object ConvertToColumnType(object value, DMSDataColumn column)
        {
            if (value == null)
            {
                return DBNull.Value;
            }
            Type type = column.DataType;
            if (value == DBNull.Value || type == typeof(object) || type.IsInstanceOfType(value))
            {
                return value;
            }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
            {
                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            return value;
        }

        #endregion
    }
}
