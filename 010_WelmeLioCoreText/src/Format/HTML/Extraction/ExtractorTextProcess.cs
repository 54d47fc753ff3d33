/*
 * Cuts the parser's text into segments with whitespace collapsed and trimmed, and passes each
 * segment to the callback. Text builds up in one buffer, which is sent to the action and cleared
 * on br, on the close of block tags and lists, and at OnEnd. Text inside style or script is
 * skipped, and once an html tag has been seen only text inside body counts. OnBegin clears the
 * buffer and the html flag.
 */
using System;
using System.Text;
using WelmeLio.Core.Text.Format.HTML.Common;
using WelmeLio.Core.Text.Format.HTML.Constant;
using WelmeLio.Core.Text.Format.HTML.Elements;
using WelmeLio.Core.Text.Format.HTML.Interface;

namespace WelmeLio.Core.Text.Format.HTML.Extraction
{
    // class ExtractorTextProcess ===========================================
    public class ExtractorTextProcess : IHTMLProcessor
    {
        // private --------------------------------------
        private readonly Action<string>              _actionText;
        private readonly HTMLTextDecoder             _textDecoder = new HTMLTextDecoder();
        private readonly StringBuilder               _bufferText = new StringBuilder();
        private bool                                 _bHaveHTMLTag;

        // constructors ---------------------------------
        public ExtractorTextProcess(Action<string>  actionText)
        {
            // Called once per segment and never with an empty string, because BufferOutput checks
            // the length first.
            _actionText = actionText;
        }

        // IHTMLProcessor -------------------------------
        public void OnBegin(IHTMLParser htmlParser)
        {
            _bufferText.Length = 0;
            _bHaveHTMLTag = false;
        }
        public void OnEnd(IHTMLParser htmlParser)
        {
            BufferOutput();
        }
        public void OnOpenTag(IHTMLParser     htmlParser,
                              HTMLElementOpen elementOpen,
                              bool            bSingle)
        {
            switch (elementOpen.NameID)
            {
                case TagID.br:
                    // A line break splits the text, so what comes before and after it reaches the
                    // action as separate strings.
                    BufferOutput();
                    break;
                case TagID.html:
                    _bHaveHTMLTag = true;
                    break;
            }
        }
        public void OnTextBlock(IHTMLParser     htmlParser,
                                HTMLElementText elementText)
        {
            //
            // just ignoring any text that might be in a script or style
            // that is probably not part of the text we want. this doesn't
            // really imply that these have to be ignored, just the default
            // case for this text processor.
            //
            bool bValidTag = (!htmlParser.TagStack.Contains(TagID.style)
                              && !htmlParser.TagStack.Contains(TagID.script));

            if (bValidTag && _bHaveHTMLTag)
            {
                // Applies only after an html tag, so a fragment without one keeps all its text.
                bValidTag = htmlParser.TagStack.Contains(TagID.body);
            }

            if (bValidTag)
            {
                BufferAdd(elementText.Content);
            }
        }
        public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
             switch (elementClose.NameID)
             {
                 case TagID.div:
                 case TagID.td:
                 case TagID.tr:
                 case TagID.li:
                 case TagID.ol:
                 case TagID.ul:
                 case TagID.h1:
                 case TagID.h2:
                 case TagID.h3:
                 case TagID.h4:
                 case TagID.h5:
                 case TagID.h6:
                 case TagID.p:
                     // Closing any of these blocks ends the segment; inline closes such as b or
                     // span leave the text in the same buffer.
                     BufferOutput();
                     break;
             }
        }
        public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {
        }
        public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {
        }

        // private --------------------------------------
        private void BufferAdd(string strSource)
        {
            // we want to make sure whitespace chars are removed since all
            // tabs are separators and new lines are newlines, have to take
            // out all the extra characters
            //
            string strDecoded = _textDecoder.Decode(strSource);
            // Decoding happens before the whitespace pass, so decoded spaces are collapsed too.
            if (String.IsNullOrEmpty(strDecoded))
            {
                return;
            }

            int intChar;
            int intLength = strDecoded.Length;

            // Since each call ends by trimming, the buffer never ends in a space here, so this
            // adds one separator whenever earlier text exists; for example, "Hello " then " world"
            // gives "Hello world".
            BufferAddSpace();

            for (intChar = 0; intChar < intLength; intChar++)
            {
                char cChar = strDecoded[intChar];

                if (Char.IsWhiteSpace(cChar))
                {
                    // A run of whitespace becomes one space, and whitespace at the start of the
                    // buffer is dropped.
                    BufferAddSpace();
                }
                else
                {
                    _bufferText.Append(cChar);
                }
            }

            // Because runs are already collapsed, at most one trailing space is left to remove;
            // text that is all whitespace leaves the buffer as it was.
            BufferTrimSpace();
        }
        // ---------------------------------------
        private void BufferOutput()
        {
            if (_bufferText.Length > 0)
            {
                _actionText(_bufferText.ToString());
                // Clearing the buffer here starts the next segment empty, so no text is sent
                // twice.
                _bufferText.Length = 0;
            }
        }
        private void BufferAddSpace()
        {
            // With nothing in the buffer no space is added, so a segment never starts with a
            // space.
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
            _bufferText.Length--;
        }
    }
} // WelmeLio.Core.Text.Format.HTML.Extraction
