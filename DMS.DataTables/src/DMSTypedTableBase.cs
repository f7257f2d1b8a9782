using System.Collections;
using System.Collections.Generic;

namespace DMS.DataTables
{
    /// <summary>
    /// Base of the typed tables: a table whose rows are of type TRow and can be enumerated as
    /// such (for LINQ over the typed table).
    /// </summary>
    public abstract class DMSTypedTableBase<TRow> : DMSDataTable, IEnumerable<TRow>
        where TRow : DMSDataRow
    {
        #region Public Members

        public IEnumerator<TRow> GetEnumerator()
        {
            foreach (DMSDataRow row in Rows)
            {
                yield return (TRow)row;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
