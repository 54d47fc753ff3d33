using WelmeLio.Core.Text.Format.XML.Elements;

namespace WelmeLio.Core.Text.Format.XML.Interface;

/// <summary>
/// Interface for processing specific tags as they are streamed in by the parser
/// </summary>
public interface IXMLProcessor
{
    /// <summary>
    /// OnBegin and OnEnd surround every other callback of a parse.
    /// </summary>
    void OnBegin(IXMLParser htmlParser);
    void OnEnd(IXMLParser htmlParser);

    /// <summary>
    /// bSingle is true for a self-closing tag, which has no matching OnCloseTag.
    /// </summary>
    void OnOpenTag(IXMLParser htmlParser, XMLElementOpen elementOpen, bool bSingle);
    void OnTextBlock(IXMLParser htmlParser, XMLElementText elementText);
    void OnCloseTag(IXMLParser htmlParser, XMLElementClose elementClose);
    void OnDirective(IXMLParser htmlParser, XMLElementText elementText);
    void OnComment(IXMLParser htmlParser, XMLElementText elementText);
}
