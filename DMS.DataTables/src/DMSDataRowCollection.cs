using System.Collections;
using System.Collections.Generic;

namespace DMS.DataTables
{
    /// <summary>
    /// The rows of a <see cref="DMSDataTable"/> in the order they were added.
    /// </summary>
    public class DMSDataRowCollection : IEnumerable<DMSDataRow>
    {
        #region Private Members

        private readonly DMSDataTable _table;
        private readonly List<DMSDataRow> _rows = new List<DMSDataRow>();

        #endregion

        #region Constructors

        internal DMSDataRowCollection(DMSDataTable table)
        {
            _table = table;
        }

        #endregion

        #region Public Members

        public int Count
        {
            get { return _rows.Count; }
        }

        public DMSDataRow this[int index]
        {
            get { return _rows[index]; }
        }

        public void Add(DMSDataRow row)
        {
            _rows.Add(row);
        }

        /// <summary>
        /// Builds a row of the table's own row type (NewRow), fills it by column position from the
        /// values (null and DBNull are kept as DBNull) and adds it.
        /// </summary>
        public DMSDataRow Add(params object[] values)
        {
            DMSDataRow row = _table.NewRow();
            row.ItemArray = values;
            _rows.Add(row);
            return row;
        }

        public void Clear()
        {
            _rows.Clear();
        }

        public IEnumerator<DMSDataRow> GetEnumerator()
        {
            return _rows.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
