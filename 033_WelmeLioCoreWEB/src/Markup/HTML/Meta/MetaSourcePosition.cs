using WelmeLio.Core.Text.Serialisation.Collections;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Meta.Attatched;

namespace WelmeLio.Core.WEB.Markup.HTML.Meta
{
    /// <summary>
    /// Records, for every element the parser emits, the span of source text it covered, as a
    /// TextPosition fact named "SourcePostion". Spans are only recorded when the parser also
    /// exposes IHTMLParserStream.
    /// </summary>
    public class MetaSourcePosition : IHTMLProcessor
    {
        private IHTMLParserStream _parserStream;        // This will be set if IHtmlParser returns an object that implements this interface

        private int _intSourcePos;
        private Fact<TextPosition> _factPosition;

        /// <summary>
        /// Constructor
        /// </summary>
        public MetaSourcePosition()
        {
        }

        /// <summary>
        /// This function is called when the IHtmlParser.ProcessSource method is called
        /// </summary>
        /// <param name="htmlParser"></param>
        public void OnBegin(IHTMLParser htmlParser)
        {
            // Parsers without stream access give no source offset, so every handler below does
            // nothing for them.
            _parserStream = htmlParser as IHTMLParserStream;
            
            // Calculate text positions
            if (_parserStream != null)
                Initialise(htmlParser);

            // Spans are contiguous: each element starts where the previous one ended, beginning at
            // 0.
            _intSourcePos = 0;
         }

        /// <summary>
        /// This function is called when the IHtmlParser.ProcessSource method has finished
        /// </summary>
        /// <param name="htmlParser"></param>
        public void OnEnd(IHTMLParser htmlParser)
        {
            // Dropping the fact and stream after parsing keeps a later ProcessSource with a
            // non-stream parser from writing into the old store.
            _parserStream = null;
            _factPosition = null;
        }

        /// <summary>
        /// This function is called when an Open tag element is processed
        /// </summary>
        /// <param name="htmlParser"></param>
        /// <param name="elementOpen"></param>
        /// <param name="bSingle"></param>
        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
            if (_parserStream != null)
            {
                // SourcePosition is read after the element was parsed, so it marks the element's
                // end. For example, a previous end of 10 and a current position of 25 give a span
                // starting at 10 with length 15.
                int intSourceEndPos = _parserStream.SourcePosition;
                AddPosition(elementOpen, _intSourcePos, intSourceEndPos);
                // Every handler must advance the start this way. Skipping one element would fold
                // its text into the next element's span.
                _intSourcePos = intSourceEndPos;
            }
        }

        /// <summary>
        /// This function is called when a Text block element is processed
        /// </summary>
        /// <param name="htmlParser"></param>
        /// <param name="elementText"></param>
        public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            if (_parserStream != null)
            {
                int intSourceEndPos = _parserStream.SourcePosition;
                AddPosition(elementText, _intSourcePos, intSourceEndPos);
                _intSourcePos = intSourceEndPos;
            }
        }

        /// <summary>
        /// This function is called when a Close tag element is processed
        /// </summary>
        /// <param name="htmlParser"></param>
        /// <param name="elementClose"></param>
        public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
            if (_parserStream != null)
            {
                int intSourceEndPos = _parserStream.SourcePosition;
                AddPosition(elementClose, _intSourcePos, intSourceEndPos);
                _intSourcePos = intSourceEndPos;
            }
        }

        /// <summary>
        /// This function is called when a directive element is processed
        /// </summary>
        /// <param name="htmlParser"></param>
        /// <param name="elementText"></param>
        public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            if (_parserStream != null)
            {
                int intSourceEndPos = _parserStream.SourcePosition;
                AddPosition(elementText, _intSourcePos, intSourceEndPos);
                _intSourcePos = intSourceEndPos;
            }
        }

        /// <summary>
        /// This function is called when a comment element is processed
        /// </summary>
        /// <param name="htmlParser"></param>
        /// <param name="elementText"></param>
        public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            if (_parserStream != null)
            {
                int intSourceEndPos = _parserStream.SourcePosition;
                AddPosition(elementText, _intSourcePos, intSourceEndPos);
                _intSourcePos = intSourceEndPos;
            }
        }

        #region Implementation

        private void Initialise(IHTMLParser htmlParser)
        {
            // Elements with no recorded span read back as TextPosition.Empty.
            _factPosition = htmlParser.MetaData.Facts.Register<TextPosition>("SourcePostion", TextPosition.Empty);
        }

        /// <summary>
        /// Stores the length, not the end offset. intEndPos must not be less than intStartPos.
        /// </summary>
        private void AddPosition(HTMLElement htmlElement, int intStartPos, int intEndPos)
        {
            if (_factPosition != null)
            {
                _factPosition[htmlElement] = new TextPosition(intStartPos, intEndPos - intStartPos);
            }
        }

        #endregion
    }
}
