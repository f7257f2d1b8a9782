namespace MIREVEX.CommonClasses.DynamicListView
{
    /// <summary>
    /// One column of a <see cref="DataMatrix"/>: its header name, how its values are formatted and how it is laid out
    /// by the views and exports.
    /// </summary>
    public class MatrixColumn
    {
        #region Enumerations

        /// <summary>
        /// The horizontal alignment of a column's header and values.
        /// </summary>
        public enum ColumnAlignment
        {
            Left,
            Center,
            Right
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The header text of the column.
        /// </summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// A longer description of the column (e.g. for a tooltip).
        /// </summary>
        public string Description { get; set; } = string.Empty;

        /// <summary>
        /// The composite format applied to each value of the column, e.g. "{0:0.0}".
        /// </summary>
        public string StringFormat { get; set; } = "{0}";

        /// <summary>
        /// The width of the column in pixels; 0 lets the view choose.
        /// </summary>
        public int DisplayWidth { get; set; }

        public ColumnAlignment Alignment { get; set; } = ColumnAlignment.Left;

        #endregion
    }
}
