using System;
using System.IO;
using System.Linq;
using WelmeLio.Core.IO.Bulk;
using Xunit;

namespace WebIO.Tests
{
    public class DirectoryIteratorTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "WebIOTests_" + Guid.NewGuid().ToString("N"));

        public DirectoryIteratorTests()
        {
            Directory.CreateDirectory(Path.Combine(_root, "sub", "deeper"));
            foreach (var name in new[] { "a.htm", "b.html", "c.txt", Path.Combine("sub", "d.htm"), Path.Combine("sub", "e.doc"), Path.Combine("sub", "deeper", "f.html") })
                File.WriteAllText(Path.Combine(_root, name), "x");
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }

        [Fact]
        public void PatternMatchesTopFolderOnlyOrEverySubFolder()
        {
            var iterator = new DirectoryIterator();

            var top = iterator.Execute(_root, DirectoryIterator.FileType.Everything, "*.htm*", false).Select(e => Path.GetFileName(e.Name)).OrderBy(n => n).ToArray();
            Assert.Equal(new[] { "a.htm", "b.html" }, top);

            var all = iterator.Execute(_root, DirectoryIterator.FileType.Everything, "*.htm*", true).Select(e => e.Name).ToArray();
            Assert.Equal(new[] { "a.htm", "b.html", "d.htm", "f.html" }, all.Select(Path.GetFileName).OrderBy(n => n).ToArray());
            Assert.All(all, name => Assert.True(File.Exists(name), name));
        }
    }
}
