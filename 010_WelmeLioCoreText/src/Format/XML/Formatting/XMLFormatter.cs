/*
 * Pretty-prints parser events to a TextWriter. Tags go on their own lines, indented with tabs by
 * nesting depth, unless Compact is set. A stack of TagEntry records, one per open tag, counts the
 * child elements and text under each open tag. When a tag closes, that count decides whether its
 * end tag goes on a new line. Text from comments and directives is buffered in a TextCompiler and
 * flushed before the next tag. _intOutputPos tracks the characters written and is used to avoid a
 * leading newline. OnBegin must run before the other events, because it resets the position, the
 * count and the stack.
 */
using System;
using System.IO;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Text.Format.HTML.Common;
using WelmeLio.Core.Text.Format.XML.Elements;
using WelmeLio.Core.Text.Format.XML.Interface;
using WelmeLio.Core.Text.Format.XML.PipeLine;
using WelmeLio.Core.Text.Format.Markup.Elements;

namespace WelmeLio.Core.Text.Format.XML.Formatting;

public class XMLFormatter : IXMLProcessor
{
    private readonly StackOutput<TagEntry> _stkTags = new();
    private readonly TextCompiler _textCompiler = new();
    private TextWriter? _textWriter;
    private bool _bCompact;
    private int _nBaseIndent;
    // Running output position (chars) of actuly written/promissed output (with offset 0 at string start)
    private int _intOutputPos;
    /// <summary>
    /// Counts the items written: tags, and non-empty text, comments and directives. While it is
    /// zero, Output_NewLine adds no line break.
    /// </summary>
    private int _intElementCount;

    public XMLFormatter()
    {
    }

    public XMLFormatter(TextWriter textWriter)
    {
        SetTarget(textWriter);
    }

    /// <summary>
    /// While text is buffered, this includes its length plus 2 for the `\r\n` that Output_PurgeText
    /// will write before it, even though nothing has been written yet.
    /// </summary>
    public int OutputPosition => _textCompiler.Length > 0 ? _intOutputPos + _textCompiler.Length + 2 : _intOutputPos;

    public bool Compact
    {
        set => _bCompact = value;
        get => _bCompact;
    }
    public int BaseIndent
    {
        set
        {
            value = Math.Max(0, value);
            _nBaseIndent = value;
        }
        get => _nBaseIndent;
    }
    public int Indent => _stkTags.Count;

    #region Public Section - IXmlProcessor

    public void SetTarget(TextWriter textWriter)
    {
        _textWriter = textWriter;
    }

    public void OnBegin(IXMLParser _)
    {
        _intOutputPos = 0;
        _intElementCount = 0;

        _stkTags.Clear();
    }
    public void OnEnd(IXMLParser _)
    {
        Output_PurgeText();
        // Ends non-empty, non-compact output with a line break.
        if (!_bCompact && _intOutputPos > 0) {
            _textWriter!.Write("\r\n");
        }
        _stkTags.Clear();
    }


    public void OnOpenTag(IXMLParser _, XMLElementOpen elementOpen, bool bSingle)
    {
        // Every open ancestor's ElementCount goes up before this tag is pushed. That lets each
        // parent know it has child elements, so its end tag later goes on its own line.
        Stack_IncElementCount();

        Output_PurgeText();
        // The open tag is written before Stack_Add. Its indent therefore equals the parent's
        // depth: for BaseIndent 1 inside two open tags, that is 3 tabs.
        OutputValue(elementOpen.ToMarkUp(), !_bCompact, true);
        if (!bSingle)
            Stack_Add(elementOpen);

        _textCompiler.FormatOutput = true;
        _intElementCount++;
    }

    public void OnTextBlock(IXMLParser _, XMLElementText elementText) 
    { 
        // Text is written directly and counted only into the ancestors' TextSize. TextSize does
        // not affect ElementCount, so `<a>text</a>` stays on one line.
        _textWriter!.Write(elementText.Content);
        int nAmount = elementText.Content.Length;
        _intOutputPos += nAmount;
        Stack_IncTextSize(nAmount);
        if (nAmount > 0)
            _intElementCount++;
    }

    public void OnCloseTag(IXMLParser _, XMLElementClose elementClose)
    {

        // The entry is popped before the end tag is written, so the end tag is indented at the
        // same depth as its open tag. The end tag starts a new line only if a child element was
        // seen. If no stack entry matched, it is appended on the same line.
        TagEntry? tagEntry = Stack_Remove(elementClose);
        bool bClose = (tagEntry != null) && tagEntry.ElementCount > 0;
        Output_PurgeText();
        OutputValue(elementClose.ToMarkUp(), bClose, true);
        _textCompiler.FormatOutput = true;
        _intElementCount++;
    }

    public void OnDirective(IXMLParser _, XMLElementText elementText)
    {
        // FormatOutput is turned off so the markup is buffered as written. The previous setting is
        // then restored, and the buffer is flushed right away.
        bool bFormatOutput = _textCompiler.FormatOutput;
        _textCompiler.FormatOutput = false;
        int nSize = _textCompiler.WriteText(elementText.ToMarkUp());
        _textCompiler.FormatOutput = bFormatOutput;
        Output_PurgeText();
        Stack_IncTextSize(nSize);
        if (nSize > 0)
            _intElementCount++;
    }

    public void OnComment(IXMLParser _, XMLElementText elementText)
    {
        bool bFormatOutput = _textCompiler.FormatOutput;
        _textCompiler.FormatOutput = false;
        int nSize = _textCompiler.WriteText(elementText.ToMarkUp());
        _textCompiler.FormatOutput = bFormatOutput;
        Output_PurgeText();
        Stack_IncTextSize(nSize);
        if (nSize > 0)
            _intElementCount++;
    }

    #endregion Public Section - IXmlProcessor


    #region

    /// <summary>
    /// Returns the number of characters written, not counting any newline or indent. An empty
    /// string writes nothing, not even the newline.
    /// </summary>
    private int OutputValue(string strOut, bool bNewLine, bool bIndent)
    {
        if (string.IsNullOrEmpty(strOut)) {
            return 0;
        }
        if (bNewLine) {
            Output_NewLine(bIndent);
        }
        _textWriter!.Write(strOut);
        _intOutputPos += strOut.Length;
        return strOut.Length;
    }

    /// <summary>
    /// Write any buffered textout output to the <see cref="TextWriter"/> stream
    /// </summary>
    private bool Output_PurgeText()
    {
        if (_textCompiler.Length > 0) {
            // Buffered text always starts on a fresh line, without tab indent.
            Output_NewLine(false);
            string strLine = _textCompiler.Compile();
            _textWriter!.Write(strLine);
            _intOutputPos += strLine.Length;
            return true;
        }
        return false;
    }

    private void Output_NewLine(bool bIndent)
    {
        if (_bCompact) {
            return;
        }
        // At position 0, or before any element has been counted, no break is written, so the
        // output never starts with a blank line.
        if (_intOutputPos == 0) {
            return;
        }
        if (_intElementCount == 0) {
            return;
        }
        _textWriter!.Write("\r\n");
        _intOutputPos += 2;
        if (bIndent) {
            string s_tabs = new('\t', _nBaseIndent + _stkTags.Count);
            _textWriter.Write(s_tabs);
            _intOutputPos += s_tabs.Length;
        }
    }

    private void Stack_Add(XMLElement xmlElement)
    {
        _stkTags.Push(new TagEntry(xmlElement));
        _textCompiler.Indent = _stkTags.Count;
    }

    private void Stack_IncElementCount()
    {
        foreach (TagEntry tagEntry in _stkTags) {
            tagEntry.ElementCount++;
        }
    }

    private void Stack_IncTextSize(int nAmount)
    {
        if (nAmount == 0) {
            return;
        }
        foreach (TagEntry tagEntry in _stkTags) {
            tagEntry.TextSize += nAmount;
        }
    }

    /// <summary>
    /// Prefers the open tag linked to the end tag, found by ID. Otherwise it matches names
    /// ordinally, and if several entries share the name, the last one seen in enumeration wins. The
    /// chosen ID goes to PopUnwind, whose result is returned. If nothing matches, it returns null
    /// and the stack is left as it is. In every case, the compiler's indent is reset to the
    /// remaining depth.
    /// </summary>
    private TagEntry? Stack_Remove(XMLElement xmlElement)
    {
        TagEntry? tagEntry = null;

        if (_stkTags.Count > 0) {
            ulong ulngTag = 0;
            bool bFound = false;
            XMLElementClose? elementClose = xmlElement as XMLElementClose;
            if (elementClose?.OpenTag != null) {
                ulngTag = elementClose.OpenTag.ID;
                bFound = true;
            }
            if (!bFound) {
                foreach (TagEntry tempEntry in _stkTags) {
                    if (string.Equals(tempEntry.Element.Name, xmlElement.Name, StringComparison.Ordinal)) {
                        ulngTag = tempEntry.Element.ID;
                        bFound = true;
                    }
                }
            }
            if (bFound) {
                tagEntry = _stkTags.PopUnwind(ulngTag);
            }
        }
        _textCompiler.Indent = _stkTags.Count;
        return tagEntry;
    }


    /// <summary>
    /// Records, per open tag, how many child elements and how many characters of text were seen
    /// while it stayed open. WasEmpty is true only when both are zero.
    /// </summary>
    private class TagEntry : IElementWrapper
    {
        private readonly XMLElement _xmlElement;
        private int _intElementCount;
        private int _intTextLength;

        public TagEntry(XMLElement xmlElement)
        {
            _xmlElement = xmlElement;
        }

        public XMLElement Element => _xmlElement;

        public int ElementCount
        {
            get => _intElementCount;
            set => _intElementCount = value;
        }

        public int TextSize
        {
            get => _intTextLength;
            set => _intTextLength = value;
        }

        public bool WasEmpty()
        {
            return (_intElementCount == 0) && (_intTextLength == 0);
        }
    }

    #endregion
}
