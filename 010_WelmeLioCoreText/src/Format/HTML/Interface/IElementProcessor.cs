/*
 * Callbacks a parser invokes for opening tags, text blocks and closing tags, each returning a bool
 * and receiving the parser and processor.
 */
using WelmeLio.Core.WEB.Markup.HTML.Elements;

namespace WelmeLio.Core.WEB.Markup.HTML.Interface
{
    public interface IElementProcessor
    {
        bool OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle, IHTMLProcessor htmlProcessor);
        bool OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText, IHTMLProcessor htmlProcessor);
        bool OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose, IHTMLProcessor htmlProcessor);
    }
}
