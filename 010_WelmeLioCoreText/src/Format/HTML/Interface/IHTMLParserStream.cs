/*
 * Extends IHTMLParser with a read-only integer source position.
 */
namespace WelmeLio.Core.WEB.Markup.HTML.Interface;

public interface IHTMLParserStream : IHTMLParser
{
    int SourcePosition
    {
        get;
    }
}
