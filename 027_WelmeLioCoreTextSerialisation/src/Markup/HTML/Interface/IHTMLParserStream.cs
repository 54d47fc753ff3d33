/*
 * A parser that reports its current position in the source.
 */
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Document;

namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Interface
{
  public interface IHTMLParserStream : IHTMLParser
  {
    int SourcePosition { get; }
  }
}
