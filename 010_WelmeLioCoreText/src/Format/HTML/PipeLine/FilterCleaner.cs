using WelmeLio.Core.Text.Format.HTML.Constant;
using WelmeLio.Core.Text.Format.HTML.Elements;
using WelmeLio.Core.Text.Format.HTML.Common;
using WelmeLio.Core.Text.Format.HTML.Interface;
using WelmeLio.Core.Text.Format.HTML.Parsing;
using System;
using System.Text.RegularExpressions;

namespace WelmeLio.Core.Text.Format.HTML.PipeLine
{
    /// <summary>
    /// The <see cref="FilterCleaner"/> class provides the means to filter HTML data to remove
    /// empty elements and, optionally, comments.
    /// </summary>
    public class FilterCleaner : IHTMLProcessor
    {
        /// <summary>
        /// Events are held back on a stack while RemoveEmpty is on, and are replayed to this output
        /// once content is seen.
        /// </summary>
        private readonly IHTMLProcessor _htmlProcessor;
        private StackOutput<TagEntry> _stkTags;
        private HTMLTextDecoder _textDecoder;
        private bool _bRemoveEmpty;
        private bool _bRemoveComments;

		/// <summary>
        /// Initialise a new instance of the <see cref="FilterCleaner"/> class.
        /// </summary>
        /// <param name="htmlProcessor">The output <see cref="IHTMLProcessor"/> that cleansed HTML will be passed to.</param>
        public FilterCleaner(IHTMLProcessor htmlProcessor)
        {
            _htmlProcessor = htmlProcessor;
        }

		/// <summary>
        /// Initialise a new instance of the <see cref="FilterCleaner"/> class.
        /// </summary>
        /// <param name="enumProcessors">The output <see cref="IHTMLProcessor"/> instances that cleansed HTML will be passed to.</param>
        public FilterCleaner(System.Collections.Generic.IEnumerable<IHTMLProcessor> enumProcessors)
         => _htmlProcessor = new ProcessorRelay(enumProcessors);

		/// <summary>
        /// Gets or sets a value indicating whether to remove empty tags.
        /// </summary>
        public bool RemoveEmpty
        {
            get { return _bRemoveEmpty; }
            set { _bRemoveEmpty = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to remove comments.
        /// </summary>
        public bool RemoveComments
        {
            get { return _bRemoveComments; }
            set { _bRemoveComments = value; }
        }

		/// <summary>
        /// Called by the <see cref="HTMLParser"/> to indicate that parsing has started.
        /// </summary>
        /// <param name="htmlParser">The <see cref="HTMLParser"/> instance that had is parsing a HTML string.</param>
        public void OnBegin(IHTMLParser htmlParser)
        {
            // The stack exists only while RemoveEmpty is on, and it is rebuilt for each parse so
            // no state carries over.
            _stkTags = null;

            if (_bRemoveEmpty)
                _stkTags = new StackOutput<TagEntry>(true);

            _htmlProcessor.OnBegin(htmlParser);
        }

        /// <summary>
        /// Called by the <see cref="HTMLParser"/> to indicate that parsing has finished.
        /// </summary>
        /// <param name="htmlParser">The <see cref="HTMLParser"/> instance that has finished parsing a HTML string.</param>
        public void OnEnd(IHTMLParser htmlParser)
        {
            if (_bRemoveEmpty)
            {
                // Elements still held when parsing ends are flushed instead of dropped, so
                // unclosed tags still reach the output.
                foreach (var tagEntry in _stkTags)
                    HTMLParser.DisperseElement(htmlParser, tagEntry.Element, _htmlProcessor);

                _stkTags.Clear();
                _stkTags = null;
            }

            _htmlProcessor.OnEnd(htmlParser);
        }

        /// <summary>
        /// Called by the <see cref="HTMLParser"/> to indicate an open tag.
        /// </summary>
        /// <param name="htmlParser">The <see cref="HTMLParser"/> instance that is current parsing a HTML string.</param>
        /// <param name="elementOpen">An <see cref="HTMLElementOpen"/> instance containing information about the open tag parsed.</param>
        /// <param name="bSingle">Whether the tag supports a closed tag.</param>
        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
            if (!_bRemoveEmpty)
            {
                _htmlProcessor.OnOpenTag(htmlParser, elementOpen, bSingle);
                return;
            }

            // Every open tag is held until its close shows whether it had any content.
            Stack_Add(elementOpen);

            // A content tag counts for every held entry, including itself, so a tag such as img is
            // never treated as empty.
            if (TagIsContent(elementOpen))
                Stack_IncElementCount();
        }

		/// <summary>
        /// Called by the <see cref="HTMLParser"/> to indicate text in a tag block.
        /// </summary>
        /// <param name="htmlParser">The <see cref="HTMLParser"/> instance that is current parsing a HTML string.</param>
        /// <param name="elementText">An <see cref="HTMLElementText"/> instance containing the text parsed.</param>
        public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            if (!_bRemoveEmpty)
            {
                _htmlProcessor.OnTextBlock(htmlParser, elementText);
                return;
            }

            var strText = CleanText(elementText.Content);

            if (string.IsNullOrEmpty(strText))
                return;

            // Text is counted against all held entries before it is pushed, so the text entry
            // itself starts with zero size.
            Stack_IncTextSize(strText.Length);
            Stack_Add(elementText);
        }

		/// <summary>
        /// Called by the <see cref="HTMLParser"/> to indicate a close tag.
        /// </summary>
        /// <param name="htmlParser">The <see cref="HTMLParser"/> instance that is current parsing a HTML string.</param>
        /// <param name="elementClose">An <see cref="HTMLElementClose"/> instance containing information about the close tag parsed.</param>
        public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
            if (!_bRemoveEmpty)
            {
                _htmlProcessor.OnCloseTag(htmlParser, elementClose);
                return;
            }

            var bProcessed = true;
            var nStart = _stkTags.IndexOf(elementClose.NameID);

            // The nearest open tag with this name that has no elements or text is dropped, along
            // with everything held above it, and its close tag is swallowed.
            if (nStart != -1 && _stkTags[nStart].ContentEmpty())
            {
                _stkTags.RemoveFrom(nStart);
                bProcessed = false;
            }

            if (bProcessed)
            {
                // Anything non-empty, or a close with no held open tag, flushes the whole held
                // stack in push order before the close is sent on.
                foreach (var tagEntry in _stkTags)
                    HTMLParser.DisperseElement(htmlParser, tagEntry.Element, _htmlProcessor);

                _stkTags.Clear();
                _htmlProcessor.OnCloseTag(htmlParser, elementClose);
            }
        }

		/// <summary>
        /// Called by the <see cref="HTMLParser"/> to indicate a directive block.
        /// </summary>
        /// <param name="htmlParser">The <see cref="HTMLParser"/> instance that is current parsing a HTML string.</param>
        /// <param name="elementText">An <see cref="HTMLElementText"/> instance containing the text parsed.</param>
        public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            // Directives are dropped by the RemoveComments flag as well as comments.
            if (_bRemoveComments)
                return;

            if (!_bRemoveEmpty)
            {
                _htmlProcessor.OnDirective(htmlParser, elementText);
                return;
            }

            var strText = CleanText(elementText.Content);

            if (string.IsNullOrEmpty(strText))
                return;

            Stack_IncTextSize(strText.Length);
            Stack_Add(elementText);
        }

		/// <summary>
        /// Called by the <see cref="HTMLParser"/> to indicate a comment block.
        /// </summary>
        /// <param name="htmlParser">The <see cref="HTMLParser"/> instance that is current parsing a HTML string.</param>
        /// <param name="elementText">An <see cref="HTMLElementText"/> instance containing the text parsed.</param>
        public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            if (_bRemoveComments)
                return;

            if (!_bRemoveEmpty)
            {
                _htmlProcessor.OnComment(htmlParser, elementText);
                return;
            }

            var strText = CleanText(elementText.Content);

            if (string.IsNullOrEmpty(strText))
                return;

            Stack_IncTextSize(strText.Length);
            Stack_Add(elementText);
        }

        private string CleanText(string htmlText)
        {
            _textDecoder = _textDecoder ?? new HTMLTextDecoder();

            // All whitespace is removed after decoding, so only visible characters count as text
            // size. For example, a block holding only spaces and line breaks measures 0 and is
            // dropped.
            return Regex.Replace(_textDecoder.Decode(htmlText), @"\s*", string.Empty);
        }

        private void Stack_Add(HTMLElement htmlElement) => _stkTags.Push(new TagEntry(htmlElement));

        private void Stack_IncElementCount()
        {
            foreach (var tagEntry in _stkTags)
                tagEntry.ElementCount++;
        }

        private void Stack_IncTextSize(int nAmount)
        {
            if (nAmount == 0)
                return;

            foreach (var tagEntry in _stkTags)
                tagEntry.TextSize += nAmount;
        }

        /// <summary>
        /// Self-closing tags, and the listed tags, count as content even when they have no text.
        /// </summary>
        public static bool TagIsContent(HTMLElementOpen elementOpen)
        {
            if (elementOpen.IsSingle)
                return true;

            switch (elementOpen.NameID)
            {
                case TagID.hr :
                case TagID.img :
                case TagID.script :
                case TagID.td :
                    return true;
            }

            return false;
        }

        /// <summary>
        /// A held element with counts of the nested content seen since it was pushed.
        /// </summary>
        private class TagEntry : IElementWrapper
        {
            private readonly HTMLElement _htmlElement;
            private int _intElementCount;
            private int _intTextLength;

            public TagEntry(HTMLElement htmlElement)
            {
                _htmlElement = htmlElement;
            }

            public HTMLElement Element => _htmlElement;

            public int ElementCount
            {
                get { return _intElementCount; }
                set { _intElementCount = value; }
            }

            public int TextSize
            {
                get { return _intTextLength; }
                set { _intTextLength = value; }
            }

            /// <summary>
            /// An entry is empty only when it has neither nested content tags nor any
            /// non-whitespace text.
            /// </summary>
            public bool ContentEmpty() => _intElementCount == 0 && _intTextLength == 0;
       }
    }
}
