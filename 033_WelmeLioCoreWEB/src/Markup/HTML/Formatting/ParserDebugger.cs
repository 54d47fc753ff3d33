/*
 * Logs each parser callback for opening tags, text blocks, closing tags, directives and comments
 * to the debug output, then passes the same call on to an optional wrapped processor. This lets it
 * sit in a chain between a parser and the processor that does the real work. Each log line is
 * built in one reused StringBuilder. It starts with the bracketed Name when one is set and ends
 * with the parser's current tag stack path. Begin and end events are passed on without being
 * logged.
 */
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using System.Text;

namespace WelmeLio.Core.WEB.Markup.HTML.Formatting
{
    public class ParserDebugger : IHTMLProcessor
    {
        #region Class Data
        /// <summary>
        /// Next processor in the chain, set only by a constructor. When it is null, every event is
        /// logged and then dropped.
        /// </summary>
        private readonly IHTMLProcessor _htmlProcessor = null;
        private string _strName = string.Empty;
        /// <summary>
        /// Holds one message at a time; each WriteDebug overload empties it after writing.
        /// </summary>
        private readonly StringBuilder _sbBuffer = new StringBuilder();
        #endregion

        #region Constructors
        /// <summary>
        /// With no wrapped processor, this instance only logs.
        /// </summary>
        public ParserDebugger()
        {
            _htmlProcessor = null;
        }
        public ParserDebugger(IHTMLProcessor htmlProcessor)
        {
            _htmlProcessor = htmlProcessor;
        }
        #endregion

        #region Public Properties
        public string Name
        {
            get => _strName;
            set => _strName = value;
        }
        /// <summary>
        /// Gives callers the wrapped processor, or null if there is none.
        /// </summary>
        public IHTMLProcessor Output => _htmlProcessor;
        #endregion

        #region IHTMLProcessor Implementation
        /// <summary>
        /// Occurs at the beginning of processing.
        /// </summary>
        public void OnBegin(IHTMLParser htmlParser)
        {
            if (_htmlProcessor != null)
            {
                _htmlProcessor.OnBegin(htmlParser);
            }
        }
        /// <summary>
        /// Occurs at the end of processing.
        /// </summary>
        public void OnEnd(IHTMLParser htmlParser)
        {
            if (_htmlProcessor != null)
            {
                _htmlProcessor.OnEnd(htmlParser);
            }
        }
        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
            // The event is logged before it is forwarded, so the log line is written even when no
            // processor is wrapped.
            WriteDebug(htmlParser, elementOpen);

            if (_htmlProcessor != null)
            {
                _htmlProcessor.OnOpenTag(htmlParser, elementOpen, bSingle);
            }
        }
        public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            WriteDebug(htmlParser, elementText);

            if (_htmlProcessor != null)
            {
                _htmlProcessor.OnTextBlock(htmlParser, elementText);
            }
        }
        public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
            WriteDebug(htmlParser, elementClose);

            if (_htmlProcessor != null)
            {
                _htmlProcessor.OnCloseTag(htmlParser, elementClose);
            }
        }
        public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            // Directives and comments go through the text overload, so they are logged with the
            // same "#TEXT" label as ordinary text blocks.
            WriteDebug(htmlParser, elementText);

            if (_htmlProcessor != null)
            {
                _htmlProcessor.OnDirective(htmlParser, elementText);
            }
        }
        public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            WriteDebug(htmlParser, elementText);

            if (_htmlProcessor != null)
            {
                _htmlProcessor.OnComment(htmlParser, elementText);
            }
        }
        #endregion

        #region Debug Printing
        private void WriteDebug(IHTMLParser htmlParser, HTMLElementOpen elementOpen)
        {
            Debug_AddName();
            _sbBuffer.Append("#OPEN - ");
            _sbBuffer.Append(elementOpen.NameID);
            _sbBuffer.Append(": ");
            // The finished line reads like "[name] #OPEN - id: path", where path is whatever
            // TagStack.Path returns at this moment.
            _sbBuffer.Append(htmlParser.TagStack.Path);
            System.Diagnostics.Debug.WriteLine(_sbBuffer.ToString());
            // Setting Length to zero clears the text but keeps the allocated capacity for the next
            // message.
            _sbBuffer.Length = 0;
        }
        private void WriteDebug(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            Debug_AddName();
            _sbBuffer.Append("#TEXT - ");
            _sbBuffer.Append(elementText.Structure);
            _sbBuffer.Append(": ");
            _sbBuffer.Append(htmlParser.TagStack.Path);
            System.Diagnostics.Debug.WriteLine(_sbBuffer.ToString());
            _sbBuffer.Length = 0;
        }
        private void WriteDebug(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
            Debug_AddName();
            _sbBuffer.Append("#CLOSE - ");
            _sbBuffer.Append(elementClose.NameID);
            _sbBuffer.Append(": ");
            _sbBuffer.Append(htmlParser.TagStack.Path);
            System.Diagnostics.Debug.WriteLine(_sbBuffer.ToString());
            _sbBuffer.Length = 0;
        }
        private void Debug_AddName()
        {
            // A null or empty Name adds no prefix. A Name of "in" makes every line start with
            // "[in] ".
            if (string.IsNullOrEmpty(_strName) == false)
            {
                _sbBuffer.Append("[");
                _sbBuffer.Append(_strName);
                _sbBuffer.Append("] ");
            }
        }
        #endregion
    }
}
