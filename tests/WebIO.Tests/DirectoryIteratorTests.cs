/*
 * Tests listing files and folders by wildcard pattern, at the top level or through every sub
 * folder. The constructor builds a tree under a unique temporary root, and Dispose deletes it. Its
 * files are chosen to tell the patterns apart: an upper-case name, repeated letters, a name with
 * two dots and one without an extension. Execute yields entries whose Name is a path, so the tests
 * compare only the file name part.
 */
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
            foreach (var name in new[] { "a.htm", "b.html", "c.txt", Path.Combine("sub", "d.htm"), Path.Combine("sub", "e.doc"), Path.Combine("sub", "deeper", "f.html"), "X.HTM", "aab.txt", "abab.txt", "report.final.doc", "readme" })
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

            // Without recursion only the three top-level matches come back: "*.htm*" takes both
            // .htm and .html, and X.HTM shows that the match ignores case.
            var top = iterator.Execute(_root, DirectoryIterator.FileType.Everything, "*.htm*", false).Select(e => Path.GetFileName(e.Name)).OrderBy(n => n).ToArray();
            Assert.Equal(new[] { "a.htm", "b.html", "X.HTM" }, top);

            var all = iterator.Execute(_root, DirectoryIterator.FileType.Everything, "*.htm*", true).Select(e => e.Name).ToArray();
            Assert.Equal(new[] { "a.htm", "b.html", "d.htm", "f.html", "X.HTM" }, all.Select(Path.GetFileName).OrderBy(n => n).ToArray());
            // Every returned Name must be an existing path, not a bare file name.
            Assert.All(all, name => Assert.True(File.Exists(name), name));
        }

        /// <summary>
        /// Names are sorted ordinally, so "X.HTM" comes before the lower-case names. "*.htm" misses
        /// b.html, so a pattern must match the whole name, and "?" stands for exactly one
        /// character. "*b*b.txt" needs two b's, so it skips aab.txt. An empty pattern lists every
        /// top-level file, with FileType.File leaving out the sub folder.
        /// </summary>
        [Theory]
        [InlineData("*.htm", "X.HTM|a.htm")]
        [InlineData("?.htm?", "b.html")]
        [InlineData("a*b.txt", "aab.txt|abab.txt")]
        [InlineData("*ab*.txt", "aab.txt|abab.txt")]
        [InlineData("re*.doc", "report.final.doc")]
        [InlineData("*.final.*", "report.final.doc")]
        [InlineData("*b*b.txt", "abab.txt")]
        [InlineData("readme", "readme")]
        [InlineData("*e", "readme")]
        [InlineData("", "X.HTM|a.htm|aab.txt|abab.txt|b.html|c.txt|readme|report.final.doc")]
        public void WildcardPatternsMatchWholeNamesIgnoringCase(string pattern, string expected)
        {
            var names = new DirectoryIterator().Execute(_root, DirectoryIterator.FileType.File, pattern, false).Select(e => Path.GetFileName(e.Name)).OrderBy(n => n, StringComparer.Ordinal);

            Assert.Equal(expected, string.Join("|", names));
        }

        [Fact]
        public void DirectoryTypeListsMatchingFoldersOnly()
        {
            var iterator = new DirectoryIterator();

            var dirs = iterator.Execute(_root, DirectoryIterator.FileType.Directory, "*", true).ToArray();
            // FileType.Directory gives folders only, found at every depth.
            Assert.All(dirs, e => Assert.True(e.IsDirectory));
            Assert.Equal(new[] { "deeper", "sub" }, dirs.Select(e => Path.GetFileName(e.Name)).OrderBy(n => n).ToArray());
            // Everything with "s*" finds only the sub folder, since no file name starts with s.
            Assert.Equal(new[] { "sub" }, iterator.Execute(_root, DirectoryIterator.FileType.Everything, "s*", true).Select(e => Path.GetFileName(e.Name)).ToArray());
        }
    }
}
