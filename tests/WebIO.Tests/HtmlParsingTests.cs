/*
 * Checks how the HTML parser mends malformed markup, then covers MarkDown conversion and editing,
 * HTML and URL text decoding, and the tag stack of the plain-text parser. RoundTrip runs the same
 * parse, iterate and format steps as the document tests and returns the written text.
 */
using System.IO;
using WelmeLio.Core.Text.Format.MarkDown.Editing;
using WelmeLio.Core.Text.Format.MarkDown.Editing.Constant;
using WelmeLio.Core.Text.Format.Shared;
using WelmeLio.Core.WEB.Markup.HTML.Common;
using WelmeLio.Core.WEB.Markup.HTML.Document;
using WelmeLio.Core.WEB.Markup.HTML.Document.Navigation;
using WelmeLio.Core.WEB.Markup.HTML.Formatting;
using WelmeLio.Core.WEB.Markup.HTML.Parsing;
using Xunit;

namespace WebIO.Tests
{
    public class HtmlParsingTests
    {
        private static string RoundTrip(string page)
        {
            var document = new HTMLDocument();
            new HTMLParser().ProcessSource(page, new HTMLDocumentBuilder(document));
            var iterator = new HTMLNodeIterator(document);
            var formatter = new HTMLFormatter();
            var output = new StringWriter();
            formatter.SetTarget(output);
            formatter.OnBegin(iterator);
            iterator.PumpProcessor(formatter, () => true);
            formatter.OnEnd(iterator);
            return output.ToString();
        }

        /// <summary>
        /// Cases in order: misnested b and i close inner first, with y moved out; a stray end tag
        /// is dropped; unclosed li, div and body are closed and br is self-closed; comment and
        /// script bodies pass through even with &lt; or &lt;/p&gt; inside; entities are kept; tag
        /// names are lower-cased while attribute names keep their case and values gain quotes.
        /// </summary>
        [Theory]
        [InlineData("<body><b><i>x</b>y</i></body>", "<body><b><i>x</i></b>y</body>")]
        [InlineData("<body><p>a</div>b</p></body>", "<body><p>ab</p></body>")]
        [InlineData("<body><ul><li>a</ul><br><div>c", "<body><ul><li>a</li></ul><br/><div>c</div></body>")]
        [InlineData("<body><!-- note <b> --><p>a</p></body>", "<body><!-- note <b> --><p>a</p></body>")]
        [InlineData("<body><script>if (a < b) { x = '</p>'; }</script></body>", "<body><script>if (a < b) { x = '</p>'; }</script></body>")]
        [InlineData("<body><script>var x = 1/2;</script><p>a</p></body>", "<body><script>var x = 1/2;</script><p>a</p></body>")]
        [InlineData("<body><p title=\"a &amp; b\">x &lt; y &copy; &#65;</p></body>", "<body><p title=\"a &amp; b\">x &lt; y &copy; &#65;</p></body>")]
        [InlineData("<BODY><P CLASS=x>A</P></BODY>", "<body><p CLASS=\"x\">A</p></body>")]
        public void MalformedPagesAreMendedIntoAWellFormedTree(string page, string expected)
        {
            // Line breaks and tabs from the formatter's indentation are stripped, so only the
            // structure is compared.
            Assert.Equal(expected, RoundTrip(page).Replace("\r", "").Replace("\n", "").Replace("\t", ""));
        }

        [Fact]
        public void LooseListItemsKeepTheirTextWhenMarkDownIsNormalised()
        {
            // Converting the loose list, with a blank line between the items, must leave the text
            // of both items in place.
            string markDown = MarkDownMarkup.Convert("- a\n\n- b\n");

            Assert.Equal("<ul><li>a</li><li>b</li></ul>", MarkDownMarkup.ToHtml(markDown));
        }

        [Fact]
        public void RuleAddedAfterAParagraphStaysARule()
        {
            var text = new System.Text.StringBuilder("Hello");
            // Inserts a rule at position 5, the end of Hello, with nothing selected; a blank line
            // must separate it so it is not read as a heading underline.
            MarkDownEdit.Apply(text, 5, 0, MarkDownEditKind.Rule, out _, out _);

            Assert.Equal("Hello\n\n---\n", text.ToString());
        }

        [Fact]
        public void ImageInsideALinkStaysInTheLinkLabel()
        {
            Assert.Equal("[![logo](logo.png)](home.html)", MarkDownMarkup.ToMarkDown("<p><a href=\"home.html\"><img src=\"logo.png\" alt=\"logo\"></a></p>").Trim());
        }

        [Fact]
        public void BareAmpersandInTextIsKeptWhenDecoded()
        {
            // Ampersands that do not start an entity are left as they are.
            Assert.Equal("Smith & Jones, AT&T", new HTMLTextDecoder().Decode("Smith & Jones, AT&T"));
        }

        [Fact]
        public void PercentEscapeTakesTwoHexDigits()
        {
            // %3D and %26 each take exactly two hex digits, and + becomes a space.
            Assert.Equal("a=b&c d", new URLTextDecoder().Decode("a%3Db%26c+d"));
        }

        [Fact]
        public void ParagraphsParsedFromTextLeaveNoTagOpen()
        {
            var parser = new HTMLParserText();
            parser.ProcessSource("one\n\ntwo\n", new HTMLDocumentBuilder(new HTMLDocument()));

            Assert.Equal(0, parser.TagStack.Count);
        }
    }
}
