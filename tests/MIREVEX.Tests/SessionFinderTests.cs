using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using MIREVEX.BagOTricks;
using MIREVEX.BaseDAL;
using MIREVEX.BaseModule.RosterEntries;
using MIREVEX.Config.Properties;
using SessionFinderControl;
using Xunit;

namespace MIREVEX.Tests
{
    public class SessionFinderTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "SessionFinderTests_" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            try { Directory.Delete(_folder, true); } catch { }
        }

        private static FMColumn Row(string name, object startTime, FMColumn parent = null)
        {
            var row = new FMColumn
            {
                Name = name,
                Parent = parent,
                Selection = new Selection(parent == null ? 0 : 1, Guid.NewGuid(), name, parent == null ? Selection.StoredNodeType.Session : Selection.StoredNodeType.Study, name + ".ndx")
            };
            row.Add(new RosterEntryStorage { PrettyName = "Session/Study Name", RawValue = name });
            row.Add(new RosterEntryStorage { PrettyName = "Start Time", RawValue = startTime });
            return row;
        }

        private static IEnumerable<string> Sorted(IEnumerable<FMColumn> rows, ListSortDirection direction)
        {
            var list = new ArrayList(rows.ToList());
            list.Sort(new SessionFinderDataGridSorter(direction, "Start Time"));
            return list.Cast<FMColumn>().Select(c => c.Name);
        }

        [Fact]
        public void FoundSessionsSortByTheColumnWithTheirStudiesBelowThem()
        {
            FMColumn late = Row("Late", new DateTime(2024, 6, 3, 7, 0, 0));
            FMColumn early = Row("Early", new DateTime(2024, 6, 1, 7, 0, 0));
            var rows = new List<FMColumn>
            {
                late, Row("Late 1", new DateTime(2024, 6, 3, 7, 0, 0), late),
                Row("Undated", string.Empty),
                Row("Early 2", new DateTime(2024, 6, 1, 9, 0, 0), early), early, Row("Early 1", new DateTime(2024, 6, 1, 8, 0, 0), early)
            };

            // a session without a value comes first; studies follow their session in their own order
            Assert.Equal(new[] { "Undated", "Early", "Early 1", "Early 2", "Late", "Late 1" }, Sorted(rows, ListSortDirection.Ascending));
            Assert.Equal(new[] { "Late", "Late 1", "Early", "Early 2", "Early 1", "Undated" }, Sorted(rows, ListSortDirection.Descending));

            // sessions with equal values each keep their studies right below them
            FMColumn twinA = Row("A", late[1].RawValue), twinB = Row("B", late[1].RawValue);
            var twins = Sorted(new[] { twinA, twinB, Row("A 1", late[1].RawValue, twinA), Row("B 1", late[1].RawValue, twinB) }, ListSortDirection.Ascending);
            Assert.Contains(string.Concat(twins.Select(n => n[0])), new[] { "AABB", "BBAA" });
        }

        [Fact]
        public void BrowseFolderIsFoundSelectedAndRenamedInTheTree()
        {
            string site = Path.Combine(_folder, "Site A");
            string day = Path.Combine(site, "Day 1");
            Directory.CreateDirectory(day);
            Directory.CreateDirectory(Path.Combine(site, "Day 3"));
            StringCollection dataFolders = Settings.Default.DataFolderList;
            try
            {
                Settings.Default.DataFolderList = new StringCollection { _folder };
                var tree = new ConfiguredFolders();
                int told = 0;
                tree.PropertyChanged += (s, e) => told += e.PropertyName == "SelectedDirectories" ? 1 : 0;

                SelectableDirectory dayFolder = tree.Folders.Find(day);
                Assert.Equal(3, dayFolder.Level);
                Assert.Equal("Day 1", dayFolder.Name);
                dayFolder.IsSelected = true;
                Assert.Equal(1, told);
                Assert.Same(dayFolder, tree.SelectedFolders.Single());

                // renamed on the disk, the folder keeps its place in the tree and its selection
                SelectableDirectory siteFolder = tree.Folders.Find(site);
                Assert.True(siteFolder.RenameSubDirectory(day, "Day 2"));
                Assert.False(Directory.Exists(day));
                Assert.Equal(Path.Combine(site, "Day 2"), dayFolder.Path);
                Assert.Same(dayFolder, tree.SelectedFolders.Single());
                Assert.Equal(2, told);
                Assert.Equal(new[] { "Day 2", "Day 3" }, siteFolder.SubDirectories.Select(sd => sd.Name));
                Assert.Null(tree.Folders.Find(day));

                // a name that another folder has is refused
                Assert.False(siteFolder.RenameSubDirectory(dayFolder.Path, "Day 3"));
                Assert.True(Directory.Exists(Path.Combine(site, "Day 2")));
            }
            finally
            {
                Settings.Default.DataFolderList = dataFolders;
            }
        }
    }
}
