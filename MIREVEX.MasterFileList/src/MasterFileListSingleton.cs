/*
 * Keeps one process-wide list of file paths behind a single lock, so callers can record, release
 * and query which files are in use. Add and Remove change the list, and IsFileInUse matches one
 * path exactly. IsFolderInUse checks whether a folder is, or holds, the directory of any listed
 * file. Files returns a copied array, so callers can enumerate it without holding the lock.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using MIREVEX.CommonClasses;
using Infralution.Localization.Wpf;

namespace MIREVEX.MasterFileList
{
    public class MasterFileListSingleton
    {
        #region Singleton Regions

        /// <summary>
        /// Every member locks on this one constant string, so reads and writes of the list and the
        /// lazy creation of the instance all wait on the same lock.
        /// </summary>
        private const string SyncRoot = "SyncRoot";

        private static MasterFileListSingleton _instance;

        public static MasterFileListSingleton Instance
        {
            get
            {
                // Checking for null inside the lock keeps two threads from each creating an
                // instance.
                lock (SyncRoot)
                {
                    if (_instance == null)
                    {
                        _instance = new MasterFileListSingleton();
                    }
                }
                return _instance;
            }
        }

        private MasterFileListSingleton()
        {
        }

        #endregion

        private readonly StringCollection _masterFileList = new StringCollection();
        public IEnumerable<string> Files
        {
            get
            {
                string[] files;
                lock (SyncRoot)
                {
                    // Copying inside the lock gives a snapshot, so later Add or Remove calls do
                    // not change an array already returned.
                    files = new string[_masterFileList.Count];
                    _masterFileList.CopyTo(files, 0);
                }
                return files;
            }
        }

        public int Add(string filepath)
        {
            int count;
            lock (SyncRoot)
            {
                // StringCollection.Add returns the zero-based index of the new entry, not a count,
                // and a duplicate path is added again.
                count = _masterFileList.Add(filepath);
            }
            return count;
        }

        public bool IsFileInUse(string filepath)
        {
            bool contains;
            lock (SyncRoot)
            {
                // This match is on the exact stored string and is case-sensitive.
                contains = _masterFileList.Contains(filepath);
            }
            return contains;
        }

        public bool IsFolderInUse(string folder)
        {
            var isFolderInUse = false;

            lock(SyncRoot)
            {
                // Distinct directories are gathered first so each one is compared only once.
                var folderCollection = new StringCollection();
                foreach (var f in _masterFileList)
                {
                    var fileinfo = new FileInfo(f);
                    if (!folderCollection.Contains(fileinfo.DirectoryName))
                    {
                        folderCollection.Add(fileinfo.DirectoryName);
                    }
                }
                foreach (var f in  folderCollection)
                {
                    if (IsSameFolderOrADescendent(folder, f))
                    {
                        isFolderInUse = true;
                        break;
                    }
                }
            }

            return isFolderInUse;
        }

        public void Remove(string filepath)
        {
            lock (SyncRoot)
            {
                // Only the first matching entry is removed, and a path that is not in the list is
                // ignored.
                _masterFileList.Remove(filepath);
            }
        }

        private static bool IsSameFolderOrADescendent(string folderOfInterest, string testDescendentFolder)
        {
            bool isSameFolderOrADescendent;
            var folder = new DirectoryInfo(folderOfInterest);
            var testFolder = new DirectoryInfo(testDescendentFolder);

            // Note: Using String.Compare to ignore the case
            if (string.Compare(testFolder.FullName, folder.FullName, true, CultureManager.UICulture) == 0)
            {
                isSameFolderOrADescendent = true;
            }
            else
            {
                // For a folderOfInterest of C:\Data and a file directory of C:\Data\Sub, the names
                // differ, so the result comes from IsAncestorOf.
                isSameFolderOrADescendent = folder.IsAncestorOf(testFolder);
            }

            return isSameFolderOrADescendent;
        }
    }
}
