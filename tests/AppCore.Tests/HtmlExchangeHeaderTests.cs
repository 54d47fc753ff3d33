using WelmeLio.ApplicationCore.WPF.Windows;
using Xunit;

namespace AppCore.Tests
{
    public class HtmlExchangeHeaderTests
    {
        [Fact]
        public void EndFragmentWithoutStartFragmentGivesNoContent()
        {
            var headers = "<p>Hello</p><!--EndFragment-->".ExtractHTMLExchangeHeaders();

            Assert.False(headers.Contains("#Content#"));
        }
    }
}
