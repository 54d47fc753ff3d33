/*
 * Tallies the events a parser reports through IHTMLProcessor callbacks (open tags, close tags,
 * text blocks with their total length, and opens per tag ID) and passes every callback unchanged
 * to an optional next processor. OnBegin clears all tallies, so the counts cover only the run
 * since the last OnBegin. Each handler updates its counters before forwarding. Directives and
 * comments are forwarded but not counted.
 */
#region Imports

using System.Collections.Generic;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;

#endregion

namespace WelmeLio.Core.WEB.Markup.HTML.Formatting
{
    public class HTMLAnalyser : IHTMLProcessor
    {
        #region Member Variables

        /// <summary>
        /// Next processor in the chain. It is null when the parameterless constructor is used, so
        /// every handler checks it before forwarding.
        /// </summary>
        private readonly IHTMLProcessor _htmlProcessor;
        private int _tagOpenCount;
        private int _tagCloseCount;
        private int _textCount;
        private int _textLength;
        private string _strName = string.Empty;
        /// <summary>
        /// Open-tag tally keyed by tag ID. Unlike _tagOpenCount it also records TagID.Unknown, and
        /// close tags are never tallied here.
        /// </summary>
        private readonly Dictionary<TagID, int> _elementCount = new Dictionary<TagID, int>();

        #endregion

        #region Constructors And Destructor

        public HTMLAnalyser()
        {
            _htmlProcessor = null;
        }

        /// <param name="htmlProcessor"></param>
        public HTMLAnalyser(IHTMLProcessor htmlProcessor)
        {
            _htmlProcessor = htmlProcessor;
        }

        #endregion

        #region Interface

        public string Name
        {
            get { return (_strName); }
            set { _strName = value; }
        }

        public IHTMLProcessor Output
        {
            get { return (_htmlProcessor); }
        }

        public int OpenTagCount
        {
            get { return (_tagOpenCount); }
        }

        public int CloseTagCount
        {
            get { return (_tagCloseCount); }
        }

        public int TextCount
        {
            get { return (_textCount); }
        }

        public int TextLength
        {
            get { return (_textLength); }
        }

        /// <param name="tagID"></param>
        /// <returns></returns>
        public int ElementCount(TagID tagID)
        {
            var iCount = 0;

            // TryGetValue leaves iCount at 0 for an ID never seen, so an absent tag returns 0
            // instead of throwing.
            _elementCount.TryGetValue(tagID, out iCount);

            return (iCount);
        }

        /// <param name="htmlParser"></param>
        public void OnBegin(IHTMLParser htmlParser)
        {

            // Resetting before forwarding lets a reused analyser start each parse at zero; without
            // it, counts from earlier runs would accumulate.
            _tagOpenCount = 0;
            _tagCloseCount = 0;
            _textCount = 0;
            _textLength = 0;
            _elementCount.Clear();

            if (_htmlProcessor != null)
            {
                _htmlProcessor.OnBegin(htmlParser);
            }

        }

        /// <param name="htmlParser"></param>
        public void OnEnd(IHTMLParser htmlParser)
        {

            // OnEnd leaves the counters alone, so the totals stay readable after parsing until the
            // next OnBegin.
            if (_htmlProcessor != null)
            {
                _htmlProcessor.OnEnd(htmlParser);
            }

        }

        /// <param name="htmlParser"></param>
        /// <param name="elementOpen"></param>
        /// <param name="bSingle"></param>
        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
            var iCount = 0;

            // Read-then-write increment: a first sighting reads 0 and stores 1, and a third open
            // of the same ID stores 3.
            _elementCount.TryGetValue(elementOpen.NameID, out iCount);
            _elementCount[elementOpen.NameID] = iCount + 1;

             // Unknown tags still enter the per-ID tally above but not this total, so OpenTagCount
             // can be less than the sum of ElementCount over all IDs.
             if (elementOpen.NameID != TagID.Unknown)
            {
                _tagOpenCount++;
            }

            if (_htmlProcessor != null)
            {
                _htmlProcessor.OnOpenTag(htmlParser, elementOpen, bSingle);
            }

        }

        /// <param name="htmlParser"></param>
        /// <param name="elementText"></param>
        public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {

            _textCount++;
            // Accumulates ContentSize per block; for example, blocks of 5 and 12 give TextCount 2
            // and TextLength 17.
            _textLength += elementText.ContentSize;

            if (_htmlProcessor != null)
            {
                _htmlProcessor.OnTextBlock(htmlParser, elementText);
            }

        }

        /// <param name="htmlParser"></param>
        /// <param name="elementClose"></param>
        public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {

            // Uses the same Unknown exclusion as OnOpenTag, so OpenTagCount and CloseTagCount
            // count the same kinds of tags.
            if (elementClose.NameID != TagID.Unknown)
            {
                _tagCloseCount++;
            }

            if (_htmlProcessor != null)
            {
                _htmlProcessor.OnCloseTag(htmlParser, elementClose);
            }

        }

        /// <param name="htmlParser"></param>
        /// <param name="elementText"></param>
        public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {

            if (_htmlProcessor != null)
            {
                _htmlProcessor.OnDirective(htmlParser, elementText);
            }

        }

        /// <param name="htmlParser"></param>
        /// <param name="elementText"></param>
        public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {

            if (_htmlProcessor != null)
            {
                _htmlProcessor.OnComment(htmlParser, elementText);
            }

        }

        #endregion
    }
}
