using System;
using System.Globalization;

namespace DMS.DataTables
{
    /// <summary>
    /// A table of rows with named, typed columns, in the manner of System.Data.DataTable. Typed
    /// tables derive from <see cref="DMSTypedTableBase{TRow}"/> and build their own row type by
    /// overriding <see cref="NewRowFromBuilder"/>.
    /// </summary>
    public class DMSDataTable
    {
        #region Private Members

        private CultureInfo _locale;
        private bool? _caseSensitive;
        private string _namespace;

        #endregion

        #region Constructors

        public DMSDataTable()
            : this(string.Empty)
        {
        }

        public DMSDataTable(string tableName)
        {
            TableName = tableName;
            Prefix = string.Empty;
            NotSpecifiedErrorMessage = string.Empty;
            Columns = new DMSDataColumnCollection(this);
            Rows = new DMSDataRowCollection(this);
        }

        #endregion

        #region Public Members

        public string TableName { get; set; }

        public DMSDataSet DataSet { get; internal set; }

        public DMSDataColumnCollection Columns { get; private set; }

        public DMSDataRowCollection Rows { get; private set; }

        public string Prefix { get; set; }

        public int MinimumCapacity { get; set; }

        /// <summary>
        /// The message a typed data set gives the table for a failed read from it ('{0}' stands for
        /// the table name).
        /// </summary>
        public string NotSpecifiedErrorMessage { get; set; }

        /// <summary>
        /// The table's own namespace, else its data set's, else empty.
        /// </summary>
        public string Namespace
        {
            get { return _namespace ?? (DataSet != null ? DataSet.Namespace : string.Empty); }
            set { _namespace = value; }
        }

        /// <summary>
        /// The table's own culture, else its data set's, else the current culture.
        /// </summary>
        public CultureInfo Locale
        {
            get { return _locale ?? (DataSet != null ? DataSet.Locale : CultureInfo.CurrentCulture); }
            set { _locale = value; }
        }

        public bool CaseSensitive
        {
            get { return _caseSensitive ?? (DataSet != null && DataSet.CaseSensitive); }
            set { _caseSensitive = value; }
        }

        /// <summary>
        /// A new row of the table's row type, holding each column's default value; it is not yet
        /// in <see cref="Rows"/>.
        /// </summary>
        public DMSDataRow NewRow()
        {
            object[] data = new object[Columns.Count];
            for (int index = 0; index < data.Length; index++)
            {
                data[index] = Columns[index].DefaultValue;
            }
            return NewRowFromBuilder(new DMSDataRowBuilder(this, data));
        }

        /// <summary>
        /// A plain table with the same name, columns and values, none of them shared with this one.
        /// </summary>
        public DMSDataTable Copy()
        {
            DMSDataTable copy = new DMSDataTable(TableName);
            copy.Prefix = Prefix;
            copy.MinimumCapacity = MinimumCapacity;
            copy._namespace = _namespace;
            copy._locale = _locale;
            copy._caseSensitive = _caseSensitive;
            foreach (DMSDataColumn column in Columns)
            {
                copy.Columns.Add(new DMSDataColumn(column.ColumnName, column.DataType, null, column.ColumnMapping) { DefaultValue = column.DefaultValue });
            }
            foreach (DMSDataRow row in Rows)
            {
                object[] values = row.ItemArray;
                for (int index = 0; index < values.Length; index++)
                {
                    byte[] bytes = values[index] as byte[];
                    if (bytes != null)
                    {
                        values[index] = bytes.Clone();
                    }
                }
                copy.Rows.Add(values);
            }
            return copy;
        }

        /// <summary>
        /// Removes all rows.
        /// </summary>
        public void Clear()
        {
            Rows.Clear();
        }

        /// <summary>
        /// Begin and end of building the table's schema; nothing is checked or deferred meanwhile.
        /// </summary>
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public override string ToString()
        {
            return TableName;
        }

        #endregion

        #region Protected Members

        /// <summary>
        /// The type of the rows the table holds; typed tables return their row class.
        /// </summary>
        protected virtual Type GetRowType()
        {
            return typeof(DMSDataRow);
        }

        /// <summary>
        /// Makes the row object for <see cref="NewRow"/>; typed tables make their typed row.
        /// </summary>
        protected virtual DMSDataRow NewRowFromBuilder(DMSDataRowBuilder builder)
        {
            return new DMSDataRow(builder);
        }

        #endregion
    }
}
