/*
 * Builds on an HTMLDocument by asking AddPath for nested nodes. EnsureStructure returns the body
 * node as the place for content, which MakeContentDocument relies on, and AddBasicStyle puts a
 * fixed stylesheet text under html/head/style.
 */
using WelmeLio.Core.Text.Format.HTML.Document;
using WelmeLio.Core.Text.Format.HTML.Document.Interface;
using WelmeLio.Core.Text.Format.HTML.Elements;

namespace WelmeLio.Core.Text.Format.HTML.Extensions
{
    public static class DocumentExtensions
    {
        public static IHTMLNode EnsureStructure(this HTMLDocument htmlDocument)
        {
            // The html node is reached first so that head and body are added beneath it, not at
            // the top of the document.
            IHTMLNode htmlNodeHtml = htmlDocument.AddPath("html");
            htmlNodeHtml.AddPath("head");
            return htmlNodeHtml.AddPath("body");
        }

        public static void AddBasicStyle(this HTMLDocument htmlDocument)
        {
            IHTMLNode        htmlNodeStyle  = htmlDocument.AddPath("html/head/style");
            HTMLElementText  elementStyle   = new HTMLElementText(@"body {
			            font-size: 90%;
			            font-family:Verdana, Geneva, Tahoma, Arial, Helvetica, sans-serif;
			        }
			        h1 { font-size: 150%; }
			        h2 { font-size: 140%; }
			        h3 { font-size: 130%; }
			        h4 { font-size: 120%; }
			        h5 { font-size: 110%; }
			        h6 { font-size: 100%; }
			        p {
			            color: darkslategrey;
			        }");
                 htmlNodeStyle.Children.Add(elementStyle);
        }
    }
}
