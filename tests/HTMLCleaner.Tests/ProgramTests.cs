/*
 * Runs the command-line cleaner as a child process against a temporary source tree, then checks
 * its console output and the files it writes. The constructor builds a source folder with one page
 * at the top and one in a sub folder, and Dispose removes the whole temporary root. RunFrom builds
 * the exe path, the quoted source and destination and the options, points XDG_CONFIG_HOME into the
 * root, and returns what the process printed. Tests that need a cleaner run the program once so it
 * makes its Cleaners folder, then write a cleaner file there and run it again.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace HTMLCleaner.Tests
{
    /// <summary>
    /// Runs HTMLCleaner.Command.exe (its Main) in a child process, as a user starts it, with the
    /// user's configuration folder moved into a temporary folder.
    /// </summary>
    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// A new Guid for each test instance keeps separate runs from sharing folders.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "htmlcleaner-" + Guid.NewGuid().ToString("N"));
        private readonly string _source;
        private readonly string _dest;

        public ProgramTests()
        {
            _source = Path.Combine(_root, "source");
            _dest = Path.Combine(_root, "dest");
            Directory.CreateDirectory(Path.Combine(_source, "sub"));
            // The top page carries a style attribute and a script, the two things the test cleaner
            // is set to remove.
            File.WriteAllText(Path.Combine(_source, "index.htm"), "<html><body><h1>Top</h1><p style=\"x\">Top page</p><script>bad()</script></body></html>");
            File.WriteAllText(Path.Combine(_source, "sub", "page.html"), "<html><body><h1>Sub</h1><p>Sub page</p></body></html>");
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }

        /// <summary>
        /// The command line reads '/' as the start of an option, so paths go in double quotes.
        /// </summary>
        private string Run(params string[] args)
        {
            return RunFrom(_source, args);
        }

        private string RunFrom(string source, params string[] args)
        {
            // The exe is looked for beside the test assembly.
            var exe = Path.Combine(Path.GetDirectoryName(typeof(ProgramTests).Assembly.Location), "HTMLCleaner.Command.exe");
            var arguments = string.Join(" ", new[] { Quote(source), Quote(_dest) }.Concat(args));
            // Under Mono the exe is not started directly; mono is started instead, with the quoted
            // exe path as its first argument.
            var mono = Type.GetType("Mono.Runtime") != null;
            var startInfo = new ProcessStartInfo(mono ? "mono" : exe, mono ? "\"" + exe + "\" " + arguments : arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = _root
            };
            // Only the child's environment gets this value; the tests then look for the Cleaners
            // folder under _root/config.
            startInfo.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(_root, "config");
            using (var process = Process.Start(startInfo))
            {
                // Standard output is read to the end before WaitForExit, because waiting first
                // could block once the child fills the redirected pipe.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        private static string Quote(string path)
        {
            // The outer quotes group the argument, and each inner \" reaches the program as a
            // literal quote character, so a path such as /tmp/x arrives as "/tmp/x" with its
            // quotes.
            return "\"\\\"" + path + "\\\"\"";
        }

        [Fact]
        public void MainWritesTheThreeOutputsOfEveryPage()
        {
            // /C:test names a cleaner that does not exist yet; /F:Suffix with /N:_x turns
            // index.htm into index_x.htm.
            string[] args = { "/S:Yes", "/O:PCT", "/C:test", "/F:Suffix", "/N:_x" };

            // The first run finds no cleaner, and makes the Cleaners folder where it looks.
            Assert.Contains("Cleaner 'test' not found", Run(args));
            // Single() fails if the first run made no Cleaners folder, or made more than one.
            var cleaners = Directory.GetDirectories(Path.Combine(_root, "config"), "Cleaners", SearchOption.AllDirectories).Single();
            // This cleaner removes script elements and strips style attributes from every element.
            File.WriteAllText(Path.Combine(cleaners, "test.cleaner"), "{ \"ElementRules\": [ { \"Tags\": \"script\", \"Action\": \"RemoveElement\" }, { \"Tags\": \"*\", \"RemoveAttributes\": \"style\" } ] }");

            // Two of two counts both the top page and the page in sub, since /S:Yes is given.
            Assert.Contains("Complete - 2 of 2 files processed", Run(args));

            var cleaned = File.ReadAllText(Path.Combine(_dest, "index_x.htm"));
            Assert.Contains("Top page", cleaned);
            Assert.DoesNotContain("bad()", cleaned);
            Assert.DoesNotContain("style=", cleaned);
            // Each page gives three files, all with the suffix: the cleaned page, a -content.htm
            // file and a -text.txt file.
            Assert.Contains("Top page", File.ReadAllText(Path.Combine(_dest, "index_x-content.htm")));
            Assert.Contains("Top page", File.ReadAllText(Path.Combine(_dest, "index_x-text.txt")));
            Assert.True(File.Exists(Path.Combine(_dest, "sub", "page_x.htm")));
            Assert.True(File.Exists(Path.Combine(_dest, "sub", "page_x-content.htm")));
            Assert.Contains("Sub page", File.ReadAllText(Path.Combine(_dest, "sub", "page_x-text.txt")));
        }

        [Fact]
        public void PrefixNamingAndNoSubFolders()
        {
            // With /S:No only index.htm is counted, and /O:T writes only the text file.
            Assert.Contains("Complete - 1 of 1 files processed", Run("/S:No", "/O:T", "/F:Prefix", "/N:clean_"));

            Assert.True(File.Exists(Path.Combine(_dest, "clean_index-text.txt")));
            // With subfolders off, no sub folder is created in the destination.
            Assert.False(Directory.Exists(Path.Combine(_dest, "sub")));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SourceNamingKeepsTheName(bool sourceEndsWithSeparator)
        {
            // Both forms of the source path must give the same layout of files; /N is given, but
            // Source naming keeps the original names.
            RunFrom(sourceEndsWithSeparator ? _source + Path.DirectorySeparatorChar : _source, "/S:Yes", "/O:T", "/F:Source", "/N:ignored");

            Assert.True(File.Exists(Path.Combine(_dest, "index-text.txt")));
            Assert.True(File.Exists(Path.Combine(_dest, "sub", "page-text.txt")));
        }

        [Fact]
        public void UnreadableCleanerStopsTheRunBeforeAnyOutput()
        {
            string[] args = { "/S:Yes", "/O:PT", "/C:broken", "/F:Source" };
            // This first run only creates the Cleaners folder; its output is not checked.
            Run(args);
            var cleaners = Directory.GetDirectories(Path.Combine(_root, "config"), "Cleaners", SearchOption.AllDirectories).Single();
            File.WriteAllText(Path.Combine(cleaners, "broken.cleaner"), "not a cleaner");

            var output = Run(args);

            Assert.Contains("Opening Cleaner", output);
            Assert.DoesNotContain("Complete", output);
            // No destination folder is made when the cleaner cannot be read.
            Assert.False(Directory.Exists(_dest));
        }

        [Fact]
        public void WrongStartsPrintTheirMessage()
        {
            Assert.Contains("usage:", Run("/?"));
            Assert.Contains("No output options specified", Run("/O:X"));
            // Deleting the source makes the next run fail on the missing folder.
            Directory.Delete(_source, true);
            Assert.Contains("' not found", Run("/O:T"));
        }
    }
}
