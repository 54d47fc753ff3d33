/*
 * Parser contract that also exposes the source node and the document it parses.
 */
using WelmeLio.Core.WEB.Markup.HTML.Interface;

namespace WelmeLio.Core.WEB.Markup.HTML.Document.Interface
{
    public interface IHTMLParserDocument : IHTMLParser
    {
        IHTMLNode SourceNode { get; }
        HTMLDocument SourceDocument { get; }
    }
}
