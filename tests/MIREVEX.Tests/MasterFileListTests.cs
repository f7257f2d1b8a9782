/*
 * Checks that MasterFileListSingleton treats an added file, its folder and each folder above it as
 * in use, a sibling folder as not in use, and drops the file and its folder once it is removed.
 */
using System.IO;
using MIREVEX.MasterFileList;
using Xunit;

namespace MIREVEX.Tests
{
    public class MasterFileListTests
    {
        [Fact]
        public void OpenFileAndTheFoldersAboveItAreInUseUntilRemoved()
        {
            string root = Path.Combine(Path.GetTempPath(), "MasterFileListTests");
            string folder = Path.Combine(root, "Site A");
            string file = Path.Combine(folder, "Session1.ndx");
            // The list is a process-wide singleton, so the file is removed in finally to leave it
            // as other tests expect; the test never creates these paths on disk.
            var list = MasterFileListSingleton.Instance;

            list.Add(file);
            try
            {
                Assert.True(list.IsFileInUse(file));
                Assert.True(list.IsFolderInUse(folder));
                Assert.True(list.IsFolderInUse(root));
                Assert.False(list.IsFolderInUse(Path.Combine(root, "Site B")));
            }
            finally
            {
                list.Remove(file);
            }

            Assert.False(list.IsFileInUse(file));
            Assert.False(list.IsFolderInUse(folder));
        }
    }
}
