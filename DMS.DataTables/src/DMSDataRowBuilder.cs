namespace DMS.DataTables
{
    /// <summary>
    /// What a new row is built from: the table it belongs to and its values, one per column.
    /// Made by <see cref="DMSDataTable.NewRow"/> and handed to the table's NewRowFromBuilder.
    /// </summary>
    public sealed class DMSDataRowBuilder
    {
        #region Internal Members

        internal DMSDataRowBuilder(DMSDataTable table, object[] data)
        {
            Table = table;
            Data = data;
        }

        internal DMSDataTable Table { get; private set; }

        internal object[] Data { get; private set; }

        #endregion
    }
}
