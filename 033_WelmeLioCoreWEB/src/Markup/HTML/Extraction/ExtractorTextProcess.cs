/*
 * Collects the readable text of an HTML parse and passes it to a callback one chunk at a time. The
 * parser calls the IHTMLProcessor methods as it walks the markup. Each text block is decoded and
 * appended to a shared buffer, with runs of whitespace collapsed to single spaces. A br tag, or
 * the close of a block-level tag such as p, div, li or td, sends the buffered text to the
 * callback. OnBegin resets the state, and OnEnd sends whatever text remains.
 */
using System;
using System.Text;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Common;
using WelmeLio.Core.WEB.Markup.HTML.Interface;

namespace WelmeLio.Core.WEB.Markup.HTML.Extraction
{
    public class ExtractorTextProcess : IHTMLProcessor
    {
        private readonly Action<string> _actionText;
        /// <summary>
        /// Set when an html open tag is seen and cleared only by OnBegin; while set, text must also
        /// sit inside body, so fragments without an html tag keep text anywhere.
        /// </summary>
        private bool _bHaveHTMLTag;
        private readonly StringBuilder _bufferText = new StringBuilder();
        private readonly HTMLTextDecoder _textDecoder = new HTMLTextDecoder();

        public ExtractorTextProcess(Action<string> actionText)
        {
            _actionText = actionText;
        }

        public void OnBegin(IHTMLParser htmlParser)
        {
            // Clears text and the flag left from an earlier parse, so one instance can be reused.
            _bufferText.Length = 0;
            _bHaveHTMLTag = false;
        }

        public void OnEnd(IHTMLParser htmlParser)
        {
            BufferOutput();
        }

        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
            switch (elementOpen.NameID)
            {
                case TagID.br:
                    BufferOutput();
                    break;
                case TagID.html:
                    _bHaveHTMLTag = true;
                    break;
            }
        }

        public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            // Text nested anywhere under style or script is never kept, whether or not an html tag
            // was seen.
            bool bKeep = !htmlParser.TagStack.Contains(TagID.style) && !htmlParser.TagStack.Contains(TagID.script);

            if (bKeep && _bHaveHTMLTag)
            {
                bKeep = htmlParser.TagStack.Contains(TagID.body);
            }

            if (bKeep)
            {
                BufferAdd(elementText.Content);
            }
        }

        public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
            switch (elementClose.NameID)
            {
                case TagID.div:
                case TagID.h1:
                case TagID.h2:
                case TagID.h3:
                case TagID.h4:
                case TagID.h5:
                case TagID.h6:
                case TagID.li:
                case TagID.ol:
                case TagID.p:
                case TagID.td:
                case TagID.tr:
                case TagID.ul:
                    BufferOutput();
                    break;
            }
        }

        public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            // nothing to do
        }

        public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            // nothing to do
        }

        private void BufferAdd(string strSource)
        {
            string strBuffer = _textDecoder.Decode(strSource);

            if (!string.IsNullOrEmpty(strBuffer))
            {
                int i;

                // Joins the new chunk to earlier text with one space. For example, "Hello"
                // followed by "  world \n" becomes "Hello world".
                BufferAddSpace();

                for (i = 0; i < strBuffer.Length; i++)
                {
                    char cItem = strBuffer[i];

                    if (char.IsWhiteSpace(cItem))
                    {
                        BufferAddSpace();
                    }
                    else
                    {
                        _bufferText.Append(cItem);
                    }
                }

                // Removes at most one character, which is enough because BufferAddSpace never
                // appends two spaces in a row. The next chunk adds its own separator.
                BufferTrimSpace();
            }
        }

        private void BufferOutput()
        {
            // An empty buffer is skipped, so closing several block tags in a row emits no empty
            // strings.
            if (_bufferText.Length > 0)
            {
                _actionText.Invoke(_bufferText.ToString());
                _bufferText.Length = 0;
            }
        }

        private void BufferAddSpace()
        {
            // No leading space is ever written, because a flushed or fresh buffer starts empty.
            if (_bufferText.Length == 0)
            {
                return;
            }

            if (_bufferText[_bufferText.Length - 1] == ' ')
            {
                return;
            }

            _bufferText.Append(' ');
        }

        private void BufferTrimSpace()
        {
            if (_bufferText.Length == 0)
            {
                return;
            }

            if (_bufferText[_bufferText.Length - 1] != ' ')
            {
                return;
            }

            _bufferText.Length -= 1;
        }
    }
}
