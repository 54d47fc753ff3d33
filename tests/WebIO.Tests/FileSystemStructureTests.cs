/*
 * Tests the in-memory directory model: comparing two trees, moving, re-adding and renaming
 * entries, nested queries and accept/reject filters. The private root subclass builds a tree
 * either from plain names with no storage or on a given device. Only the drive-root test reads a
 * real disk.
 */
using System;
using System.IO;
using System.Linq;
using WelmeLio.Core.IO.FileSystem.DeviceFilter;
using WelmeLio.Core.IO.FileSystem.DeviceStorage;
using WelmeLio.Core.IO.FileSystem.Interface;
using WelmeLio.Core.IO.FileSystem.Operation;
using WelmeLio.Core.IO.FileSystem.Structure;
using Xunit;

namespace WebIO.Tests
{
    public class FileSystemStructureTests
    {
        // DirectoryRoot is abstract; without storage a root changes only the in-memory model.
        private class TreeRoot : DirectoryRoot
        {
            public TreeRoot(params string[] astrFiles) : base("")
            {
                foreach (string strName in astrFiles)
                    Files.Add(new FileRecord { Name = strName });
            }

            public TreeRoot(string strPath, IDeviceStorage storage) : base(strPath, storage)
            {
            }
        }

        [Fact]
        public void CompareKeepsEntriesPastTheShorterSide()
        {
            var output = new TreeRoot();
            var comparer = new Comparer { RelationShip = Comparer.Difference.Different };

            // After a.txt matches, b.txt and c.txt have no partner on the shorter side and are
            // still expected in the output as different.
            comparer.Compare(output, new TreeRoot("a.txt", "b.txt", "c.txt"), new TreeRoot("a.txt"));

            Assert.Equal(new[] { "b.txt", "c.txt" }, output.Files.Select(f => f.Name).ToArray());
        }

        [Fact]
        public void CompareKeepsEntriesDifferingAtTheSamePlace()
        {
            var output = new TreeRoot();
            var comparer = new Comparer { RelationShip = Comparer.Difference.Different };

            // a.txt and d.txt match; b.txt and c.txt differ at the same place, and both are kept,
            // left side first.
            comparer.Compare(output, new TreeRoot("a.txt", "b.txt", "d.txt"), new TreeRoot("a.txt", "c.txt", "d.txt"));

            Assert.Equal(new[] { "b.txt", "c.txt" }, output.Files.Select(f => f.Name).ToArray());
        }

        [Fact]
        public void MoveRenameAndReAddKeepADirectoryAndItsChildren()
        {
            var root = new TreeRoot("a.txt", "b.txt");
            DirectoryRecord dirSource = root.CreateSubSirectory("src");
            DirectoryRecord dirDest = root.CreateSubSirectory("dst");
            dirSource.Files.Add(new FileRecord { Name = "f.txt" });

            // Moving src under dst must carry its child f.txt along.
            dirSource.Move(dirDest);
            Assert.Equal(new[] { "f.txt" }, ((DirectoryRecord)dirDest.Files["src"]).Files.Select(f => f.Name).ToArray());

            // Adding a plain record named dst with the directory attribute must keep the existing
            // dst record and its one child instead of replacing them.
            root.Files.Add(new FileRecord { Name = "dst", Attributes = FileAttributes.Directory });
            Assert.Same(dirDest, root.Files["dst"]);
            Assert.Equal(1, dirDest.Files.Count);

            // Renaming to a name already in the collection throws, and the order and contents stay
            // unchanged.
            Assert.Throws<ArgumentException>(() => root.Files["a.txt"].Name = "b.txt");
            Assert.Equal(new[] { "a.txt", "b.txt", "dst" }, root.Files.Select(f => f.Name).ToArray());
            // FileCount counts only the two files, while Files also holds the directory.
            Assert.Equal(2, root.Files.FileCount);
        }

        [Fact]
        public void MoveThroughADeviceKeepsTheDirectoryChildren()
        {
            // Offline storage routes the move through a device, which must keep the children just
            // as the storage-less move does.
            var root = new TreeRoot("", new DeviceOffline());
            DirectoryRecord dirSource = root.CreateSubSirectory("src");
            DirectoryRecord dirDest = root.CreateSubSirectory("dst");
            dirSource.Files.Add(new FileRecord { Name = "f.txt" });

            dirSource.Move(dirDest);

            Assert.Equal(new[] { "f.txt" }, ((DirectoryRecord)dirDest.Files["src"]).Files.Select(f => f.Name).ToArray());
        }

        [Fact]
        public void DriveRootListsItsEntries()
        {
            string strRoot = Path.GetPathRoot(Path.GetTempPath());

            // Direct storage lists the real drive root, so the count must match what the framework
            // reports for the same path.
            var root = new TreeRoot(strRoot, new DeviceDirect());

            Assert.Equal(Directory.GetFileSystemEntries(strRoot).Length, root.Files.Count);
        }

        [Fact]
        public void QueryInsideAnEnumerationOfTheSameQueryVisitsEveryEntry()
        {
            var root = new TreeRoot("f0.txt");
            root.CreateSubSirectory("d1").Files.Add(new FileRecord { Name = "f1.txt" });
            root.CreateSubSirectory("d2").Files.Add(new FileRecord { Name = "f2.txt" });
            var query = new DirectoryQuery(root);

            // A second query on the same object inside the enumeration must not disturb it; the
            // expected order visits each subdirectory and its contents before the root's own file.
            var names = query.AllNameMatches("*").Select(f => { query.FirstNameMatch("none"); return f.Name; }).ToArray();

            Assert.Equal(new[] { "d1", "f1.txt", "d2", "f2.txt", "f0.txt" }, names);
        }

        [Fact]
        public void RejectFiltersAloneAcceptOtherNames()
        {
            var filter = new FilterAcceptReject();
            filter.RejectFilter.Add("*.log");

            Assert.True(filter.TestFile("notes.txt"));
            Assert.False(filter.TestFile("run.log"));
        }
    }
}
