using System.Collections.Generic;
using MIREVEX.BaseDAL;
using MIREVEX.BaseModule.RosterEntries;

namespace SessionFinderControl
{
    /// <summary>
    /// One row of the session finder's results: a session or study found by the metadata search, its
    /// file, family and device, and its roster values (one entry per results column, in the roster's order).
    /// </summary>
    public class FMColumn : List<RosterEntryStorage>
    {
        public string Name { get; set; }

        public string FileLocation { get; set; }

        public string FamilyName { get; set; }

        public string DeviceName { get; set; }

        public NDXFileType FileType { get; set; }

        public int RosterVersion { get; set; }

        /// <summary>
        /// The session row of a study row; null for a session.
        /// </summary>
        public FMColumn Parent { get; set; }

        public bool IsExpanded { get; set; }

        /// <summary>
        /// The session or study that the row stands for, with the studies of a session as its children.
        /// </summary>
        public Selection Selection { get; set; }

        public bool IsStudy
        {
            get { return Selection != null && Selection.IsStudy; }
        }
    }
}
