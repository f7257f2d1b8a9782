using System;
using System.IO;
using System.Text.RegularExpressions;
using MIREVEX.BaseDAL;
using MIREVEX.BaseModule;
using MIREVEX.Metadata;

namespace SessionFinderControl
{
    /// <summary>
    /// The file work of the session finder's file commands, apart from the control (which asks the user and the host).
    /// </summary>
    public static class SessionFiles
    {
        /// <summary>
        /// Renames a session file to <paramref name="name"/> (its extension kept), gives its session that name and
        /// rebuilds its folder's metadata. A name that another file has is refused (IOException), and so is one that
        /// the program's file-name rule refuses (ArgumentException), before anything is moved.
        /// </summary>
        public static void Rename(string file, string name)
        {
            if (!Regex.IsMatch(name, SystemLimits.FILENAME_REGEX))
                throw new ArgumentException("A name may not be empty, begin or end with a blank, or hold \\ / : * ? \" < > |.");
            string folder = Path.GetDirectoryName(file);
            string renamed = Path.Combine(folder, name + Path.GetExtension(file));
            File.Move(file, renamed);
            BaseModuleDAL.RenameSessionNameToMatchFileName(renamed);
            MetadataManager.RefreshDirectoryMetadata(folder, false);
        }
    }
}
