/*
 * Tests the HTML document model. A page is parsed into a document, walked by a node iterator and
 * written back by the formatter. A relative URL path and an XML indent are also checked, and a
 * fact on an element must outlive an edit to the document.
 */
using System.IO;
using WelmeLio.Core.WEB.Markup.HTML.Common;
using WelmeLio.Core.WEB.Markup.HTML.Document;
using WelmeLio.Core.WEB.Markup.HTML.Document.Navigation;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Formatting;
using WelmeLio.Core.WEB.Markup.HTML.Parsing;
using WelmeLio.Core.WEB.Markup.XML.Helper;
using Xunit;

namespace WebIO.Tests
{
    public class HtmlDocumentTests
    {
        [Fact]
        public void PageParsedIntoDocumentIsWrittenBackByTheFormatter()
        {
            const string page = "<html><head><title>Test page</title></head>"
                              + "<body><div class=\"main\"><p>Hello <b>world</b></p><img src=\"a.png\"></div></body></html>";

            var document = new HTMLDocument();
            new HTMLParser().ProcessSource(page, new HTMLDocumentBuilder(document));

            var iterator = new HTMLNodeIterator(document);
            var formatter = new HTMLFormatter();
            var output = new StringWriter();
            formatter.SetTarget(output);
            // OnBegin and OnEnd bracket the pump, whose predicate here always answers true.
            formatter.OnBegin(iterator);
            iterator.PumpProcessor(formatter, () => true);
            formatter.OnEnd(iterator);

            string html = output.ToString();
            Assert.Contains("<title>", html);
            Assert.Contains("Test page", html);
            Assert.Contains("class=\"main\"", html);
            Assert.Contains("<b>world</b>", html);
            // The void img tag is expected back self-closed.
            Assert.Contains("<img src=\"a.png\"/>", html);
            // Head must be written before body, as in the source.
            Assert.True(html.IndexOf("<head>") < html.IndexOf("<body>"));
            Assert.Contains("</html>", html);
        }

        [Fact]
        public void RelativePagePathIsReturnedAsGiven()
        {
            Assert.Equal("pages/index.htm", URLHelper.GetPath("pages/index.htm"));
        }

        [Fact]
        public void XmlFormatterIndentsSiblingTagsAlike()
        {
            // Both children of a sit one tab deep on their own CRLF lines, whether or not they
            // hold text.
            Assert.Equal("<a>\r\n\t<b>x</b>\r\n\t<c></c>\r\n</a>", "<a><b>x</b><c></c></a>".XMLFormat());
        }

        [Fact]
        public void FactSetBeforeASnippetIsReadThroughTheDocumentAfterIt()
        {
            var document = new HTMLDocument();
            new HTMLParser().ProcessSource("<p>a</p><div>b</div>", new HTMLDocumentBuilder(document));
            HTMLElement para = document.Children[0].Element;
            // Registers a typed fact named Mark and sets it to 3 for the first paragraph.
            var mark = document.MetaData.Facts.Register<int>("Mark");
            mark[para] = 3;

            ((HTMLNode)document.Children[1]).AddHTMLSnippet("<b>c</b>");

            // The value set before the snippet was added is read back both through the fact and
            // through the document's metadata.
            Assert.Equal(3, mark[para]);
            Assert.Equal(3, document.MetaData[para, mark]);
        }
    }
}
