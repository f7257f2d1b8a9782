/*
 * Gives each query comparison a display symbol, and holds one query result: identifying and file
 * fields plus a list of stored roster entries. SortBy ranks the given field selections that share
 * the record's IsSession flag in the order they appear. It then reorders Data by those ranks
 * through a private comparer that keeps the ranking table.
 */
using System;
using System.Collections.Generic;

using MIREVEX.BaseModule.RosterEntries;
using MIREVEX.BaseDAL;

namespace MIREVEX.Metadata
{
    /// <summary>
    /// Enum of SQL query operations
    /// </summary>
    public enum QueryOperation
    {
        [CommonClasses.FieldDisplayName("=")]
        EQ = 0,

        [CommonClasses.FieldDisplayName("!=")]
        NE = 1,

        [CommonClasses.FieldDisplayName(">")]
        GT = 2,

        [CommonClasses.FieldDisplayName(">=")]
        GE = 3,

        [CommonClasses.FieldDisplayName("<")]
        LT = 4,

        [CommonClasses.FieldDisplayName("<=")]
        LE = 5,

        [CommonClasses.FieldDisplayName("In")]
        IN = 6,

        [CommonClasses.FieldDisplayName("Not in")]
        NotIN = 7,

        [CommonClasses.FieldDisplayName("Like")]
        Like = 8,

        [CommonClasses.FieldDisplayName("Not like")]
        NotLike = 9,
    }

    /// <summary>
    /// Summary record of important information
    /// </summary>
    public class QueryResultsRecord
    {
        public Guid ID = Guid.Empty;
        public MIREVEX.BaseDAL.NDXFileType FileType;
        public bool IsSession = true;
        public string Name = String.Empty;
        public string DeviceName = String.Empty;
        public string FamilyName = String.Empty;
        public string FileLocation = String.Empty;
        /// <summary>
        /// Starts at RosterManager.StartingRosterVersion, which is 1.
        /// </summary>
        public int RosterVersion = RosterManager.StartingRosterVersion;
        public List<RosterEntryStorage> Data = new List<RosterEntryStorage>();

        public QueryResultsRecord()
        {
        }

        /// <summary>
        /// Pre-fills Data with dataLength default entries; zero or a negative length leaves the
        /// list empty.
        /// </summary>
        public QueryResultsRecord(int dataLength)
        {
            for (int i = 0; i < dataLength; i++)
            {
                Data.Add(new RosterEntryStorage());
            }
        }

        /// <summary>
        /// Ranks are handed out in first-seen order and a repeated FullName keeps its first rank.
        /// For example, on a session record the selections A (session), B (not session), A, C
        /// (session) give A=0 and C=1. Every entry in Data must have a ranked FullName, or the
        /// comparer's dictionary lookup throws KeyNotFoundException.
        /// </summary>
        public void SortBy(FieldSelection[] resultsItems)
        {
            // Create a temporary lookup table for quick sorting
            Dictionary<string, int> ordering = new Dictionary<string, int>();
            int i = 0;
            foreach (FieldSelection fs in resultsItems)
            {
                if (IsSession == fs.IsSession)
                {
                    if (!ordering.ContainsKey(fs.FullName))
                    {
                        ordering.Add(fs.FullName, i);
                        i++;
                    }
                }
            }

            // Sort entries by the order of the results fields
            Data.Sort(new RosterEntryStorageSorter(ordering));
        }

        /// <summary>
        /// Internal comparer class for sorting entries for export or copy operations
        /// </summary>
        private class RosterEntryStorageSorter : IComparer<RosterEntryStorage>
        {
            private Dictionary<string, int> _ordering;

            public RosterEntryStorageSorter(Dictionary<string, int> ordering)
            {
                _ordering = ordering;
            }

            #region IComparer<RosterEntryStorage> Members

            /// <summary>
            /// Turns the difference of the two ranks into -1, 0 or 1; ranks 3 and 1 give 1. Equal
            /// ranks give 0, and List.Sort is not stable, so such entries may change places.
            /// </summary>
            public int Compare(RosterEntryStorage x, RosterEntryStorage y)
            {
                int ix = _ordering[x.FullName];
                int iy = _ordering[y.FullName];

                int compare = ix - iy;

                if (compare > 0)
                {
                    return 1;
                }
                else if (compare < 0)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }

            #endregion IComparer<RosterEntryStorage> Members
        }
    }
}
