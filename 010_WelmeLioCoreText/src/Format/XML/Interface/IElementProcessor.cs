/*
 * Per-element hooks for XML open tags, text blocks and close tags. Each receives the parser, the
 * element and an IXMLProcessor, and returns a bool.
 */
using WelmeLio.Core.WEB.Markup.XML.Elements;

namespace WelmeLio.Core.WEB.Markup.XML.Interface;

public interface IElementProcessor
{
    bool OnOpenTag(IXMLParser htmlParser, XMLElementOpen elementOpen, bool bSingle, IXMLProcessor htmlProcessor);
    bool OnTextBlock(IXMLParser htmlParser, XMLElementText elementText, IXMLProcessor htmlProcessor);
    bool OnCloseTag(IXMLParser htmlParser, XMLElementClose elementClose, IXMLProcessor htmlProcessor);
}
