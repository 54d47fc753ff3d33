/*
 * Reformats Markdown by taking the parser's element events and writing equivalent, normalized
 * Markdown text to a TextWriter. Write routes each event. Block opens and closes change the
 * nesting state: list frames, quote depth, heading level, and the code and table buffers. Inline
 * events append to one shared StringBuilder, and FlushPending turns that buffer into prefixed
 * output lines. Blank lines between blocks are decided in BeginBlock and EnsureBlockGap from the
 * one-shot flags _tightNext, _suppressGap and _forceGap. Code blocks and tables are held until
 * their close so fence length and column widths can be computed. Each run is bracketed by Reset
 * and Finish, and a writer must be set before any output is produced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using WelmeLio.Core.Text.Format.MarkDown.Constant;
using WelmeLio.Core.Text.Format.MarkDown.Elements;
using WelmeLio.Core.Text.Format.MarkDown.Interface;
using WelmeLio.Core.Text.Format.MarkDown.Mapper;
using WelmeLio.Core.Text.Format.MarkDown.Parsing;

namespace WelmeLio.Core.Text.Format.MarkDown.Formatting
{
    /// <summary>
    /// Reformats Markdown source back into Markdown.
    /// This is a pure reformatter: it reads Markdown, walks the same event stream
    /// the renderers consume, and writes Markdown through a TextWriter in plain
    /// text mode. It never produces HTML.
    /// It reuses the generic Elements/Parsing/Mapper layer and participates in the
    /// ProcessSource contract as an IMarkDownProcessor.
    /// Inline runs are collected in a small buffer so adjacent soft breaks can be
    /// joined onto one logical line. Every hard line break is re-emitted as the
    /// trailing-space form, so a single Enter survives a round trip while a blank
    /// line separates genuine paragraphs.
    /// C# 3.0 / .NET Framework 4.8, no LINQ.
    /// </summary>
    public class MarkDownFormatter : IMarkDownFormatter, IMarkDownProcessor
    {
        // Internal stand-in for a space inside built syntax, swapped back to a space
        // only when assembled text is finally written. Keeping these spaces as a
        // distinct character stops edge trimming and space collapsing from touching them.
        private const char SpaceHolder = '\u0001';

        /// <summary>
        /// Destination of all output; WriteRaw and WriteNewLine write to it directly.
        /// </summary>
        private TextWriter _textWriter;
        /// <summary>
        /// When true, EnsureBlockGap writes no blank line between blocks unless _forceGap asks for
        /// one.
        /// </summary>
        private bool _compact;
        /// <summary>
        /// Number of tabs AppendBaseIndent puts at the start of every content line and every blank
        /// line.
        /// </summary>
        private int _baseIndent;

        // Gap/blank machinery.
        private int _outputPos;
        /// <summary>
        /// Set by WriteNewLine and cleared by WriteRaw; a partial line is ended before the next
        /// content line or at Finish.
        /// </summary>
        private bool _atLineStart = true;
        /// <summary>
        /// Passed to BeginBlock as the tight flag so the next block gets no blank line; list opens,
        /// item closes and inner list closes set it, and other block closes clear it.
        /// </summary>
        private bool _tightNext;
        /// <summary>
        /// Set by OpenQuote so the quote's first block follows without its own gap; BeginBlock
        /// clears it after one use.
        /// </summary>
        private bool _suppressGap;
        /// <summary>
        /// Requests a blank line even in tight or compact mode; raw markup blocks set it, and so
        /// does a paragraph or rule that follows a paragraph in compact mode. EnsureBlockGap
        /// consumes it.
        /// </summary>
        private bool _forceGap;
        /// <summary>
        /// True when the most recently closed flow block was a paragraph rather than a heading;
        /// BeginBlock clears it.
        /// </summary>
        private bool _paragraphEnded;
        /// <summary>
        /// An item has opened but its marker has not been written yet; TakeMarker clears it once
        /// LinePrefix(true) writes the marker.
        /// </summary>
        private bool _markerPending;
        /// <summary>
        /// Inline run being assembled. Spaces inside built syntax are held as SpaceHolder and hard
        /// breaks as '\n' until FlushPending or CloseCell drains the buffer.
        /// </summary>
        private readonly StringBuilder _inline = new StringBuilder();

        // Nesting controls.
        private readonly List<ListFrame> _lists = new List<ListFrame>();
        /// <summary>
        /// Number of open block quotes; QuoteMarks writes this many '&gt;' characters.
        /// </summary>
        private int _quoteDepth;
        /// <summary>
        /// 1 to 6 while a heading is open, 0 otherwise; EmitInline uses it for the '#' run and the
        /// hanging indent.
        /// </summary>
        private int _headingLevel;
        /// <summary>
        /// While set, text goes to _codeLines, break events are ignored, and FlushPending does
        /// nothing.
        /// </summary>
        private bool _inCode;
        /// <summary>
        /// Info string written after the opening fence; trimmed when the block is written.
        /// </summary>
        private string _codeInfo = String.Empty;
        /// <summary>
        /// Body lines collected until CloseCode writes the whole block at once.
        /// </summary>
        private readonly List<string> _codeLines = new List<string>();
        /// <summary>
        /// While set, FlushPending does nothing, so cell text stays in _inline until CloseCell
        /// takes it.
        /// </summary>
        private bool _inTable;
        private readonly List<TableRow> _rows = new List<TableRow>();
        /// <summary>
        /// Row being filled; null between rows.
        /// </summary>
        private TableRow _row;
        private bool _inCell;
        /// <summary>
        /// Alignment parameter of the open cell, stored with its text and used by CloseTable for
        /// the whole column.
        /// </summary>
        private string _cellAlign = String.Empty;
        /// <summary>
        /// Number of open link elements whose inner events are being skipped, because each link was
        /// already written from its label parameter.
        /// </summary>
        private int _skipLink;
        /// <summary>
        /// Offset in _inline where a captured link body begins, or -1 when no capture is open;
        /// CloseLink cuts the body from there.
        /// </summary>
        private int _captureStart = -1;
        private bool _captureImage;
        private string _captureDest = String.Empty;
        private string _captureTitle = String.Empty;

        /// <summary>
        /// With this constructor, SetTarget must be called before formatting.
        /// </summary>
        public MarkDownFormatter()
        {
        }

        public MarkDownFormatter(TextWriter textWriter)
        {
            SetTarget(textWriter);
        }

        /// <summary>Current number of characters written.</summary>
        public int OutputPosition
        {
            // Counts the characters passed to the writer, each "\r\n" counting as two.
            get { return _outputPos; }
        }

        /// <summary>
        /// Collapse blank block lines. With it off, blocks keep loose spacing.
        /// Blank lines around raw markup blocks, and after a paragraph that a
        /// paragraph or rule follows, are never collapsed.
        /// </summary>
        public bool Compact
        {
            get { return _compact; }
            set { _compact = value; }
        }

        /// <summary>Tab levels to prepend to each output line.</summary>
        public int BaseIndent
        {
            get { return _baseIndent; }
            // Negative values are stored as 0, so AppendBaseIndent never builds a negative-length
            // string.
            set { _baseIndent = Math.Max(0, value); }
        }

        /// <summary>
        /// Can be called between runs to send the next document to a different writer.
        /// </summary>
        public void SetTarget(TextWriter textWriter)
        {
            _textWriter = textWriter;
        }

        /// <summary>Reformat a Markdown string with the default parser.</summary>
        public void Format(string strSource)
        {
            Format(strSource, new MarkDownParser());
        }

        /// <summary>Reformat a Markdown string with the supplied parser.</summary>
        public void Format(string strSource, IMarkDownParser parser)
        {
            // A null parser falls back to the default one, and a null source is formatted as empty
            // text.
            if (parser == null)
            {
                parser = new MarkDownParser();
            }
            if (strSource == null)
            {
                strSource = String.Empty;
            }

            // Passes this instance as the processor, so the events the parser reports arrive at
            // OnBegin, OnElement and OnEnd.
            parser.ProcessSource(strSource, this);
        }

        public void OnBegin(IMarkDownParser parser)
        {
            // Clears every piece of state from an earlier run so one instance can format many
            // documents.
            Reset();
        }

        public void OnEnd(IMarkDownParser parser)
        {
            // Closes whatever the event stream left open and ends the last line before flushing;
            // the flush is skipped when no writer is set.
            Finish();
            if (_textWriter != null)
            {
                _textWriter.Flush();
            }
        }

        /// <summary>
        /// Null elements are ignored.
        /// </summary>
        public void OnElement(IMarkDownParser parser, MarkDownElement element)
        {
            if (element != null)
            {
                Write(element);
            }
        }

        /// <summary>Reformat an already-parsed document.</summary>
        public void Format(IEnumerable<MarkDownElement> elements)
        {
            // Same run as the callback path, driven directly from an already-built element
            // sequence. Flush is called without a null check here, so a writer must be set.
            Reset();
            if (elements != null)
            {
                foreach (MarkDownElement element in elements)
                {
                    if (element != null)
                    {
                        Write(element);
                    }
                }
            }
            Finish();
            _textWriter.Flush();
        }

        private void Reset()
        {
            _outputPos = 0;
            _atLineStart = true;
            _tightNext = false;
            _suppressGap = false;
            _forceGap = false;
            _paragraphEnded = false;
            _markerPending = false;
            _inCode = false;
            _inTable = false;
            _inCell = false;
            _quoteDepth = 0;
            _headingLevel = 0;
            _captureStart = -1;
            _skipLink = 0;
            _captureImage = false;
            _captureDest = String.Empty;
            _captureTitle = String.Empty;
            _codeInfo = String.Empty;
            _cellAlign = String.Empty;
            _inline.Length = 0;
            _codeLines.Clear();
            _lists.Clear();
            _rows.Clear();
            _row = null;
        }

        /// <summary>
        /// Closes open structures in order: cell, then row, then code, then table. Each piece of
        /// buffered cell text lands in its row before the table is written.
        /// </summary>
        private void Finish()
        {
            if (_inCell) { CloseCell(); }
            if (_row != null) { CloseRow(); }
            if (_inCode) { CloseCode(); }
            if (_inTable) { CloseTable(); }

            // Passing _markerPending writes a marker for an item that is still open with no
            // content.
            FlushPending(_markerPending);
            if (!_atLineStart)
            {
                WriteNewLine();
            }

            // A trailing raw markup block still gets its closing blank line.
            if (_forceGap)
            {
                EnsureBlockGap(false);
            }
        }

        // Route one event.
        private void Write(MarkDownElement element)
        {
            if (element == null)
            {
                return;
            }

            // An opened link is written from its label parameter, so the events up
            // to its close are skipped.
            if (_skipLink > 0)
            {
                // Only a Link close lowers the count, so every event inside the link, including
                // nested elements, is dropped.
                if (element.Tag == TagID.Link && element.IsClose())
                {
                    _skipLink--;
                }
                return;
            }

            // Text goes either to the code body or to the escaped inline buffer.
            MarkDownElementText text = element as MarkDownElementText;
            if (text != null)
            {
                WriteText(text.Text);
                return;
            }

            MarkDownElementHTMLOpen htmlOpen = element as MarkDownElementHTMLOpen;
            if (htmlOpen != null)
            {
                // A markup block is written on its own lines. Inline markup is protected so its
                // spaces survive edge trimming and space collapsing.
                if (htmlOpen.IsHtmlBlock)
                {
                    WriteHtmlBlock(htmlOpen.Markup);
                }
                else
                {
                    AppendAtom(Protect(htmlOpen.Markup));
                }
                return;
            }

            MarkDownElementHTMLClose htmlClose = element as MarkDownElementHTMLClose;
            if (htmlClose != null)
            {
                AppendAtom(Protect(htmlClose.Markup));
                return;
            }

            // Null for close events and for elements without parameters, so each parameter read
            // below checks it first.
            MarkDownElementOpen open = element as MarkDownElementOpen;

            switch (element.Tag)
            {
                case TagID.SoftBreak:
                    WriteLineBreak(false);
                    break;
                case TagID.HardBreak:
                    WriteLineBreak(true);
                    break;
                case TagID.ThematicBreak:
                    WriteThematic();
                    break;
                case TagID.CodeSpan:
                    // Code spans and wiki links arrive as one event with parameters and are
                    // appended as ready-built atoms.
                    AppendAtom(FormatCodeSpan(open == null ? String.Empty : open.Parameter("text")));
                    break;
                case TagID.WikiLink:
                    AppendAtom(FormatWiki(open == null ? String.Empty : open.Parameter("name"),
                                          open == null ? String.Empty : open.Parameter("target")));
                    break;

                case TagID.Paragraph:
                    if (element.IsClose()) { CloseFlow(); } else { OpenFlow(0); }
                    break;
                case TagID.Header1:
                case TagID.Header2:
                case TagID.Header3:
                case TagID.Header4:
                case TagID.Header5:
                case TagID.Header6:
                    if (element.IsClose()) { CloseFlow(); }
                    else { OpenFlow(MarkDownTagMapper.HeadingLevel(element.Tag)); }
                    break;

                case TagID.BlockQuote:
                    if (element.IsClose()) { CloseQuote(); } else { OpenQuote(); }
                    break;

                case TagID.BulletList:
                case TagID.TaskList:
                    if (element.IsClose()) { CloseList(); } else { OpenList(false); }
                    break;
                case TagID.OrderedList:
                    if (element.IsClose()) { CloseList(); } else { OpenList(true); }
                    break;
                case TagID.ListItem:
                case TagID.TaskItem:
                case TagID.TaskItemDone:
                    if (element.IsClose()) { CloseItem(); }
                    else
                    {
                        string state = open == null ? String.Empty : open.Parameter("check");
                        // An explicit "check" parameter wins; otherwise the state comes from the
                        // tag, so a TaskItemDone without parameters still gets its state.
                        if (state.Length == 0) { state = MarkDownTagMapper.Check(element.Tag); }
                        OpenItem(state);
                    }
                    break;

                case TagID.CodeBlock:
                    if (element.IsClose()) { CloseCode(); }
                    else { OpenCode(open == null ? String.Empty : open.Parameter("info")); }
                    break;

                case TagID.Table:
                    if (element.IsClose()) { CloseTable(); } else { OpenTable(); }
                    break;
                case TagID.TableHeadRow:
                    if (element.IsClose()) { CloseRow(); } else { OpenRow("header"); }
                    break;
                case TagID.TableRow:
                    if (element.IsClose()) { CloseRow(); } else { OpenRow("body"); }
                    break;
                case TagID.TableCell:
                    if (element.IsClose()) { CloseCell(); }
                    else { OpenCell(open == null ? String.Empty : open.Parameter("align")); }
                    break;

                // The same delimiter is appended for both the open and the close event, so each
                // pair wraps its text, e.g. "**bold**".
                case TagID.Strong:
                    _inline.Append("**");
                    break;
                case TagID.Emphasis:
                    _inline.Append('*');
                    break;
                case TagID.Strike:
                    _inline.Append("~~");
                    break;

                // An open or stand-alone link is written whole from its label, href and title.
                // Only an open event starts skipping, because only an open has a close that ends
                // the skip.
                case TagID.Link:
                    if (!element.IsClose())
                    {
                        AppendAtom(FormatLink(open == null ? String.Empty : open.Parameter("label"),
                                              open == null ? String.Empty : open.Parameter("href"),
                                              open == null ? String.Empty : open.Parameter("title"),
                                              false));
                        if (element.IsOpen()) { _skipLink++; }
                    }
                    break;
                case TagID.Image:
                    // Images are always written from parameters; any open or close form appends
                    // the full image atom.
                    AppendAtom(FormatLink(ImageBody(open),
                                          open == null ? String.Empty : open.Parameter("src"),
                                          open == null ? String.Empty : open.Parameter("title"),
                                          true));
                    break;
            }
        }

        // ---- blocks ----

        private void OpenFlow(int headingLevel)
        {
            // In compact mode a paragraph right after a paragraph still gets a blank line. Without
            // it the two would re-parse as one paragraph.
            _forceGap |= _compact && _paragraphEnded && headingLevel == 0;
            BeginBlock(_tightNext);
            // Set after BeginBlock, which resets the heading level to 0.
            _headingLevel = headingLevel;
        }

        private void CloseFlow()
        {
            FlushPending(false);
            // Only a closed paragraph, not a heading, counts toward the compact-mode forced gap.
            _paragraphEnded = _headingLevel == 0;
            _headingLevel = 0;
            _tightNext = false;
        }

        private void OpenQuote()
        {
            // BeginBlock runs before the depth rises, so the separating blank line carries only
            // the outer quote marks.
            BeginBlock(_tightNext);
            _quoteDepth++;
            _suppressGap = true;
        }

        private void CloseQuote()
        {
            // Flushing before the depth drops keeps the quote's last lines inside the quote.
            FlushPending(false);
            if (_quoteDepth > 0) { _quoteDepth--; }
            _suppressGap = false;
            _tightNext = false;
        }

        private void OpenList(bool ordered)
        {
            // A list counts as nested when another list is open, or when it is the first content
            // of an item whose marker is still pending; nested lists start without a blank line.
            bool nested = _lists.Count > 0 || _markerPending;
            BeginBlock(nested || _tightNext);
            _lists.Add(new ListFrame(ordered));
            // Items of this list follow one another without blank lines.
            _tightNext = true;
        }

        private void CloseList()
        {
            // Flushes as an item only while a marker is pending, so an empty last item still
            // writes its marker.
            FlushPending(_markerPending);
            if (_lists.Count > 0) { _lists.RemoveAt(_lists.Count - 1); }
            // After an inner list closes, the parent's next content stays tight; after the
            // outermost list closes, the next block gets the normal gap.
            _tightNext = _lists.Count > 0;
            _markerPending = false;
        }

        private void OpenItem(string check)
        {
            // The gap before an item uses the list's tight flag, so items are not separated by
            // blank lines.
            BeginBlock(_tightNext);
            _markerPending = true;
            if (_lists.Count > 0)
            {
                // Until the new marker is taken, LinePrefix leaves out this frame's hang. The
                // check state waits for TakeMarker.
                _lists[_lists.Count - 1].MarkerWritten = false;
                _lists[_lists.Count - 1].Check = check ?? String.Empty;
            }
        }

        private void CloseItem()
        {
            // Flushing as an item writes the marker even when the item had no text.
            FlushPending(true);
            _tightNext = true;
        }

        private void OpenCode(string info)
        {
            BeginBlock(_tightNext);
            _inCode = true;
            _codeInfo = info ?? String.Empty;
            _codeLines.Clear();
        }

        private void CloseCode()
        {
            // Returns when no block is open and nothing is buffered, so a stray close writes no
            // fence.
            if (!_inCode && _codeLines.Count == 0 && _codeInfo.Length == 0)
            {
                return;
            }

            _inCode = false;

            // The fence must outrun any backtick run that starts a body line.
            int fence = 3;
            // Starts at three backticks and rises to one more than the longest run at the start of
            // any body line; a line "````x" makes the fence five backticks.
            int i = 0;
            for (; i < _codeLines.Count; i++)
            {
                int run = LeadingRun(_codeLines[i], '`');
                if (run >= fence)
                {
                    fence = run + 1;
                }
            }
            string mark = new string('`', fence);
            string info = _codeInfo.Trim();
            // Any pending item marker was already written by BeginBlock, so the fence lines take
            // only the hang prefix.
            string prefix = LinePrefix(false);

            WriteContentLine(prefix, info.Length == 0 ? mark : mark + " " + info);
            i = 0;
            for (; i < _codeLines.Count; i++)
            {
                // Code is written verbatim.
                WriteContentLine(prefix, _codeLines[i]);
            }
            WriteContentLine(prefix, mark);

            _codeLines.Clear();
            _codeInfo = String.Empty;
            _tightNext = false;
        }

        // ---- tables ----
        // Tables are buffered so each column can be padded to an equal width.
        private void OpenTable()
        {
            // Starts an empty row list; cells and rows collect until CloseTable.
            BeginBlock(_tightNext);
            _inTable = true;
            _inCell = false;
            _row = null;
            _rows.Clear();
        }

        private void CloseTable()
        {
            // Closes a cell or row still open so its content is counted in the widths.
            if (_inCell) { CloseCell(); }
            if (_row != null) { CloseRow(); }

            _inTable = false;
            int columns = 0;
            int r = 0;
            for (; r < _rows.Count; r++)
            {
                if (_rows[r].Cells.Count > columns)
                {
                    columns = _rows[r].Cells.Count;
                }
            }

            // A table with no cells writes nothing.
            if (columns == 0)
            {
                _rows.Clear();
                _tightNext = false;
                return;
            }

            // Column pass: widest cell and the alignment the delimiter requested.
            int[] width = new int[columns];
            string[] align = new string[columns];
            int c = 0;
            for (; c < columns; c++)
            {
                // Each column is at least three wide, so the delimiter row always has three or
                // more dashes.
                width[c] = 3;
                align[c] = String.Empty;
            }

            r = 0;
            for (; r < _rows.Count; r++)
            {
                TableRow row = _rows[r];
                c = 0;
                for (; c < row.Cells.Count && c < columns; c++)
                {
                    TableCell cell = row.Cells[c];
                    if (cell.Text.Length > width[c]) { width[c] = cell.Text.Length; }
                    // The first non-empty alignment in a column, from any row, applies to the
                    // whole column.
                    if (align[c].Length == 0 && cell.Align.Length > 0) { align[c] = cell.Align; }
                }
            }

            string prefix = LinePrefix(false);
            bool ruled = false;
            r = 0;
            for (; r < _rows.Count; r++)
            {
                WriteContentLine(prefix, FormatRow(_rows[r], width, align));
                // This condition always holds at r == 0, so the delimiter row follows the first
                // row whatever its role.
                if (!ruled && (_rows[r].Header || r == 0))
                {
                    WriteContentLine(prefix, FormatRule(width, align));
                    ruled = true;
                }
            }

            _rows.Clear();
            _tightNext = false;
        }

        private void OpenRow(string role)
        {
            if (_inCell) { CloseCell(); }
            if (_row != null) { CloseRow(); }
            // Opening a row closes any open cell and row first; only the role "header" marks a
            // header row.
            _row = new TableRow(role == "header");
        }

        private void CloseRow()
        {
            if (_inCell) { CloseCell(); }
            if (_row == null)
            {
                return;
            }
            _rows.Add(_row);
            _row = null;
        }

        private void OpenCell(string align)
        {
            if (_inCell) { CloseCell(); }
            // A cell with no open row starts a body row, and each cell begins from an empty inline
            // buffer.
            if (_row == null) { _row = new TableRow(false); }
            _inCell = true;
            _cellAlign = align ?? String.Empty;
            _inline.Length = 0;
            _captureStart = -1;
        }

        private void CloseCell()
        {
            if (_row == null) { _row = new TableRow(false); }
            // A link capture still open is closed so the link appears in the cell's text.
            if (_captureStart >= 0)
            {
                CloseLink();
            }
            // Markers turn back into spaces before trimming, so padding widths are measured on the
            // text as it will be written.
            string text = Restore(_inline.ToString()).Trim();
            _inline.Length = 0;
            _captureStart = -1;
            _row.Cells.Add(new TableCell(_cellAlign, text));
            _inCell = false;
            _cellAlign = String.Empty;
        }

        // ---- raw markup and rules ----
        private void WriteHtmlBlock(string markup)
        {
            // A block of verbatim markup is preserved on its own lines and keeps a
            // blank-line separation from the surrounding source once something has
            // been written.
            _forceGap = true;
            // Tight is passed as false. With _forceGap set, the markup starts after a blank line
            // even in compact mode.
            BeginBlock(false);

            // Line endings are normalized to '\n', and the empty piece after a trailing newline is
            // dropped so no extra blank line is written.
            string[] lines = (markup ?? String.Empty).Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
            int length = lines.Length;
            if (length > 0 && lines[length - 1].Length == 0) { length--; }
            string prefix = LinePrefix(false);
            int i = 0;
            for (; i < length; i++)
            {
                WriteContentLine(prefix, lines[i]);
            }
            // Set again because BeginBlock's gap cleared it, so the next block, or Finish, adds
            // the closing blank line.
            _forceGap = true;
        }

        private void WriteThematic()
        {
            // In compact mode a rule after a paragraph keeps its blank line; "---" under paragraph
            // text would re-parse as a heading underline.
            _forceGap |= _compact && _paragraphEnded;
            BeginBlock(_tightNext);
            WriteContentLine(LinePrefix(false), "---");
        }

        // ---- block spacing ----
        private void BeginBlock(bool tight)
        {
            // A new block ends the line a pending list marker introduced. The block then follows
            // that marker line directly, so the item keeps it as its content.
            bool afterMarker = _markerPending;
            // Writes any pending inline text. If an item marker is pending, the marker line is
            // written even with no text, for example "- " on its own line before a nested
            // paragraph.
            FlushPending(true);

            if (!_suppressGap && !afterMarker)
            {
                EnsureBlockGap(tight);
            }
            // The one-shot flags apply only to the block being opened.
            _suppressGap = false;
            _tightNext = false;
            _headingLevel = 0;
            _paragraphEnded = false;
        }

        private void WriteText(string text)
        {
            if (_inCode)
            {
                // Text inside a fenced block bypasses escaping and space collapsing.
                AddCode(text);
                return;
            }

            AppendText(text);
        }

        // A code body keeps its own lines. The close token marks the end, so the
        // trailing empty piece the split produces is dropped.
        private void AddCode(string text)
        {
            // Line endings are normalized so a "\r\n" body is stored as separate lines.
            string[] parts = (text ?? String.Empty).Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
            int length = parts.Length;
            if (length > 0 && parts[length - 1].Length == 0) { length--; }
            int i = 0;
            for (; i < length; i++)
            {
                _codeLines.Add(parts[i]);
            }
        }

        // ---- line breaks ----
        private void WriteLineBreak(bool hard)
        {
            // Code text carries its own line ends, so break events add nothing there.
            if (_inCode)
            {
                return;
            }

            // A cell or link body must stay on one line, so both break kinds become a single space
            // there.
            if (_inCell || _captureStart >= 0)
            {
                AppendSoft();
                return;
            }

            if (hard)
            {
                // A '\n' in the buffer marks a hard break; WriteWrapped splits on it.
                _inline.Append('\n');
            }
            else
            {
                AppendSoft();
            }
        }

        // Turn the buffered inline run into one logical output line.
        private void FlushPending(bool asItem)
        {
            // Inside code or a table, content is written at the structure's close instead.
            if (_inCode || _inTable)
            {
                return;
            }

            // Only ordinary spaces are trimmed, so protected spaces and hard-break newlines at the
            // edges remain.
            string text = TrimEdges(_inline.ToString());
            _inline.Length = 0;
            _captureStart = -1;
            // Empty text writes nothing, except for an item whose marker is still unwritten.
            if (text.Length == 0 && !(asItem && _markerPending))
            {
                return;
            }
            // Inside a heading the heading prefix wins over the item marker.
            EmitInline(text, asItem && _headingLevel == 0);
        }

        // Write assembled inline text with its prefixes.
        private void EmitInline(string text, bool asItem)
        {
            string first;
            string hang;

            // The hang lines up continuation lines under the heading text; level 2 gives first "##
            // " and a hang of three spaces.
            if (_headingLevel > 0)
            {
                string marks = new string('#', _headingLevel) + " ";
                string indent = LinePrefix(false);
                first = indent + marks;
                hang = indent + new string(' ', marks.Length);
            }
            else if (asItem)
            {
                // The marker goes on the first line only; later lines take the hang.
                first = LinePrefix(true);
                hang = LinePrefix(false);
            }
            else
            {
                first = hang = LinePrefix(false);
            }

            WriteWrapped(text, first, hang);
        }

        // Write text as one output line per hard-break segment; every segment after
        // the first takes the hanging prefix.
        private void WriteWrapped(string text, string firstPrefix, string hangPrefix)
        {
            if (text == null) { text = String.Empty; }

            // Empty text still writes a line holding only the prefix, which is how a bare item
            // marker reaches the output.
            if (text.Length == 0)
            {
                WriteContentLine(firstPrefix, String.Empty);
                return;
            }

            int start = 0;
            bool firstSegment = true;
            while (start <= text.Length)
            {
                // Each '\n' ends one segment. The last segment is empty after a trailing break and
                // is skipped, so "a\n" writes "a" plus the two-space marker and nothing more.
                int end = text.IndexOf('\n', start);
                bool last = end < 0;
                string segment = last ? text.Substring(start) : text.Substring(start, end - start);
                if (last && segment.Length == 0 && start > 0)
                {
                    break;
                }
                string prefix = firstSegment ? firstPrefix : hangPrefix;
                // Every segment except the last was ended by a hard break and gets the break
                // marker.
                WriteSegment(segment, prefix, !last);
                if (last) { break; }
                start = end + 1;
                firstSegment = false;
            }
        }

        // One segment becomes one output line, with its hard break shown by the marker.
        private void WriteSegment(string segment, string prefix, bool hard)
        {
            // Protected spaces become real spaces only here, just before output.
            string content = Restore(segment);

            if (hard)
            {
                // Two trailing spaces are the hard-break form that re-parses as a line break.
                content += "  ";
            }
            WriteContentLine(prefix, content);
        }

        // ---- spacing ----

        // Separate blocks. The blank line carries the quote marks so it stays
        // inside an open quote.
        private void EnsureBlockGap(bool tight)
        {
            // Nothing has been written yet, so there is no blank line and any forced gap request
            // is dropped.
            if (_outputPos == 0)
            {
                _forceGap = false;
                return;
            }
            // Ends a partial line first, so the blank line is a line of its own.
            if (!_atLineStart)
            {
                WriteNewLine();
            }
            // In tight or compact mode the blank line is skipped unless a raw markup block, or a
            // paragraph or rule after a paragraph, forced it. This keeps the separation that these
            // blocks need to re-parse as blocks.
            if (tight || _compact)
            {
                if (!_forceGap)
                {
                    return;
                }
            }
            _forceGap = false;
            // The blank line carries the quote marks, without a trailing space, so it stays inside
            // the quote.
            string prefix = BlankPrefix();
            if (prefix.Length > 0)
            {
                WriteRaw(prefix);
            }
            WriteNewLine();
        }

        // The prefix of the current line: base indent, the quote mark run, then each
        // open level's reserved hang width. When asked, the innermost pending item
        // takes its marker here instead of its hang.
        private string LinePrefix(bool withMarker)
        {
            // Example: quote depth 1, an outer bullet whose marker is written, and a pending first
            // item in an inner ordered list give "> " + "  " + "1. ".
            StringBuilder sb = new StringBuilder();
            AppendBaseIndent(sb);
            if (_quoteDepth > 0)
            {
                sb.Append(QuoteMarks());
                sb.Append(' ');
            }

            int i = 0;
            for (; i < _lists.Count; i++)
            {
                ListFrame frame = _lists[i];
                // Frames whose marker is still unwritten add nothing, so an item opened but not
                // yet started does not indent other lines.
                if (i == _lists.Count - 1 && withMarker && _markerPending)
                {
                    sb.Append(TakeMarker(frame));
                }
                else if (frame.MarkerWritten)
                {
                    sb.Append(frame.Hang);
                }
            }
            return sb.ToString();
        }

        // One item's own marker; a task state replaces the bullet or number.
        private string TakeMarker(ListFrame frame)
        {
            // The index rises before use, so numbering starts at 1 and counts only the markers
            // this frame has written.
            frame.Index++;
            string marker;
            // A task state of "x" or " " gives a checkbox marker in place of the bullet or number,
            // even in an ordered list.
            if (frame.Check == "x" || frame.Check == " ")
            {
                marker = frame.Check == "x" ? "- [x] " : "- [ ] ";
            }
            else
            {
                marker = frame.Ordered ? frame.Index.ToString() + ". " : "- ";
            }
            frame.Check = String.Empty;
            // Later lines indent by the marker's width; "10. " gives a four-space hang.
            frame.Hang = new string(' ', marker.Length);
            frame.MarkerWritten = true;
            _markerPending = false;
            return marker;
        }

        /// <summary>
        /// Same as LinePrefix without the space after the quote marks and without any list hangs.
        /// </summary>
        private string BlankPrefix()
        {
            StringBuilder sb = new StringBuilder();
            AppendBaseIndent(sb);
            if (_quoteDepth > 0)
            {
                sb.Append(QuoteMarks());
            }
            return sb.ToString();
        }

        private void AppendBaseIndent(StringBuilder builder)
        {
            if (_baseIndent > 0)
            {
                builder.Append(new string('\t', _baseIndent));
            }
        }

        /// <summary>
        /// Depth 3 gives "&gt; &gt; &gt;".
        /// </summary>
        private string QuoteMarks()
        {
            StringBuilder sb = new StringBuilder();
            int i = 0;
            for (; i < _quoteDepth; i++)
            {
                if (i > 0)
                {
                    sb.Append(' ');
                }
                sb.Append('>');
            }
            return sb.ToString();
        }

        // ---- links ----

        private void OpenLink(string destination, string title, bool image)
        {
            // Captures do not nest; an open capture is finished before the new one starts.
            if (_captureStart >= 0) { CloseLink(); }
            _captureStart = _inline.Length;
            _captureImage = image;
            _captureDest = destination ?? String.Empty;
            _captureTitle = title ?? String.Empty;
        }

        private void CloseLink()
        {
            if (_captureStart < 0)
            {
                return;
            }
            // The captured tail of the buffer becomes the link text; the buffer is cut back and
            // the built link is appended in its place.
            string inner = _inline.ToString().Substring(_captureStart);
            _inline.Length = _captureStart;
            string atom = FormatLink(inner, _captureDest, _captureTitle, _captureImage);
            _captureStart = -1;
            AppendAtom(atom);
        }

        // ---- inline buffer ----
        private void AppendText(string text)
        {
            if (String.IsNullOrEmpty(text))
            {
                return;
            }

            // Each run of spaces and tabs becomes at most one space. A raw CR or LF is dropped
            // without adding a space.
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];

                if (c == ' ' || c == '\t')
                {
                    AppendSoft();
                    while (i < text.Length && (text[i] == ' ' || text[i] == '\t'))
                    {
                        i++;
                    }
                    continue;
                }

                if (c == '\r' || c == '\n')
                {
                    i++;
                    continue;
                }

                // A backslash goes in front of any character that would otherwise start markup.
                if (ShouldEscape(text, i))
                {
                    _inline.Append('\\');
                }
                _inline.Append(c);
                i++;
            }
        }

        // Escape the characters that, in this position, would start markup.
        private bool ShouldEscape(string text, int index)
        {
            // These characters are escaped wherever they appear.
            char c = text[index];

            if (c == '\\' || c == '`' || c == '*' || c == '_' ||
                c == '[' || c == ']' || c == '<')
            {
                return true;
            }

            // Inside a cell a bare '|' would split the cell.
            if (_inCell && c == '|')
            {
                return true;
            }

            // '!' is escaped only when it comes right before '[', where it would begin an image.
            if (c == '!' && index + 1 < text.Length && text[index + 1] == '[')
            {
                return true;
            }

            // The check is against the inline buffer, so only the start of the run or the position
            // after a hard break counts as a line start.
            bool atLineStart = AtInlineLineStart();

            // Heading, quote and list markers at a source line start would re-parse.
            if (atLineStart && _headingLevel <= 0 && _lists.Count <= 0 &&
                (c == '#' || c == '>'))
            {
                return true;
            }

            // '-' or '+' is escaped only when followed by a space, a tab, or the end of the text;
            // '*' is already escaped above.
            if (atLineStart && _headingLevel <= 0 && _lists.Count <= 0 &&
                (c == '-' || c == '+') &&
                (index + 1 >= text.Length || text[index + 1] == ' ' || text[index + 1] == '\t'))
            {
                return true;
            }

            // Digits are escaped only when they look like an ordered-list marker.
            if (atLineStart && _headingLevel <= 0 && _lists.Count <= 0 &&
                Char.IsDigit(c) && LooksLikeOrdered(text, index))
            {
                return true;
            }

            return false;
        }

        private bool AtInlineLineStart()
        {
            // An empty buffer counts as a line start.
            if (_inline.Length == 0)
            {
                return true;
            }
            return _inline[_inline.Length - 1] == '\n';
        }

        private static bool LooksLikeOrdered(string text, int index)
        {
            // At most nine digits are read, then '.' or ')', then a space, a tab, or the end; "12.
            // x" and "3)" match, while "1.5" does not.
            int i = index;
            int digits = 0;
            while (i < text.Length && Char.IsDigit(text[i]) && digits < 9)
            {
                digits++;
                i++;
            }
            if (digits == 0 || i >= text.Length)
            {
                return false;
            }
            if (text[i] != '.' && text[i] != ')')
            {
                return false;
            }
            i++;
            return i >= text.Length || text[i] == ' ' || text[i] == '\t';
        }

        // Record a soft source line end. A leading soft end and the space it would
        // add are dropped, which joins the run onto the previous line either way.
        private void AppendSoft()
        {
            // A break at the very start of the run, or right after a space or hard break, adds
            // nothing, so spaces never double.
            if (_inline.Length == 0)
            {
                return;
            }
            char last = _inline[_inline.Length - 1];
            if (last == ' ' || last == '\n')
            {
                return;
            }
            _inline.Append(' ');
        }

        private void AppendAtom(string atom)
        {
            // Null or empty atoms are ignored.
            if (String.IsNullOrEmpty(atom))
            {
                return;
            }
            _inline.Append(atom);
        }

        // ---- raw writing ----

        private void WriteContentLine(string prefix, string content)
        {
            // A partial line is ended first, so each content line starts at a line start.
            if (!_atLineStart)
            {
                WriteNewLine();
            }
            if (!String.IsNullOrEmpty(prefix))
            {
                WriteRaw(prefix);
            }
            if (!String.IsNullOrEmpty(content))
            {
                WriteRaw(content);
            }
            WriteNewLine();
        }

        private void WriteNewLine()
        {
            // Every line ends with "\r\n", whatever the writer's own newline setting.
            _textWriter.Write("\r\n");
            _outputPos += 2;
            _atLineStart = true;
        }

        private void WriteRaw(string text)
        {
            if (String.IsNullOrEmpty(text))
            {
                return;
            }
            _textWriter.Write(text);
            _outputPos += text.Length;
            _atLineStart = false;
        }

        // ---- syntax builders ----
        // An image's text is its label, or failing that its alt text.
        private static string ImageBody(MarkDownElementOpen open)
        {
            // The "text" parameter wins; "alt" is used only when "text" is empty.
            if (open == null) { return String.Empty; }
            string label = open.Parameter("text");
            if (label.Length > 0) { return label; }
            return open.Parameter("alt");
        }

        private static string FormatLink(string inner, string destination, string title, bool image)
        {
            // Example: text "a b", destination "x y", title say "hi" give [a b](<x y> 'say "hi"'),
            // and its spaces are then protected.
            StringBuilder sb = new StringBuilder();
            if (image) { sb.Append('!'); }
            sb.Append('[');
            sb.Append(inner);
            sb.Append("](");
            sb.Append(FormatDestination(destination));
            if (!String.IsNullOrEmpty(title))
            {
                sb.Append(' ');
                sb.Append(FormatTitle(title));
            }
            sb.Append(')');
            return Protect(sb.ToString());
        }

        private static string FormatDestination(string destination)
        {
            if (String.IsNullOrEmpty(destination)) { return String.Empty; }
            // A destination with a space or parenthesis is wrapped in angle brackets unless it
            // already holds '<' or '>'; otherwise it is written as given.
            if (destination.IndexOf(' ') >= 0 || destination.IndexOf(')') >= 0 || destination.IndexOf('(') >= 0)
            {
                if (destination.IndexOf('<') < 0 && destination.IndexOf('>') < 0)
                {
                    return "<" + destination + ">";
                }
            }
            return destination;
        }

        private static string FormatTitle(string title)
        {
            char quote = '"';
            // Double quotes are used unless the title holds a double quote and no single quote.
            if (title.IndexOf('"') >= 0 && title.IndexOf('\'') < 0) { quote = '\''; }
            return quote + title + quote;
        }

        private static string FormatWiki(string name, string content)
        {
            // The target is kept as written; a name that differs follows a pipe.
            string target = content ?? String.Empty;
            // Name "Home" with target "index" gives [[index|Home]]; a name equal to the target is
            // left out.
            if (!String.IsNullOrEmpty(name) && !String.Equals(name, target))
            {
                target = target + "|" + name;
            }
            return Protect("[[" + target + "]]");
        }

        private static string FormatCodeSpan(string code)
        {
            if (code == null) { code = String.Empty; }
            // The delimiter is one backtick longer than the longest backtick run in the code, so
            // "a``b" becomes ```a``b```.
            int fence = 1;
            int run = 0;
            int i = 0;
            for (; i < code.Length; i++)
            {
                if (code[i] == '`')
                {
                    run++;
                }
                else
                {
                    if (run >= fence) { fence = run + 1; }
                    run = 0;
                }
            }
            if (run >= fence) { fence = run + 1; }

            // Code that starts or ends with a backtick is padded with spaces so it does not merge
            // with the delimiter; "`x" becomes `` `x ``.
            bool pad = code.Length > 0 && (code[0] == '`' || code[code.Length - 1] == '`');
            string marks = new string('`', fence);
            string body = pad ? " " + code + " " : code;
            return Protect(marks + body + marks);
        }

        private static string FormatRow(TableRow row, int[] width, string[] align)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append('|');
            int c = 0;
            for (; c < width.Length; c++)
            {
                // Missing cells in a short row are written as empty, padded cells.
                string text = c < row.Cells.Count ? row.Cells[c].Text : String.Empty;
                string a = c < align.Length ? align[c] : String.Empty;
                sb.Append(' ');
                sb.Append(Pad(text, width[c], a));
                sb.Append(' ');
                sb.Append('|');
            }
            return sb.ToString();
        }

        private static string FormatRule(int[] width, string[] align)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append('|');
            int c = 0;
            for (; c < width.Length; c++)
            {
                sb.Append(' ');
                sb.Append(Rule(width[c], align[c]));
                sb.Append(' ');
                sb.Append('|');
            }
            return sb.ToString();
        }

        private static string Pad(string text, int width, string align)
        {
            if (text == null) { text = String.Empty; }
            // Text at or over the width is left as is. Example: width 5, "ab", center gives one
            // space on the left and two on the right.
            int extra = width - text.Length;
            if (extra <= 0)
            {
                return text;
            }
            if (align == "right") { return new string(' ', extra) + text; }
            if (align == "center")
            {
                int left = extra / 2;
                return new string(' ', left) + text + new string(' ', extra - left);
            }
            return text + new string(' ', extra);
        }

        private static string Rule(int width, string align)
        {
            // Example: center at width 3 gives ":-:", and left at width 5 gives ":----".
            if (width < 3) { width = 3; }
            if (align == "left") { return ":" + new string('-', width - 1); }
            if (align == "right") { return new string('-', width - 1) + ":"; }
            if (align == "center") { return ":" + new string('-', width - 2) + ":"; }
            return new string('-', width);
        }

        // ---- helpers ----

        // Replace spaces inside built syntax with a marked character so edge
        // trimming and space collapsing leave them alone.
        private static string Protect(string text)
        {
            // Text without spaces is returned unchanged; null becomes empty.
            if (String.IsNullOrEmpty(text) || text.IndexOf(' ') < 0)
            {
                return text ?? String.Empty;
            }
            return text.Replace(" ", SpaceHolder.ToString());
        }

        private static string Restore(string text)
        {
            // Inverse of Protect; text without markers is returned unchanged.
            if (String.IsNullOrEmpty(text) || text.IndexOf(SpaceHolder) < 0)
            {
                return text ?? String.Empty;
            }
            return text.Replace(SpaceHolder, ' ');
        }

        private static string TrimEdges(string text)
        {
            if (String.IsNullOrEmpty(text))
            {
                return String.Empty;
            }

            // Only ' ' is trimmed; tabs, newlines and SpaceHolder characters at the edges stay.
            int start = 0;
            int end = text.Length;
            while (start < end && text[start] == ' ') { start++; }
            while (end > start && text[end - 1] == ' ') { end--; }
            if (start == 0 && end == text.Length)
            {
                return text;
            }
            return text.Substring(start, end - start);
        }

        private static int ParseLevel(string name)
        {
            // Non-numeric input gives 1, and the result is clamped to the heading range 1 to 6.
            int value;
            if (!Int32.TryParse(name, out value))
            {
                value = 1;
            }
            if (value < 1) { value = 1; }
            if (value > 6) { value = 6; }
            return value;
        }

        private static int LeadingRun(string text, char marker)
        {
            if (text == null)
            {
                return 0;
            }
            // Counts marker characters from the start; null gives 0.
            int count = 0;
            while (count < text.Length && text[count] == marker)
            {
                count++;
            }
            return count;
        }

        // ---- per-element state ----
        private sealed class ListFrame
        {
            /// <summary>
            /// One open list. TakeMarker updates its numbering, hang and task state.
            /// </summary>
            public bool Ordered;
            /// <summary>
            /// Number of markers this list has written so far.
            /// </summary>
            public int Index;
            /// <summary>
            /// Spaces as wide as the last marker, used on lines that do not carry a marker.
            /// </summary>
            public string Hang;
            /// <summary>
            /// Task state for the next marker; TakeMarker clears it once the marker is written.
            /// </summary>
            public string Check;
            /// <summary>
            /// False from OpenItem until TakeMarker runs; while false, LinePrefix adds no hang for
            /// this level.
            /// </summary>
            public bool MarkerWritten;

            public ListFrame(bool ordered)
            {
                Ordered = ordered;
                Hang = String.Empty;
                Check = String.Empty;
            }
        }

        /// <summary>
        /// One buffered table row. Header is recorded, but the delimiter row's place is decided in
        /// CloseTable.
        /// </summary>
        private sealed class TableRow
        {
            public bool Header;
            public List<TableCell> Cells;

            public TableRow(bool header)
            {
                Header = header;
                Cells = new List<TableCell>();
            }
        }

        /// <summary>
        /// One buffered cell; null alignment and text are stored as empty strings.
        /// </summary>
        private sealed class TableCell
        {
            public string Align;
            public string Text;

            public TableCell(string align, string text)
            {
                Align = align ?? String.Empty;
                Text = text ?? String.Empty;
            }
        }
    }
}
