/*
 * Receives parser callbacks and writes the HTML back out to a TextWriter with line breaks and tab
 * indentation. Inline tags, text, directives and comments are gathered in a TextCompiler buffer,
 * which is flushed as a block before the next non-inline tag and at the end. Other tags go to
 * their own lines, indented by BaseIndent plus the number of open tags held in a stack whose
 * entries count the content seen inside each tag. While a pre or code tag is on that stack,
 * formatting is turned off and text is written out raw. OnBegin must be called before the other
 * callbacks so that the counters and the stack start empty.
 */
using System.IO;

using WelmeLio.Core.Text.Serialisation.Markup.HTML.Common;

namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Formating
{
    public class HTMLFormatter : Interface.IHTMLFormater
    {
        private readonly TextWriter _textWriter;

        /// <summary>
        /// Characters written so far, including line breaks and tabs; the element count stays zero
        /// until something has been written, which keeps a line break from appearing before the
        /// first output.
        /// </summary>
        private int _intOutputPos = 0;
        private int _intElementCount = 0;


        /// <summary>
        /// False while pre or code is on the tag stack; it is recomputed on each non-inline open
        /// and on each close.
        /// </summary>
        private bool _bFormatOutput;

        private int _nBaseIndent = 0;

        /// <summary>
        /// Holds only non-inline tags that have a closing tag; its depth is both the tab count and
        /// the TextCompiler's Indent.
        /// </summary>
        private readonly Common.StackOutput<TagEntry> _stkTags = new Common.StackOutput<TagEntry>();
        private readonly TagID[] _atiFormatTags = new[] {TagID.pre, TagID.code};

        private readonly TextCompiler _textCompiler = new TextCompiler();

        public HTMLFormatter(TextWriter textWriter)
        {
            _textWriter = textWriter;
        }

        public int OutputPosition
        {
            get
            {
                // Counts pending buffered text plus the two characters of the line break
                // Output_PurgeText writes before it.
                if (_textCompiler.Length > 0)
                    return _intOutputPos + _textCompiler.Length + 2;

                return _intOutputPos;
            }
        }

        public int BaseIndent
        {
            get { return _nBaseIndent; }
            set
            {
                // Negative values are clamped to zero so the tab string length in Output_NewLine
                // is never negative.
                value = System.Math.Max(0, value);
                _nBaseIndent = value;
            }
        }

        public int Indent
        {
            get { return _stkTags.Count; }
        }

        public void OnBegin(Interface.IHTMLParser htmlParser)
        {
            // BaseIndent is kept, so a caller can set it once before several documents.
            _intOutputPos = 0;
            _intElementCount = 0;
            _bFormatOutput = true;
            _stkTags.Clear();
        }

        public void OnEnd(Interface.IHTMLParser htmlParser)
        {
            // Flushes text still held in the compiler so the document's tail is not lost.
            Output_PurgeText();

            _stkTags.Clear();
        }

        public void OnOpenTag(Interface.IHTMLParser htmlParser, Elements.HTMLElementOpen elementOpen, bool bSingle)
        {
            // Inline tags go into the text buffer and only grow the text size of the open tags.
            if (_bFormatOutput && elementOpen.NameID.IsInline())
            {
                var nAppend = _textCompiler.WriteInline(elementOpen.ToMarkUp());
                Stack_IncTextSize(nAppend);
            }
            else
            {
                // Counted before the push so the new tag starts at zero and only its ancestors see
                // it as content.
                Stack_IncElementCount();

                Output_PurgeText();
                OutputValue(elementOpen.ToMarkUp(), _bFormatOutput, true);

                // Void tags and self-closed tags are written but never pushed, so they add no
                // indentation.
                if (!bSingle && elementOpen.NameID.HasClose())
                    Stack_Add(elementOpen);

                // Opening pre turns off formatting for following callbacks until the closing tag.
                _bFormatOutput = !_stkTags.ContainsAny(_atiFormatTags);
                _textCompiler.FormatOutput = !elementOpen.NameID.FormatedInnerText();

                _intElementCount++;
            }
        }


        /// <summary>
        /// Unformatted text bypasses the buffer, so whitespace inside pre reaches the writer
        /// unchanged.
        /// </summary>
        public void OnTextBlock(Interface.IHTMLParser htmlParser, Elements.HTMLElementText elementText)
        {
            int nAppend;
            if (_bFormatOutput)
                nAppend = _textCompiler.WriteText(elementText.Content);
            else
            {
                _textWriter.Write(elementText.Content);
                nAppend = elementText.Content.Length;
                _intOutputPos += nAppend;
            }

            Stack_IncTextSize(nAppend);

            if (nAppend > 0)
                _intElementCount++;
        }

        public void OnCloseTag(Interface.IHTMLParser htmlParser, Elements.HTMLElementClose elementClose)
        {
            // Recomputed while the closing tag is still on the stack, so closing a pre leaves
            // formatting off: bNewLine becomes false and the closing tag follows the content
            // directly.
            _bFormatOutput = !_stkTags.ContainsAny(_atiFormatTags);
            if (_bFormatOutput && elementClose.NameID.IsInline())
            {
                var nAppend = _textCompiler.WriteInline(elementClose.ToMarkUp());
                Stack_IncTextSize(nAppend);
            }
            else
            {
                var tagEntry = Stack_Remove(elementClose);

                // A tag with no content closes on the same line, so an empty div is written as one
                // line; with no matching open tag the line break follows the formatting flag.
                var bNewLine = (_bFormatOutput && tagEntry != null ? !tagEntry.WasEmpty() : _bFormatOutput);

                Output_PurgeText();
                OutputValue(elementClose.ToMarkUp(), bNewLine, true);

                // Restores normal text formatting after a block closes, undoing the switch made
                // when a pre, code, script or style tag opened.
                _textCompiler.FormatOutput = true;
                _intElementCount++;
            }
        }


        public void OnDirective(Interface.IHTMLParser htmlParser, Elements.HTMLElementText elementText)
        {
            // Formatting is switched off only for this write and then restored, so the directive's
            // markup is buffered exactly as given and flushed at once.
            var bFormat = _textCompiler.FormatOutput;
            _textCompiler.FormatOutput = false;

            var nAppend = _textCompiler.WriteText(elementText.ToMarkUp());

            _textCompiler.FormatOutput = bFormat;

            Output_PurgeText();
            Stack_IncTextSize(nAppend);

            if (nAppend > 0)
                _intElementCount++;
        }

        public void OnComment(Interface.IHTMLParser htmlParser, Elements.HTMLElementText elementText)
        {
            var bFormat = _textCompiler.FormatOutput;
            _textCompiler.FormatOutput = false;

            var nAppend = _textCompiler.WriteText(elementText.ToMarkUp());

            _textCompiler.FormatOutput = bFormat;

            Output_PurgeText();
            Stack_IncTextSize(nAppend);

            if (nAppend > 0)
                _intElementCount++;
        }

        #region Output =======

        /// <summary>
        /// Wraps an open tag with counters that decide whether its closing tag goes on its own
        /// line.
        /// </summary>
        private class TagEntry : Interface.IElementWrapper
        {
            private readonly Elements.HTMLElement _htmlElement;

            public TagEntry(Elements.HTMLElement htmlElement)
            {
                _htmlElement = htmlElement;
            }

            #region Access ===
            public Elements.HTMLElement Element
            {
                get { return _htmlElement; }
            }


            private int _intElementCount = 0;

            public int ElementCount
            {
                get { return _intElementCount; }
                set { _intElementCount = value; }
            }


            private int _intTextLength = 0;

            public int TextSize
            {
                get { return _intTextLength; }
                set { _intTextLength = value; }
            }


            #endregion

            /// <summary>
            /// Empty means neither a non-inline element nor any text characters were added while
            /// this tag was open.
            /// </summary>
            public bool WasEmpty()
            {
                return (_intElementCount == 0 && _intTextLength == 0);
            }
        }

        #endregion ===========

        #region Output =======
        private int OutputValue(string strOut, bool bNewLine, bool bIndent)
        {
            // Empty markup writes nothing, not even the line break.
            if (string.IsNullOrEmpty(strOut))
                return 0;

            if (bNewLine)
                Output_NewLine(bIndent);

            _textWriter.Write(strOut);
            _intOutputPos += strOut.Length;

            return strOut.Length;
        }

        public bool Output_PurgeText()
        {
            if (_textCompiler.Length > 0)
            {
                // The pending text starts a new line without tabs here; its indentation comes from
                // the depth given to the compiler through its Indent property.
                Output_NewLine(false);

                var strOut = _textCompiler.Compile();
                _textWriter.Write(strOut);
                _intOutputPos += strOut.Length;
                return true;
            }
            return false;
        }

        protected void Output_NewLine(bool bIndent)
        {
            // No line break before the first element, so the output does not begin with an empty
            // line.
            if (_intElementCount == 0) return;

            _textWriter.Write("\r\n");
            _intOutputPos += 2;

            if (bIndent)
            {
                // With BaseIndent 1 and two open tags, three tabs are written.
                var strIndent = new string('\t', _nBaseIndent + _stkTags.Count);
                _textWriter.Write(strIndent);
                _intOutputPos += strIndent.Length;
            }
        }
        #endregion ===========

        #region Stack ========
        private void Stack_Add(Elements.HTMLElement htmlElement)
        {
            _stkTags.Push(new TagEntry(htmlElement));

            _textCompiler.Indent = _stkTags.Count;
        }

        private void Stack_IncElementCount()
        {
            // Every open tag gets one more, so each tag's count covers all the non-inline elements
            // nested anywhere inside it.
            foreach (var tagEntry in _stkTags) ++tagEntry.ElementCount;
        }

        private void Stack_IncTextSize(int nAmount)
        {
            // Zero-length writes are ignored so an empty text block cannot make a tag look
            // non-empty.
            if (nAmount == 0) return;
            foreach (var tagEntry in _stkTags) tagEntry.TextSize += nAmount;
        }


        private TagEntry Stack_Remove(Elements.HTMLElement htmlElement)
        {
            TagEntry tagEntry = null;

            // PopUnwind also drops any unclosed tags inside the matching one; if there is no match
            // the stack is left as it is and null is returned.
            if (_stkTags.Count > 0)
                tagEntry = _stkTags.PopUnwind(htmlElement.NameID);

            // The compiler's indent is kept equal to the stack depth after every removal.
            _textCompiler.Indent = _stkTags.Count;
            return tagEntry;
        }
        #endregion ===========
    }
}
