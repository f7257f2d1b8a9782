using System;
using System.Collections.Generic;
using System.Text;

namespace MIREVEX.CommonClasses.DynamicListView
{
    /// <summary>
    /// A table of values: a list of columns and a list of rows, each row holding one value per column.
    /// Panels fill it for their list views, the exports and the reports.
    /// </summary>
    public class DataMatrix
    {
        #region Public Properties

        public List<MatrixColumn> Columns { get; } = new List<MatrixColumn>();

        public List<List<object>> Rows { get; } = new List<List<object>>();

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds a column with the given header name.
        /// </summary>
        /// <returns>The index of the new column.</returns>
        public int AddColumn(string name)
        {
            return AddColumn(name, string.Empty);
        }

        /// <summary>
        /// Adds a column with the given header name and description.
        /// </summary>
        /// <returns>The index of the new column.</returns>
        public int AddColumn(string name, string description)
        {
            Columns.Add(new MatrixColumn { Name = name, Description = description });
            return Columns.Count - 1;
        }

        /// <summary>
        /// The table as text: the header line, then one line a row, the values formatted by their column and
        /// separated by tabs (the form the clipboard takes).
        /// </summary>
        public override string ToString()
        {
            StringBuilder text = new StringBuilder();
            List<string> cells = new List<string>();
            foreach (MatrixColumn column in Columns)
            {
                cells.Add(column.Name);
            }
            text.AppendLine(String.Join("\t", cells.ToArray()));

            foreach (List<object> row in Rows)
            {
                cells.Clear();
                for (int i = 0; i < Columns.Count && i < row.Count; i++)
                {
                    cells.Add(String.Format(Columns[i].StringFormat, row[i]));
                }
                text.AppendLine(String.Join("\t", cells.ToArray()));
            }
            return text.ToString();
        }

        #endregion
    }
}
