using System;
using System.Text.RegularExpressions;

using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Markup.HTML.Helper;
using WelmeLio.Core.WEB.Markup.HTML.Common;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Meta.Attatched;

namespace WelmeLio.Core.WEB.Markup.HTML.Meta
{
    /// <summary>
    /// Counts visible, decoded, whitespace-free characters. Each element gets the total size of all
    /// text beneath it and the number of text blocks directly inside it. The page total is kept as
    /// well.
    /// </summary>
    public class MetaTextSize : IHTMLProcessor
    {
        private HTMLTextDecoder _textDecoder;
        private Fact<int> _factTextSize;
        private Fact<int> _factTextCount;
        private int _intTotalTextSize;

        /// <summary>
        /// Constructor
        /// </summary>
        public MetaTextSize()
        {
        }

        public int TotalTextSize
        {
            get { return _intTotalTextSize; }
        }

        /// <summary>
        /// This function is called when the IHtmlParser.ProcessSource method is called
        /// </summary>
        /// <param name="htmlParser"></param>
        public void OnBegin(IHTMLParser htmlParser)
        {
            // Only the total is reset here. The per-element facts are registered again, and
            // Register returns any fact that already exists under the same name.
            _intTotalTextSize = 0;
            Initialise(htmlParser);
        }

        /// <summary>
        /// This function is called when the IHtmlParser.ProcessSource method has finished
        /// </summary>
        /// <param name="htmlParser"></param>
        public void OnEnd(IHTMLParser htmlParser)
        {
        }

        /// <summary>
        /// This function is called when an Open tag element is processed
        /// </summary>
        /// <param name="htmlParser"></param>
        /// <param name="elementOpen"></param>
        /// <param name="bSingle"></param>
        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
        }

        /// <summary>
        /// This function is called when a Text block element is processed
        /// </summary>
        /// <param name="htmlParser"></param>
        /// <param name="elementText"></param>
        public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            // Length is measured after entity decoding and with all whitespace removed, so text
            // that is only whitespace adds nothing.
            int intTextLength = CleanText(elementText.Content).Length;
            if (intTextLength > 0)
            {
                // Text anywhere inside a script or style is ignored, not just text directly inside
                // one.
                if (htmlParser.TagStack.Find(MetaFilters.ScriptContainer) != null)
                    return;

                var parentElement = htmlParser.TagStack.LastElement;
                if (parentElement != null)
                    _factTextCount[parentElement]++;

                // Every open element on the stack, the innermost included, gains the size. A
                // parent's size therefore always includes its children's sizes.
                foreach (var parentOfParent in htmlParser.TagStack.Iterate())
                    _factTextSize[parentOfParent] += intTextLength;

                _intTotalTextSize += intTextLength;
            }
         }

        /// <summary>
        /// This function is called when a Close tag element is processed
        /// </summary>
        /// <param name="htmlParser"></param>
        /// <param name="elementClose"></param>
        public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
        }

        /// <summary>
        /// This function is called when a directive element is processed
        /// </summary>
        /// <param name="htmlParser"></param>
        /// <param name="elementText"></param>
        public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {
        }

        /// <summary>
        /// This function is called when a comment element is processed
        /// </summary>
        /// <param name="htmlParser"></param>
        /// <param name="elementText"></param>
        public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {
        }

        #region Implementation

        private void Initialise(IHTMLParser htmlParser)
        {
            _factTextSize = htmlParser.MetaData.Facts.Register<int>("TextSize");
            _factTextCount = htmlParser.MetaData.Facts.Register<int>("TextCount");
        }

        private string CleanText(string htmlText)
        {
            if (string.IsNullOrEmpty(htmlText))
                return string.Empty;

            _textDecoder = _textDecoder ?? new HTMLTextDecoder();
            // The pattern \s* matches empty strings too, but replacing those with nothing has no
            // effect. Only whitespace runs are removed.
            return Regex.Replace(_textDecoder.Decode(htmlText), @"\s*", string.Empty);
        }
        #endregion
    }
}
