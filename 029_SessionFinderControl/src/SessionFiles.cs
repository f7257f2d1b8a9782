using System.IO;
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
        /// rebuilds its folder's metadata. A name that another file has is refused (IOException).
        /// </summary>
        public static void Rename(string file, string name)
        {
            string folder = Path.GetDirectoryName(file);
            string renamed = Path.Combine(folder, name + Path.GetExtension(file));
            File.Move(file, renamed);
            BaseModuleDAL.RenameSessionNameToMatchFileName(renamed);
            MetadataManager.RefreshDirectoryMetadata(folder, false);
        }
    }
}
