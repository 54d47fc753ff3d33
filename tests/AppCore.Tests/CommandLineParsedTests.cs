using WelmeLio.ApplicationCore.Boot.Local;
using Xunit;

namespace AppCore.Tests
{
    public class CommandLineParsedTests
    {
        [Fact]
        public void SplitsEntriesFromOptions()
        {
            var commandLine = new CommandLineParsed(new[] { "C:\\Source Pages", "C:\\Clean", "/O:pt", "/c:My Cleaner", "/S:Yes", "/?" });

            Assert.Equal(new[] { "C:\\Source Pages", "C:\\Clean" }, commandLine.Entries);
            Assert.Equal(4, commandLine.OptionCount);
            Assert.True(commandLine.HasOption("s"));
            Assert.True(commandLine.HasOption("?"));
            Assert.False(commandLine.HasOption("N"));
            Assert.Equal("My Cleaner", commandLine.GetOptionValue("C"));
            Assert.Equal("pt", commandLine.GetOptionValue("O"));
            Assert.Equal(string.Empty, commandLine.GetOptionValue("N"));
        }
    }
}
