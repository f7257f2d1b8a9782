using System;

namespace DMS.DataTables
{
    /// <summary>
    /// A column of a <see cref="DMSDataTable"/>: its name, the type of its values and its position.
    /// </summary>
    public class DMSDataColumn
    {
        #region Constructors

        public DMSDataColumn()
        {
            ColumnName = string.Empty;
            DataType = typeof(string);
            DefaultValue = DBNull.Value;
            ColumnMapping = DMSMappingType.Element;
            Ordinal = -1;
        }

        public DMSDataColumn(string columnName, Type dataType)
            : this()
        {
            ColumnName = columnName;
            DataType = dataType;
        }

        /// <summary>
        /// Expression columns are not kept: the typed tables always pass null for the expression.
        /// </summary>
        public DMSDataColumn(string columnName, Type dataType, string expression, DMSMappingType mapping)
            : this(columnName, dataType)
        {
            ColumnMapping = mapping;
        }

        #endregion

        #region Public Members

        public string ColumnName { get; set; }

        public Type DataType { get; set; }

        public DMSMappingType ColumnMapping { get; set; }

        /// <summary>
        /// The value a new row holds in this column (DBNull unless set).
        /// </summary>
        public object DefaultValue { get; set; }

        /// <summary>
        /// The position of the column in its table; -1 while it belongs to none.
        /// </summary>
        public int Ordinal { get; internal set; }

        public DMSDataTable Table { get; internal set; }

        public override string ToString()
        {
            return ColumnName;
        }

        #endregion
    }
}
