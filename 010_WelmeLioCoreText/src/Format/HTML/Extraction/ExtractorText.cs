/*
 * Turns parser callbacks into plain text on a TextWriter, one line at a time. Decoded text goes
 * into a line buffer where whitespace runs shrink to one space. Block tags only request newlines,
 * and those are written just before the next character, so the latest request sets the gap. Lists
 * and tables keep small stacks for numbering, indenting and tab separators between cells. OnBegin
 * must run first to bind the writer given to the constructor or SetTarget; OnEnd writes the last
 * line, flushes and resets.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using WelmeLio.Core.WEB.Markup.HTML.Common;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;

namespace WelmeLio.Core.WEB.Markup.HTML.Extraction
{
    // class ExtractorText ==================================================
    public class ExtractorText : IHTMLProcessor
    {
        // boxes ----------------------------------------------------
        private class TablePosition
        {
            /// <summary>
            /// Both fields start at -1 in TableStack_Push, so the first row and the first cell in a
            /// row both become index 0.
            /// </summary>
            public int Row;
            public int Column;
        }

        // private ------------------------------------------
        private TextWriter               _textWriterOut;
        /// <summary>
        /// The writer used during one run; OnBegin copies it from _textWriterOut and OnEnd sets it
        /// back to null.
        /// </summary>
        private TextWriter               _textWriter;
        private readonly HTMLTextDecoder _textDecoder = new HTMLTextDecoder();

        // buffering variables
        private int     _nIndent;
        /// <summary>
        /// Holds the current line, including the pending newlines and indent tabs that WriteChar
        /// puts in front of its first character.
        /// </summary>
        private readonly StringBuilder _acLineBuffer = new StringBuilder();
        /// <summary>
        /// Counts lines already written; while it is zero no newlines go before the first line, so
        /// the output never starts blank.
        /// </summary>
        private int     _intLineCount;
        /// <summary>
        /// Newlines owed before the next character; each WriteLine call overwrites it, so the last
        /// request before new text wins.
        /// </summary>
        private int     _intNLPending;

        // (state) stacks
        private readonly List<int>              _stkListPositions  = new List<int>();
        /// <summary>
        /// One entry per open table, with the innermost table last.
        /// </summary>
        private readonly List<TablePosition>    _stkTablePositions = new List<TablePosition>();

        // (state) variables
        private bool    _bHaveHTMLTag;

        // constructors -------------------------------------
        public ExtractorText()
        {
        }
        public ExtractorText(TextWriter textWriter)
        {
            _textWriterOut = textWriter;
        }

        // properties ---------------------------------------
        public TextWriter Output
        {
            get { return _textWriterOut; }
        }

        // methods ------------------------------------------
        public void SetTarget(TextWriter textWriter)
        {
            // Takes effect only at the next OnBegin, because that is where _textWriter is copied
            // from this field.
            _textWriterOut = textWriter;
        }

        // IHTMLProcessor -----------------------------------
        public void OnBegin(IHTMLParser htmlParser)
        {
            ResetState();
            // Runs after ResetState, so the writer for this run is bound to a clean buffer and
            // empty stacks.
            _textWriter = _textWriterOut;
        }
        public void OnEnd(IHTMLParser htmlParser)
        {
            // Writes any text left on the line; passing 0 clears the pending newlines, so the
            // output has no trailing newline.
            WriteLine(0);
            _textWriter.Flush();
            _textWriter = null;
            ResetState();
        }
        public void OnOpenTag(IHTMLParser       htmlParser,
                              HTMLElementOpen   elementOpen,
                              bool              bSingle)
        {
            switch (elementOpen.NameID)
            {
                case TagID.html:
                    // Once an html tag has been seen, OnTextBlock keeps only text that is inside
                    // body.
                    _bHaveHTMLTag = true;
                    break;
                case TagID.br:
                    // Ends the current line and leaves one newline pending for the next text.
                    WriteLine();
                    break;
                case TagID.table:
                    TableStack_Push();
                    break;
                case TagID.tr:
                    // Moves to the next row and resets the column to -1, so the first cell of each
                    // row gets no tab in front of it.
                    TableStack_IncRow();
                    break;
                case TagID.td:
                    //
                    // since we are only interested in text, table cells
                    // are just separated by tab characters (\t)
                    //
                    bool bSeparator = (TableStack_IncColumn() > 0);
                    // IncColumn gives 0 for the first cell and -1 with no open table, so only
                    // later cells get a tab; for example, a row with cells a and b writes "a\tb".
                    if (bSeparator)
                    {
                        WriteSeparator();
                    }
                    break;
                case TagID.ol:
                    // 
                    // ordered list : mark the stack state such that
                    // required numbering for nested lists can be tracked
                    // we are retaining 'ordered' info also to choose between
                    // '*' (asterisk) versus %number% in the output
                    //
                    ListStack_Push(true);
                    // The deeper indent applies to lines started after this point; WriteChar adds
                    // the tabs when a line begins.
                    Indent();
                    break;
                case TagID.ul:
                    //
                    // unordered list : use negative numbering ; this is just
                    // basically used to flag list type
                    //
                    ListStack_Push(false);
                    Indent();
                    break;
                case TagID.li:
                    //
                    // the list item is the only place where we use the '*' or
                    // the number (which also increments the counter)
                    //
                    int intNumber = ListStack_Next();
                    // Ends the current line so that each list item starts on its own line.
                    WriteLine();
                    // -1 means an unordered list or no open list, and both show a bullet.
                    if (intNumber == -1)
                    {
                        WriteText("* ");
                    }
                    else
                    {
                        // ListStack_Next returns the number and then increments it, so two items
                        // in an ordered list print "1 " and then "2 ".
                        WriteText(intNumber.ToString(CultureInfo.CurrentCulture));
                        WriteText(" ");
                    }
                    break;
                case TagID.p:
                    //
                    // not planning to handle paragraphs for now
                    //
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

            // The body check applies only if an html tag was seen, so a fragment without one has
            // all its text kept.
            if (bValidTag && _bHaveHTMLTag)
            {
                bValidTag = htmlParser.TagStack.Contains(TagID.body);
            }

            if (bValidTag)
            {
                // Entities are decoded before WriteText, so decoded whitespace is also collapsed.
                WriteText(_textDecoder.Decode(elementText.Content));
            }
        }
        public void OnCloseTag(IHTMLParser      htmlParser,
                               HTMLElementClose elementClose)
        {
            switch (elementClose.NameID)
            {
                case TagID.h1:
                case TagID.h2:
                case TagID.h3:
                case TagID.h4:
                case TagID.h5:
                case TagID.h6:
                    // Leaves two newlines pending, which puts one blank line after a heading when
                    // more text follows.
                    WriteLine(2);
                    break;
                case TagID.p:
                    WriteLine(2);
                    break;
                case TagID.tr:
                    // Each table row ends on its own line.
                    WriteLine();
                    break;
                case TagID.table:
                    TableStack_Pop();
                    break;
                case TagID.ol:
                    // The list entry is popped and the indent reduced, so later items of an outer
                    // list use its own counter.
                    ListStack_Pop();
                    Outdent();
                    break;
                case TagID.ul:
                    ListStack_Pop();
                    Outdent();
                    break;
            }
        }
        public void OnDirective(IHTMLParser      htmlParser,
                                HTMLElementText  elementText)
        {
        }
        public void OnComment(IHTMLParser      htmlParser,
                              HTMLElementText  elementText)
        {
        }

        // private ------------------------------------------
        private void WriteText(string strSource)
        {
            // we want to make sure whitespace chars are removed since all
            // tabs are separators and new lines are newlines, have to take
            // out all the extra characters
            //
            for (int intChar = 0; intChar < strSource.Length; intChar++)
            {
                char cChar = strSource[intChar];

                // Every whitespace character, tabs and newlines included, goes through WriteSpace,
                // so only WriteSeparator and WriteChar's line prefix can put tabs or newlines in
                // the output.
                if (Char.IsWhiteSpace(cChar))
                {
                    WriteSpace();
                }
                else
                {
                    WriteChar(cChar);
                }
            }
        }
        // ----------------------------------------------
        private void WriteSpace()
        {
            // Whitespace at the start of a line is dropped, and a run of whitespace adds at most
            // one space.
            if (_acLineBuffer.Length > 0)
            {
                if (_acLineBuffer[_acLineBuffer.Length-1] != ' ')
                {
                    _acLineBuffer.Append(' ');
                }
            }
        }
        // -------------------------------------------
        private void WriteSeparator()
        {
            // Goes through WriteChar rather than WriteSpace so that the tab is not merged with
            // spaces; if the buffer is empty, the line prefix comes first.
            WriteChar('\t');
        }
        // --------------------------------------------------
        private void WriteChar(char cSource)
        {
            //
            // leading spaces for new lines determined by the
            // indent level
            //
            if (_acLineBuffer.Length == 0)
            {
                // Newlines are added only when an earlier line was written and this is the first
                // character of a new line.
                if (_intLineCount > 0)
                {
                    //
                    // the number of newlines is delayed to capture any
                    // new block tags that are encountered that specify
                    // their spacing rules implicitly after themselves
                    //
                    do
                    {
                        // For example, after a closing h1 two newlines are pending, so the next
                        // text starts after one blank line.
                        _acLineBuffer.AppendLine();
                        _intNLPending--;
                    }
                    while (_intNLPending > 0);
                }
                // Indent tabs come after the newlines, using the indent level that holds when the
                // line starts.
                _acLineBuffer.Append('\t', _nIndent);
            }

            _acLineBuffer.Append(cSource);
        }
        // ------------------------------------------------
        private void WriteLine(int intLines = 1)
        {
            // An empty buffer writes nothing and is not counted, so repeated WriteLine calls only
            // reset the pending newline count.
            if (_acLineBuffer.Length > 0)
            {
                _textWriter.Write(_acLineBuffer.ToString());
                _acLineBuffer.Length = 0;

                _intLineCount++;
            }

            //
            // set the number of lines to output, but only just before
            // the next char is encountered; this way the line spacing
            // requests can capture new block spacings
            //
            _intNLPending = Math.Max(0, intLines);
        }
        // ------------------------------------------------
        private void Indent()
        {
            _nIndent++;
        }
        // -------------------------------------------------
        private void Outdent()
        {
            _nIndent--;
            // Clamped so that extra closing list tags cannot make the indent negative.
            _nIndent = Math.Max(0, _nIndent);
        }
        // -----------------------------------------------------
        private void ListStack_Push(bool bOrdered)
        {
            // Ordered lists start their counter at 1; -1 marks an unordered list.
            _stkListPositions.Add(bOrdered ? 1 : -1);
        }
        // ----------------------------------------------
        private int ListStack_Next()
        {
            int intResults = -1;
            int intIndex = _stkListPositions.Count - 1;

            if (intIndex >= 0)
            {
                intResults = _stkListPositions[intIndex];
                // Only ordered counters move forward, so an unordered list returns -1 every time.
                if (intResults > -1)
                {
                    _stkListPositions[intIndex] = intResults + 1;
                }
            }

            return intResults;
        }
        // ---------------------------------------------
        private void ListStack_Pop()
        {
            // Popping an empty stack does nothing, so a closing list tag with no opening one has
            // no effect.
            int intIndex = _stkListPositions.Count - 1;
            if (intIndex >= 0)
            {
                _stkListPositions.RemoveAt(intIndex);
            }
        }
        // --------------------------------------------------
        private void TableStack_Push()
        {
            // Starting at -1 lets the first tr or td raise the index to 0.
            TablePosition tableNext = new TablePosition
                      {
                          Row = -1,
                          Column = -1
                      }; 
            _stkTablePositions.Add(tableNext);
        }
        // --------------------------------------------------
        private int TableStack_IncRow()
        {
            int intIndex = _stkTablePositions.Count - 1;

            if (intIndex >= 0)
            {
                TablePosition tableNext = _stkTablePositions[intIndex];

                tableNext.Row++;
                // Resetting the column makes the first td of the new row return 0.
                tableNext.Column = -1;

                return tableNext.Row;
            }

            return -1;
        }
        // ---------------------------------------------------
        private int TableStack_IncColumn()
        {
            int intIndex = _stkTablePositions.Count - 1;
            if (intIndex >= 0)
            {
                TablePosition tableNext = _stkTablePositions[intIndex];
                // If no tr came first, the first td still goes from -1 to 0.
                tableNext.Column++;
                return tableNext.Column;
            }
            return -1;
        }
        // -----------------------------------------------
        private void TableStack_Pop()
        {
            // A closing table tag with no open table does nothing.
            int intIndex = _stkTablePositions.Count - 1;
            if (intIndex >= 0)
            {
                _stkTablePositions.RemoveAt(intIndex);
            }
        }
        // -------------------------------------------
        private void ResetState()
        {
            // Called from both OnBegin and OnEnd, so any text left in the buffer is thrown away
            // without being written.
            _nIndent = 0;
            _acLineBuffer.Length = 0;
            _intLineCount = 0;
            _intNLPending = 0;

            _bHaveHTMLTag = false;

            // clear the list and table stacks
            _stkListPositions.Clear();
            _stkTablePositions.Clear();
        }
    }
} // WelmeLio.Core.WEB.Markup.HTML.Extraction
