using System;
using System.Collections;
using System.Collections.Generic;

namespace MIREVEX.CommonClasses.DynamicListView
{
    /// <summary>
    /// Sorts the rows of a DataMatrix (as a list view shows them) by the values of one column; an empty value comes
    /// first in ascending order.
    /// </summary>
    public class DataMatrixRowColumnSorter : IComparer
    {
        private readonly int _column;
        private readonly bool _isAscending;

        public DataMatrixRowColumnSorter(int column, bool isAscending)
        {
            _column = column;
            _isAscending = isAscending;
        }

        public int Compare(object x, object y)
        {
            int result = Comparer<object>.Default.Compare(ValueOf(x), ValueOf(y));
            return _isAscending ? result : -result;
        }

        private object ValueOf(object row)
        {
            IList values = row as IList;
            if (values == null || _column >= values.Count || values[_column] is DBNull)
                return null;
            return values[_column];
        }
    }
}
