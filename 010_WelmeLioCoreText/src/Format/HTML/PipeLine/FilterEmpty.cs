using WelmeLio.Core.Text.Format.HTML.Elements;
using WelmeLio.Core.Text.Format.HTML.Interface;

namespace WelmeLio.Core.Text.Format.HTML.PipeLine
{
    /// <summary>
    /// The <see cref="FilterEmpty"/> class passes the HTML data on to an output
    /// <see cref="IHTMLProcessor"/>.
    /// </summary>
    public class FilterEmpty : IHTMLProcessor
    {
        private readonly IHTMLProcessor _htmlProcessor;

        /// <summary>
        /// Initialise a new instance of the <see cref="FilterEmpty"/> class.
        /// </summary>
        public FilterEmpty(IHTMLProcessor htmlProcessor) => _htmlProcessor = htmlProcessor;

        /// <summary>
        /// Exposes the wrapped output so callers can reach further down the chain.
        /// </summary>
        public IHTMLProcessor Output => _htmlProcessor;

        /// <summary>
        /// Called to indicate that parsing has started.
        /// </summary>
        /// <param name="htmlParser">The <see cref="HTMLParser"/> instance that had is parsing a HTML string.</param>
        public void OnBegin(IHTMLParser htmlParser)
        {
            // A null output is allowed, and every event is then dropped.
            if (_htmlProcessor != null)
                _htmlProcessor.OnBegin(htmlParser);
        }

        /// <summary>
        /// Called to indicate that parsing has finished.
        /// </summary>
        /// <param name="htmlParser">The <see cref="HTMLParser"/> instance that has finished parsing a HTML string.</param>
        public void OnEnd(IHTMLParser htmlParser)
        {
            if (_htmlProcessor != null)
                _htmlProcessor.OnEnd(htmlParser);
        }

        /// <summary>
        /// Called to indicate an open tag.
        /// </summary>
        /// <param name="htmlParser">The <see cref="HTMLParser"/> instance that is current parsing a HTML string.</param>
        /// <param name="elementOpen">An <see cref="HTMLElementOpen"/> instance containing information about the open tag parsed.</param>
        /// <param name="bSingle">Whether the tag supports a closed tag.</param>
        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
            if (_htmlProcessor != null)
                _htmlProcessor.OnOpenTag(htmlParser, elementOpen, bSingle);
        }

        /// <summary>
        /// Called to indicate text in a tag block.
        /// </summary>
        /// <param name="htmlParser">The <see cref="HTMLParser"/> instance that is current parsing a HTML string.</param>
        /// <param name="elementText">An <see cref="HTMLElementText"/> instance containing the text parsed.</param>
        public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            if (_htmlProcessor != null)
                _htmlProcessor.OnTextBlock(htmlParser, elementText);
        }

        /// <summary>
        /// Called to indicate a close tag.
        /// </summary>
        /// <param name="htmlParser">The <see cref="HTMLParser"/> instance that is current parsing a HTML string.</param>
        /// <param name="elementClose">An <see cref="HTMLElementClose"/> instance containing information about the close tag parsed.</param>
        public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
            if (_htmlProcessor != null)
                _htmlProcessor.OnCloseTag(htmlParser, elementClose);
        }

        /// <summary>
        /// Called to indicate a directive block.
        /// </summary>
        /// <param name="htmlParser">The <see cref="HTMLParser"/> instance that is current parsing a HTML string.</param>
        /// <param name="elementText">An <see cref="HTMLElementText"/> instance containing the text parsed.</param>
        public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            if (_htmlProcessor != null)
                _htmlProcessor.OnDirective(htmlParser, elementText);
        }

        /// <summary>
        /// Called to indicate a comment block.
        /// </summary>
        /// <param name="htmlParser">The <see cref="HTMLParser"/> instance that is current parsing a HTML string.</param>
        /// <param name="elementText">An <see cref="HTMLElementText"/> instance containing the text parsed.</param>
        public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            if (_htmlProcessor != null)
                _htmlProcessor.OnComment(htmlParser, elementText);
        }
    }
}
