using System;
using System.IO;

namespace MIREVEX.CommonClasses
{
    public static class DirectoryInfoExtensions
    {
        /// <summary>
        /// True when <paramref name="descendant"/> lies somewhere below <paramref name="ancestor"/>
        /// (not the same folder). Folder names are compared without regard to case.
        /// </summary>
        public static bool IsAncestorOf(this DirectoryInfo ancestor, DirectoryInfo descendant)
        {
            string ancestorPath = ancestor.FullName.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            for (DirectoryInfo parent = descendant.Parent; parent != null; parent = parent.Parent)
            {
                string parentPath = parent.FullName.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                if (String.Compare(parentPath, ancestorPath, StringComparison.OrdinalIgnoreCase) == 0)
                    return true;
            }
            return false;
        }
    }
}
