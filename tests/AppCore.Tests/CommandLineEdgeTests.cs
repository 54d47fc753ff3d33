/*
 * Tests for the two command-line parsers, CommandLineParsed and CmdLineParsed. Each case builds a
 * parser from an argument array and checks which arguments become named options and which become
 * plain entries. Options are arguments that start with a slash, with a name before the first colon
 * and a value after it. The cases cover repeated and differently cased names, empty values,
 * quotes, carets and slashes inside values, and typed lookups that fall back to a default.
 */
using WelmeLio.ApplicationCore.Boot.Local;
using Xunit;

namespace AppCore.Tests
{
    public class CommandLineEdgeTests
    {
        [Fact]
        public void RepeatedOptionKeepsLastValueAndNamesIgnoreCase()
        {
            // "/n" and "/N" count as one option, so the count is 2 with "/o". The later value
            // wins, and lookups match either case.
            var commandLine = new CommandLineParsed(new[] { "/n:first", "/N:second", "/o:P" });

            Assert.Equal(2, commandLine.OptionCount);
            Assert.Equal("second", commandLine.GetOptionValue("n"));
            Assert.Equal("P", commandLine.GetOptionValue("O"));
        }

        [Fact]
        public void CmdLineParsedRepeatedOptionKeepsLastValue()
        {
            // CmdLineParsed follows the same rule: the later "/A:2" replaces "/a:1".
            Assert.Equal("2", new CmdLineParsed(new[] { "/a:1", "/A:2" }).GetOptionValue("a"));
        }

        /// <summary>
        /// A bare name, a colon with nothing after it, and a colon with empty quotes all give a
        /// present option whose value is empty. None of them shows up among the entries.
        /// </summary>
        [Theory]
        [InlineData("/S")]
        [InlineData("/S:")]
        [InlineData("/S:\"\"")]
        public void OptionWithoutValueIsStillPresent(string arg)
        {
            var commandLine = new CommandLineParsed(new[] { "job.dsjob", arg });

            Assert.True(commandLine.HasOption("S"));
            Assert.Equal(string.Empty, commandLine.GetOptionValue("S"));
            Assert.Equal(new[] { "job.dsjob" }, commandLine.Entries);
        }

        [Fact]
        public void CaretIsDroppedQuotesAreStrippedAndValuesKeepSlashes()
        {
            // The lone caret is dropped and the quotes around the path are removed. "/D:C:/out/x"
            // splits only at its first colon, so the value keeps "C:/out/x". "Name=Jo" stays a
            // plain entry.
            var commandLine = new CommandLineParsed(new[] { "^", "\"C:\\My Jobs\\a.dsjob\"", "/D:C:/out/x", "/T:\"a b\"", "Name=Jo" });

            Assert.Equal(new[] { "C:\\My Jobs\\a.dsjob", "Name=Jo" }, commandLine.Entries);
            Assert.Equal("C:/out/x", commandLine.GetOptionValue("D"));
            Assert.Equal("a b", commandLine.GetOptionValue("t"));
        }

        [Fact]
        public void EntryHoldingSlashesStaysOneEntry()
        {
            // A slash that is not the first character does not start an option.
            var commandLine = new CommandLineParsed(new[] { "Source/news", "/S:Yes" });

            Assert.Equal(new[] { "Source/news" }, commandLine.Entries);
            Assert.Equal(1, commandLine.OptionCount);
        }

        /// <summary>
        /// The typed lookup parses "12" to 12. It returns the default 3 when the value is not a
        /// number ("abc") and when the option is absent ("/X" is a different name).
        /// </summary>
        [Theory]
        [InlineData("/R:12", 12)]
        [InlineData("/R:abc", 3)]
        [InlineData("/X:12", 3)]
        public void TypedOptionValueFallsBackToDefault(string arg, int expected)
        {
            Assert.Equal(expected, new CommandLineParsed(new[] { arg }).GetOptionValue("R", 3));
        }
    }
}
