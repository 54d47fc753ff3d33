/*
 * Defines callbacks that receive the parser along with each element it reports: open tags, text
 * blocks, close tags, directives and comments, plus begin and end notifications. Passing the
 * IHTMLParser lets a handler read the element count, tag stack and metadata during each call.
 */
using WelmeLio.Core.WEB.Markup.HTML.Elements;

namespace WelmeLio.Core.WEB.Markup.HTML.Interface;

public interface IHTMLProcessor
{
    void OnBegin(IHTMLParser htmlParser);
    void OnEnd(IHTMLParser htmlParser);

    void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle);
    void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText);
    void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose);
    /// <summary>
    /// Directives and comments arrive as HTMLElementText, the same type used for text blocks.
    /// </summary>
    void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText);
    void OnComment(IHTMLParser htmlParser, HTMLElementText elementText);
}
