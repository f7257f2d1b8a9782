using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MIREVEX.Controls
{
    /// <summary>
    /// Finds the files with given extensions in a folder and its sub-folders.
    /// </summary>
    public class FileSearch
    {
        public FileSearch()
        {
            SearchExtensions = new List<string>();
        }

        /// <summary>The extensions searched for, with their dot (e.g. ".png"); any case.</summary>
        public List<string> SearchExtensions { get; private set; }

        /// <summary>
        /// The files below <paramref name="directory"/> whose extension is one of SearchExtensions;
        /// folders that can't be read are skipped.
        /// </summary>
        public List<FileInfo> Search(string directory)
        {
            var found = new List<FileInfo>();
            var folders = new Stack<DirectoryInfo>();
            folders.Push(new DirectoryInfo(directory));
            while (folders.Count > 0)
            {
                DirectoryInfo folder = folders.Pop();
                try
                {
                    found.AddRange(folder.GetFiles().Where(f => SearchExtensions.Contains(f.Extension, StringComparer.OrdinalIgnoreCase)));
                    foreach (DirectoryInfo sub in folder.GetDirectories())
                        folders.Push(sub);
                }
                catch (Exception)
                {
                    // Unreadable or vanished folder: skip it.
                }
            }
            return found;
        }
    }
}
