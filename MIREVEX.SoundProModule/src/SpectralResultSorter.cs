/*
 * Orders spectral results by timestamp and then by FilterID, oldest first or newest first as
 * chosen in the constructor.
 */
using System;
using System.Collections.Generic;

namespace MIREVEX.SoundProModule
{
    public class SpectralResultSorter : IComparer<SpectralResults>
    {
        private bool _sortAscending = true;

        public SpectralResultSorter(bool sortAscending)
        {
            _sortAscending = sortAscending;
        }

        public int Compare(SpectralResults x, SpectralResults y)
        {
            int result = DateTime.Compare(x.Timestamp, y.Timestamp);
            if (result == 0)
            {
                int checkVal = x.FilterID - y.FilterID;
                result = checkVal > 0 ? 1 : checkVal < 0 ? -1 : 0;
            }
            // Descending negates the whole result, so filters within one timestamp also run in
            // descending order, unlike SpectralResults.CompareTo, which keeps filters ascending.
            if (!_sortAscending)
            {
                result = -result;
            }
            return result;
        }
    }
}
