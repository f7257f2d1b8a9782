/*
 * Orders grid rows by one named column while keeping each study directly beneath its session. A
 * parent always comes before its own child. Siblings compare by their own values, while rows from
 * different sessions compare by their sessions' values, so a study follows its session's position.
 * Null or empty values sort lowest, and ties between different sessions fall back to Selection.ID
 * so that each group stays together.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using MIREVEX.CommonClasses;

namespace SessionFinderControl
{
    public class SessionFinderDataGridSorter : IComparer
    {
        ListSortDirection _direction;
        string _columnName;

        public SessionFinderDataGridSorter(ListSortDirection direction, string columnName)
        {
            _direction = direction;
            _columnName = columnName;
        }

        int IComparer.Compare(Object x, Object y)
        {
            FMColumn col1 = (FMColumn)x;
            FMColumn col2 = (FMColumn)y;
            int result = 0;

            // These early returns happen before the descending flip, so a parent stays ahead of
            // its child in either sort direction.
            if (col1.Parent == col2) // parent should be first
            {
                return 1;
            }

            if (col1 == col2.Parent) // parent should be first
            {
                return -1;
            }

            if (col1 == col2)
            {
                return 0;
            }


            object val1;
            object val2;

            if (col1.Parent != null && col2.Parent != null && col1.Parent == col2.Parent)
            {
                val1 = FindColumnValue(col1, _columnName);
                val2 = FindColumnValue(col2, _columnName);
            }
            else
            {
                // A top-level row is its own parent. Example: a study of session B compared with
                // session A uses B's value against A's, so an ascending sort by name places the
                // study after A, inside B's group.
                var parentCol1 = FindParent(col1);
                var parentCol2 = FindParent(col2);

                val1 = FindColumnValue(parentCol1, _columnName); // value for session/folder
                val2 = FindColumnValue(parentCol2, _columnName); // value for session/folder
            }


            var str1 = val1 as string;
            var str2 = val2 as string;

            // Null or empty-string values rank below any other value, and two of them count as
            // equal.
            if ((val1 == null || (str1 != null && str1 == String.Empty)) && (val2 == null || (str2 != null && str2 == String.Empty)))
            {
                result = 0;
            }
            else if (val1 == null || (str1 != null && str1 == String.Empty)) // null or invalid object type for sort
            {
                result = -1;
            }
            else if (val2 == null || (str2 != null && str2 == String.Empty)) // null or invalid object type for sort
            {
                result = 1;
            }
            else
            {
                result = ObjectComparer.Compare(val1, val2);
            }

            // Without this tie-break, rows from two sessions with equal values could interleave.
            if (result == 0 && FindParent(col1) != FindParent(col2)) // equal sessions/folders: keep the rows of each together
            {
                result = FindParent(col1).Selection.ID.CompareTo(FindParent(col2).Selection.ID);
            }

            if (_direction == ListSortDirection.Descending)
            {
                result = -result;
            }

            return result;
        }

        FMColumn FindParent(FMColumn childCol)
        {
            var retVal = childCol.Parent == null ? childCol : childCol.Parent;
            return retVal;
        }

        /// <summary>
        /// Matches FullName case-insensitively and takes the first hit. Returns null when the row
        /// has no such column, so that row sorts lowest.
        /// </summary>
        object FindColumnValue(FMColumn col, string columnName)
        {
            object retVal = null;
            for (int index = 0; index < col.Count; index++)
            {
                if (String.Compare(col[index].FullName, columnName, true) == 0)
                {
                    retVal = col[index].RawValue;
                    break;
                }
            }
            
            return retVal;
        }
    }
}
