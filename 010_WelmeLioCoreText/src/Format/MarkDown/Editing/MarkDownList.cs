/*
 * Parses list items out of plain markdown text and indents or outdents them by Step spaces. Every
 * public query runs one pipeline: ReadLines splits the text into lines, Mark tags each line with
 * the list item it belongs to, Touched checks that the selection lies wholly on list lines and
 * flags the items it reaches, and TryChange turns each line of those items into an edit offset
 * just past any blockquote prefix. Apply then edits a StringBuilder at those offsets and remaps
 * the selection with Map.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace WelmeLio.Core.Text.Format.MarkDown.Editing
{
    public static class MarkDownList
    {
        /// <summary>
        /// Number of spaces one indent or outdent adds or removes on each affected line.
        /// </summary>
        public const int Step = 2;

        /// <summary>
        /// Only spaces count toward indent, and inList lets a nested item sit more than three
        /// spaces in. Example: "  3. foo" gives indent 2, marker "3.", ordered true and itemText
        /// "foo".
        /// </summary>
        public static bool TryItem(string body, bool inList, out int indent, out string marker, out bool ordered, out string itemText)
        {
            indent = 0;
            marker = string.Empty;
            ordered = false;
            itemText = string.Empty;
            int i = 0;
            if (body == null) return false;
            while (body != null && i < body.Length && body[i] == ' ')
            {
                indent++;
                i++;
            }
            if (!inList && indent > 3) return false;
            if (i >= body.Length) return false;

            char ch = body[i];
            if (ch == '-' || ch == '*' || ch == '+')
            {
                // The marker must be followed by a space or tab; itemText starts after that one
                // character, so "- " yields an empty item.
                if (i + 1 >= body.Length || (body[i + 1] != ' ' && body[i + 1] != '\t')) return false;
                marker = ch.ToString();
                itemText = body.Substring(i + 2);
                return true;
            }

            int digitStart = i;
            int digits = 0;
            // At most nine digits are read; a tenth digit then stands where the delimiter must be,
            // so the line is rejected.
            while (i < body.Length && char.IsDigit(body[i]) && digits < 9) { digits++; i++; }
            if (digits == 0 || i >= body.Length) return false;
            if (body[i] != '.' && body[i] != ')') return false;
            if (i + 1 >= body.Length || (body[i + 1] != ' ' && body[i + 1] != '\t')) return false;
            ordered = true;
            // The marker keeps its delimiter, e.g. "12)".
            marker = body.Substring(digitStart, i - digitStart + 1);
            itemText = body.Substring(i + 2);
            return true;
        }

        /// <summary>
        /// Indenting has no precondition beyond the selection lying on list lines, so indent is
        /// passed as true.
        /// </summary>
        public static bool Inside(string text, int start, int length)
        {
            int[] ignored;
            return TryChange(text, start, length, true, false, out ignored);
        }

        /// <summary>
        /// For outdent this also fails when any line of a touched item has fewer than Step leading
        /// spaces.
        /// </summary>
        public static bool CanChange(string text, int start, int length, bool indent)
        {
            int[] ignored;
            return TryChange(text, start, length, indent, false, out ignored);
        }

        public static bool TryChange(string text, int start, int length, bool indent, out int[] offsets)
        {
            return TryChange(text, start, length, indent, true, out offsets);
        }

        /// <summary>
        /// The document span of the list item(s) a selection touches. An empty
        /// selection touches the line it sits in.
        /// </summary>
        public static bool TryItemSpan(string text, int start, int length, out int spanStart, out int spanEnd)
        {
            spanStart = 0;
            spanEnd = 0;
            List<Line> lines;
            bool[] items;
            if (!Touched(text, start, length, out lines, out items)) return false;
            int firstLine = -1;
            int lastLine = 0;
            // Every line of a touched item counts, including continuation lines outside the
            // selection; the span runs from the first such line's start to the last one's end,
            // line break excluded.
            for (int i = 0; i < lines.Count; i++)
            {
                if (lines[i].ItemId < 0 || lines[i].ItemId >= items.Length || !items[lines[i].ItemId]) continue;
                if (firstLine < 0) firstLine = lines[i].Start;
                lastLine = lines[i].Start + lines[i].Length;
            }
            if (firstLine < 0 || lastLine < firstLine) return false;
            spanStart = firstLine;
            spanEnd = lastLine;
            return true;
        }

        public static bool Apply(StringBuilder builder, int start, int length, bool indent, out int nextStart, out int nextLength)
        {
            nextStart = start;
            nextLength = length;
            int[] offsets;
            // A null builder is read as empty text, which has no list line, so false is returned
            // before the builder is used.
            if (!TryChange(builder == null ? string.Empty : builder.ToString(), start, length, indent, true, out offsets)) return false;
            // Selection ends are mapped against offsets of the unedited text, before any edit.
            nextStart = Map(start, offsets, indent);
            nextLength = length == 0 ? 0 : Map(start + length, offsets, indent) - nextStart;
            if (nextLength < 0) nextLength = 0;
            // Edits go from the highest offset down, so each insert or removal leaves the offsets
            // still to be used unshifted.
            for (int i = offsets.Length - 1; i >= 0; i--)
            {
                if (indent) builder.Insert(offsets[i], new string(' ', Step));
                else builder.Remove(offsets[i], Step);
            }
            return true;
        }

        private static bool TryChange(string text, int start, int length, bool indent, bool collect, out int[] offsets)
        {
            offsets = null;
            List<Line> lines;
            bool[] items;
            if (!Touched(text, start, length, out lines, out items)) return false;
            List<int> list = new List<int>();
            for (int i = 0; i < lines.Count; i++)
            {
                Line line = lines[i];
                // Lines of items the selection did not reach are left alone.
                if (line.ItemId < 0 || !items[line.ItemId]) continue;
                // Outdent is all or nothing: one line with fewer than Step leading spaces makes
                // the whole change fail.
                if (!indent && line.Indent < Step) return false;
                // The offset is where the body's leading spaces begin, past any blockquote prefix.
                list.Add(line.Start + line.Quote);
            }
            if (list.Count == 0) return false;
            if (collect) offsets = list.ToArray();
            return true;
        }

        /// <summary>
        /// With indent and offsets 0 and 10, position 5 gains 2 for the first line only and maps to
        /// 7. With outdent, a position inside the two removed spaces moves to the edit point:
        /// marker 10 maps position 11 to 10 and position 15 to 13.
        /// </summary>
        private static int Map(int offset, int[] offsets, bool indent)
        {
            int delta = 0;
            for (int i = 0; i < offsets.Length; i++)
            {
                int marker = offsets[i];
                if (indent)
                {
                    if (offset >= marker) delta += Step;
                    continue;
                }
                if (offset >= marker + Step) delta -= Step;
                else if (offset > marker) delta -= offset - marker;
            }
            return offset + delta < 0 ? 0 : offset + delta;
        }

        /// <summary>
        /// A null text becomes empty, start is clamped into 0..text.Length, and length is cut so
        /// the selection ends no later than the text.
        /// </summary>
        private static void Clip(ref string text, ref int start, ref int length)
        {
            if (text == null) text = string.Empty;
            if (start < 0) start = 0;
            if (start > text.Length) start = text.Length;
            if (length < 0) length = 0;
            if (start + length > text.Length) length = text.Length - start;
        }

        private static bool Touched(string text, int start, int length, out List<Line> lines, out bool[] items)
        {
            lines = null;
            items = null;
            Clip(ref text, ref start, ref length);
            lines = ReadLines(text);
            // Text with no list line at all fails here.
            if (!Mark(text, lines)) return false;
            int first, last;
            if (!Selection(lines, start, length, out first, out last)) return false;
            // Indexed by item id; ids are handed out one per item line, so they stay below
            // lines.Count.
            items = new bool[lines.Count];
            // A selection crossing any non-list line, such as a blank line between items, fails as
            // a whole.
            for (int i = first; i <= last; i++)
            {
                if (!lines[i].InList) return false;
                if (lines[i].ItemId < 0 || lines[i].ItemId >= items.Length) return false;
                items[lines[i].ItemId] = true;
            }
            return true;
        }

        private static bool Selection(List<Line> lines, int start, int length, out int first, out int last)
        {
            first = 0;
            last = 0;
            if (lines.Count == 0) return false;
            // The last selected character, not the end offset, picks the last line, so a selection
            // ending just after a line break stays on that line; a caret uses its own position.
            int end = length == 0 ? start : start + length - 1;
            first = LineAt(lines, start);
            last = LineAt(lines, end);
            return first >= 0 && last >= first;
        }

        private static int LineAt(List<Line> lines, int offset)
        {
            int result = 0;
            for (int i = 0; i < lines.Count; i++)
            {
                if (lines[i].Start > offset) break;
                result = i;
            }
            return result;
        }

        /// <summary>
        /// Start and Length exclude the line break, and \n, \r and \r\n each end a line. Text
        /// ending with a break gets a final empty line at text.Length so a caret there has a line,
        /// e.g. "a\n" gives lines at 0 (length 1) and 2 (length 0).
        /// </summary>
        private static List<Line> ReadLines(string text)
        {
            List<Line> lines = new List<Line>();
            int start = 0;
            while (start <= text.Length)
            {
                int end = start;
                while (end < text.Length && text[end] != '\n' && text[end] != '\r') end++;
                lines.Add(new Line { Start = start, Length = end - start, ItemId = -1 });
                if (end >= text.Length) break;
                if (text[end] == '\r' && end + 1 < text.Length && text[end + 1] == '\n') start = end + 2;
                else start = end + 1;
                if (start == text.Length)
                {
                    lines.Add(new Line { Start = start, ItemId = -1 });
                    break;
                }
            }
            return lines;
        }

        private static bool Mark(string text, List<Line> lines)
        {
            // Open items, innermost last.
            List<Item> stack = new List<Item>();
            int nextItem = 0;
            bool inList = false;
            for (int i = 0; i < lines.Count; i++)
            {
                Line line = lines[i];
                int quote;
                string body = StripQuotes(line.Length == 0 ? string.Empty : text.Substring(line.Start, line.Length), out quote);
                line.Quote = quote;
                // Blank lines, fences, headings and thematic breaks close every open item; they
                // are tested before TryItem so "- - -" counts as a break, not an item.
                if (IsBlank(body) || IsFence(body) || IsHeading(body) || IsThematicBreak(body))
                {
                    stack.Clear();
                    // Line is a struct, so the changed copy must be written back to the list.
                    lines[i] = line;
                    continue;
                }
                int indent;
                string marker, itemText;
                bool ordered;
                if (TryItem(body, stack.Count > 0, out indent, out marker, out ordered, out itemText))
                {
                    while (stack.Count > 0 && stack[stack.Count - 1].Indent >= indent) stack.RemoveAt(stack.Count - 1);
                    // Content column after marker, one separator and any task box: "- [ ] a" gives
                    // 0+1+1+4 = 6, "1. a" gives 3.
                    int column = indent + marker.Length + 1 + TaskTaken(itemText);
                    Item item = new Item { Id = nextItem++, Indent = indent, Column = column };
                    stack.Add(item);
                    line.InList = true;
                    line.ItemId = item.Id;
                    line.Indent = indent;
                    lines[i] = line;
                    inList = true;
                    continue;
                }
                // A non-item line joins the innermost open item only when indented to that item's
                // content column; otherwise the list context ends.
                if (stack.Count > 0 && Leading(body) >= stack[stack.Count - 1].Column)
                {
                    line.InList = true;
                    line.ItemId = stack[stack.Count - 1].Id;
                    line.Indent = Leading(body);
                    lines[i] = line;
                    inList = true;
                    continue;
                }
                stack.Clear();
                lines[i] = line;
            }
            // True when at least one line was taken as an item or continuation.
            return inList;
        }

        /// <summary>
        /// Strips nested blockquote markers, each with up to three spaces before '&gt;' and one
        /// optional space after, and reports how many characters went. Example: "&gt;  - a" loses
        /// "&gt; " and keeps " - a" with quote 2, since spaces not followed by '&gt;' are handed
        /// back to the body.
        /// </summary>
        private static string StripQuotes(string line, out int quote)
        {
            int i = 0;
            while (i < line.Length)
            {
                int indent = 0;
                int mark = i;
                while (i < line.Length && line[i] == ' ' && indent < 3) { indent++; i++; }
                if (i >= line.Length || line[i] != '>') { i = mark; break; }
                i++;
                if (i < line.Length && line[i] == ' ') i++;
            }
            quote = i;
            return line.Substring(i);
        }

        private static int Leading(string body)
        {
            int spaces = 0;
            while (body != null && spaces < body.Length && body[spaces] == ' ') spaces++;
            return spaces;
        }

        /// <summary>
        /// Width of a GitHub-style task checkbox at the start of a list item (&quot;[ ]&quot;,
        /// &quot;[x]&quot; or &quot;[X]&quot;, then a space or the end of the line). The box
        /// counts toward the item's content column.
        /// </summary>
        private static int TaskTaken(string itemText)
        {
            if (itemText == null || itemText.Length < 3) return 0;
            if (itemText[0] != '[' || itemText[2] != ']') return 0;
            switch (itemText[1])
            {
                case ' ':
                case 'x':
                case 'X':
                    break;
                default:
                    return 0;
            }
            // A bare box at line end counts 3; a box followed by anything but a space or tab, as
            // in "[x]y", is not a box.
            if (itemText.Length == 3) return 3;
            if (itemText[3] != ' ' && itemText[3] != '\t') return 0;
            return 4;
        }

        private static bool IsBlank(string body)
        {
            if (body == null) return true;
            for (int i = 0; i < body.Length; i++) if (!char.IsWhiteSpace(body[i])) return false;
            return true;
        }

        private static bool IsFence(string body)
        {
            int i = 0;
            int spaces = 0;
            while (i < body.Length && body[i] == ' ') { spaces++; i++; }
            if (spaces > 3 || i >= body.Length) return false;
            char mark = body[i];
            if (mark != '`' && mark != '~') return false;
            int length = 0;
            while (i < body.Length && body[i] == mark) { length++; i++; }
            if (length < 3) return false;
            // A backtick fence whose rest of line holds another backtick is not a fence.
            if (mark == '`' && body.IndexOf('`', i) >= 0) return false;
            return true;
        }

        private static bool IsHeading(string body)
        {
            int i = 0;
            int spaces = 0;
            while (i < body.Length && body[i] == ' ') { spaces++; i++; }
            if (spaces > 3 || i >= body.Length || body[i] != '#') return false;
            int count = 0;
            // Counting stops at seven, so seven or more hashes fail the range check.
            while (i < body.Length && body[i] == '#' && count < 7) { count++; i++; }
            if (count < 1 || count > 6) return false;
            // The hashes must be followed by a space, a tab or the end of the line.
            if (i < body.Length && body[i] != ' ' && body[i] != '\t') return false;
            return true;
        }

        private static bool IsThematicBreak(string body)
        {
            int i = 0;
            int spaces = 0;
            while (i < body.Length && body[i] == ' ') { spaces++; i++; }
            if (spaces > 3 || i >= body.Length) return false;
            char mark = body[i];
            if (mark != '-' && mark != '*' && mark != '_') return false;
            int count = 0;
            while (i < body.Length)
            {
                // Spaces and tabs may sit between marks; any other character rejects the line.
                if (body[i] == mark) count++;
                else if (body[i] != ' ' && body[i] != '\t') return false;
                i++;
            }
            return count >= 3;
        }

        private struct Item
        {
            /// <summary>
            /// Sequential, one per item line, and used as an index into the touched-item flags.
            /// </summary>
            public int Id;
            public int Indent;
            /// <summary>
            /// Leading spaces a following line needs to continue this item.
            /// </summary>
            public int Column;
        }

        private struct Line
        {
            public int Start;
            public int Length;
            /// <summary>
            /// Characters of blockquote prefix before the body.
            /// </summary>
            public int Quote;
            /// <summary>
            /// Marker indent on an item line, leading spaces on a continuation line.
            /// </summary>
            public int Indent;
            public bool InList;
            /// <summary>
            /// -1 for lines outside any item.
            /// </summary>
            public int ItemId;
        }
    }
}
