/*
 * Extends IHTMLParser for parsers whose source is an existing node and its document.
 */
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Interface;

namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Document.Interface
{
  public interface IHTMLParserDocument : IHTMLParser
  {
    IHTMLNode SourceNode { get; }

    HTMLDocument SourceDocument { get; }
  }
}
