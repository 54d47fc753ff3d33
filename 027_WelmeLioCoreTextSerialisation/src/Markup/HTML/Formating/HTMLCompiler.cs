/*
 * Writes markup back out as the parser reports it, in callback order: tags, directives and
 * comments through their ToMarkUp form, text blocks as their raw Content. Begin and end write
 * nothing, and the writer is neither flushed nor closed here, so the caller must do both.
 */
using System.IO;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Interface;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Elements;

namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Formating
{
    public class HTMLCompiler : IHTMLProcessor
    {
        private readonly TextWriter _textWriter;

        public HTMLCompiler(TextWriter textWriter)
        {
            _textWriter = textWriter;
        }

        public void OnBegin(IHTMLParser htmlParser)
        {
        }

        public void OnEnd(IHTMLParser htmlParser)
        {
        }

        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
            _textWriter.Write(elementOpen.ToMarkUp());
        }

        public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            // Text is written as its Content, while directives and comments, of the same element
            // type, go through ToMarkUp.
            _textWriter.Write(elementText.Content);
        }

        public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
            _textWriter.Write(elementClose.ToMarkUp());
        }

        public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            _textWriter.Write(elementText.ToMarkUp());
        }

        public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            _textWriter.Write(elementText.ToMarkUp());
        }
    }
}
