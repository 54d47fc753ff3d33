/*
 * Toggles markdown formatting on a string by parsing it into a node tree, reshaping that tree and
 * formatting it back to text. Apply hands the builder's text to Change, which clamps the
 * selection, parses and turns newlines inside text nodes into hard breaks. Change then sends the
 * edit to the rule, inline or block path, after which Render flattens the tree into elements for
 * MarkDownFormatter and Place works out the selection in the new text. Inline edits work on
 * character offsets: they compare each node's Position and End with the selection and cut text
 * nodes where a boundary falls inside them. Block edits ignore the offsets and act on the first
 * matching block found anywhere in the document. Tree changes move existing nodes between parents
 * instead of copying them, so child lists are snapshotted before nodes are moved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using WelmeLio.Core.Text.Format.MarkDown.Constant;
using WelmeLio.Core.Text.Format.MarkDown.Document;
using WelmeLio.Core.Text.Format.MarkDown.Editing.Constant;
using WelmeLio.Core.Text.Format.MarkDown.Editing.Mapper;
using WelmeLio.Core.Text.Format.MarkDown.Elements;
using WelmeLio.Core.Text.Format.MarkDown.Formatting;
using WelmeLio.Core.Text.Format.MarkDown.Mapper;
using WelmeLio.Core.Text.Format.MarkDown.Parsing;

namespace WelmeLio.Core.Text.Format.MarkDown.Editing
{
    /// <summary>
    /// Applies a toolbar edit to markdown held in a StringBuilder.
    /// </summary>
    public static class MarkDownEdit
    {
        /// <summary>
        /// Applies an edit to the builder and reports the range to select afterwards.
        /// Returns false when the text is left unchanged.
        /// </summary>
        public static bool Apply(StringBuilder builder, int focus, int focusLength, MarkDownEditKind kind, out int selectAt, out int selectLength)
        {
            // The out values must be set before any return; a null builder reports the incoming
            // selection unchanged.
            selectAt = focus;
            selectLength = focusLength;
            if (builder == null)
            {
                return false;
            }
            string source = builder.ToString();
            // removedList is used inside Change by Render and is not read here. Change also
            // reassigns selectAt and selectLength, so they hold Place's result even when this
            // method returns false below.
            string result = Change(source, focus, focusLength, kind, out bool removedList, out selectAt, out selectLength);
            // Ordinal comparison of the whole text. An edit that reproduces the same markdown,
            // such as an external kind or a toggle with nothing to act on, leaves the builder
            // untouched and reports false.
            if (string.Equals(source, result))
            {
                return false;
            }
            // The builder is cleared only after the result is known to differ, so an unchanged
            // edit does not rewrite it.
            builder.Clear();
            builder.Append(result);
            return true;
        }

        private static string Change(
            string source,
            int focus,
            int focusLength,
            MarkDownEditKind kind,
            out bool removedList,
            out int selectAt,
            out int selectLength)
        {
            removedList = false;
            // A null source counts as empty. The clamps below first move focus into 0..Length,
            // then shorten focusLength so that focus + focusLength stays inside the text. For
            // example, with Length 10, focus 8 and focusLength 5, focusLength becomes 2.
            if (source == null)
            {
                source = string.Empty;
            }
            if (focus < 0)
            {
                focus = 0;
            }
            if (focus > source.Length)
            {
                focus = source.Length;
            }
            if (focusLength < 0)
            {
                focusLength = 0;
            }
            if (focus + focusLength > source.Length)
            {
                focusLength = source.Length - focus;
            }
            // External kinds are not handled here. Returning the source as is makes Apply report
            // no change and keeps the clamped selection.
            if (MarkDownEditKindMapper.IsExternal(kind))
            {
                selectAt = focus;
                selectLength = focusLength;
                return source;
            }

            MarkDownDocument document = Parse(source);
            // Runs before the edit so that newlines inside text nodes are already hard breaks,
            // which Gather and WrapPieces treat as line boundaries.
            SplitNewlines(document);
            // Rule is checked before the family lookup, so it takes its own path whatever family
            // the mapper assigns it.
            if (kind == MarkDownEditKind.Rule)
            {
                ApplyRule(document, focus, focusLength);
            }
            else if (MarkDownEditKindMapper.Family(kind) == MarkDownEditFamily.Inline)
            {
                ApplyInline(document, kind, focus, focusLength);
            }
            else
            {
                removedList = ApplyBlock(document, kind);
            }
            // removedList tells Render whether list indentation should be copied back from the
            // source lines.
            string result = Render(document, source, kind, removedList);
            Place(result, kind, focusLength, out selectAt, out selectLength);
            return result;
        }

        /// <summary>
        /// Node Position and End values used by the inline edits come from this parse of the
        /// untouched source.
        /// </summary>
        private static MarkDownDocument Parse(string source)
        {
            MarkDownDocument document = new MarkDownDocument();
            MarkDownParser parser = new MarkDownParser();
            parser.ProcessSource(source ?? string.Empty, new MarkDownDocumentBuilder(document));
            return document;
        }

        /// <summary>
        /// With a non-empty selection and an existing break, the first break in document order is
        /// removed. Otherwise a new break goes at the very start when focus is 0, and at the end of
        /// the document for any other focus. A zero-length selection adds a break even when one
        /// already exists.
        /// </summary>
        private static void ApplyRule(MarkDownDocument document, int focus, int focusLength)
        {
            MarkDownNode existing = FindTag(document, TagID.ThematicBreak);
            if (existing != null && focusLength > 0)
            {
                if (existing.Parent != null)
                {
                    existing.Parent.Remove(existing);
                }
                return;
            }
            if (focus <= 0)
            {
                document.Insert(0, Single(TagID.ThematicBreak));
                return;
            }
            document.Add(Single(TagID.ThematicBreak));
        }

        /// <summary>
        /// There are three outcomes. If no styled node overlaps, the range is wrapped. If a styled
        /// node strictly contains the range, only the range is cut out of it. Otherwise every
        /// overlapping styled node is unwrapped and, when the selection reaches past what they
        /// covered, the whole selection is wrapped again as one span.
        /// </summary>
        private static void ApplyInline(MarkDownDocument document, MarkDownEditKind kind, int focus, int focusLength)
        {
            TagID tag = InlineTag(kind);
            if (tag == TagID.None)
            {
                return;
            }
            int finish = focus + focusLength;
            List<MarkDownNode> matches = new List<MarkDownNode>();
            // Nested matches are collected too, in document order.
            CollectTag(document, tag, focus, finish, matches);
            if (matches.Count == 0)
            {
                WrapInline(document, tag, focus, finish);
                return;
            }
            // A node whose span equals the selection exactly is not a container. Selecting exactly
            // a styled span therefore falls through to the unwrap branch and leaves the text
            // plain.
            MarkDownNode container = ContainerOf(matches, focus, finish);
            if (container != null)
            {
                RemoveRange(container, focus, finish);
                return;
            }
            // Union of the matches' spans. Example: matches at 4..10 and 12..15 with selection
            // 2..13 give coverage 4..15. The selection starts before 4, so after both are
            // unwrapped, 2..13 is wrapped as one span.
            int covStart = matches[0].Position;
            int covEnd = matches[0].End;
            for (int i = 0; i < matches.Count; i++)
            {
                if (matches[i].Position < covStart)
                {
                    covStart = matches[i].Position;
                }
                if (matches[i].End > covEnd)
                {
                    covEnd = matches[i].End;
                }
            }
            // Walking backwards unwraps nested matches before the ancestors that were collected
            // ahead of them.
            for (int i = matches.Count - 1; i >= 0; i--)
            {
                Unwrap(matches[i]);
            }
            // Unwrapping alone is the toggle-off case; the text is wrapped again only when part of
            // the selection was not already styled.
            if (focus < covStart || finish > covEnd)
            {
                WrapInline(document, tag, focus, finish);
            }
        }

        /// <summary>
        /// Returns true only when ToggleList removed a list. Headings, quotes, newly made lists and
        /// unknown kinds return false.
        /// </summary>
        private static bool ApplyBlock(MarkDownDocument document, MarkDownEditKind kind)
        {
            int level = MarkDownEditKindMapper.HeadingLevel(kind);
            if (level > 0)
            {
                ApplyHeading(document, level);
                return false;
            }
            if (kind == MarkDownEditKind.Quote)
            {
                ToggleQuote(document);
                return false;
            }
            if (kind == MarkDownEditKind.BulletList)
            {
                return ToggleList(document, TagID.BulletList, false);
            }
            if (kind == MarkDownEditKind.NumberList)
            {
                return ToggleList(document, TagID.OrderedList, false);
            }
            if (kind == MarkDownEditKind.TaskList)
            {
                return ToggleList(document, TagID.TaskList, true);
            }
            return false;
        }

        /// <summary>
        /// The first heading in document order decides. At the same level it turns back into a
        /// paragraph; at another level it takes the new level. With no heading, lists are dissolved
        /// first so that the paragraph turned into the heading is not inside a list item.
        /// </summary>
        private static void ApplyHeading(MarkDownDocument document, int level)
        {
            TagID want = MarkDownTagMapper.Heading(level);
            MarkDownNode heading = FindHeading(document);
            if (heading != null)
            {
                if (heading.Tag == want)
                {
                    Retag(heading, TagID.Paragraph);
                }
                else
                {
                    Retag(heading, want);
                }
                return;
            }
            // The variable is reused as the loop cursor. Each pass removes one list, and FindList
            // searches again from the root because AppendItem lifts nested lists up a level.
            while (null != (heading = FindList(document)))
            {
                UnwrapList(heading);
            }
            MarkDownNode paragraph = FindTag(document, TagID.Paragraph);
            if (paragraph != null)
            {
                Retag(paragraph, want);
                return;
            }
            // Reached only when the document holds no paragraph at all, for example when it holds
            // only loose inline nodes.
            WrapLoose(document, want);
        }

        // Quote wraps both a loose and a structural selection in its own block quote.
        private static void ToggleQuote(MarkDownDocument document)
        {
            // The first block quote anywhere is lifted, and its children take its place. Otherwise
            // all top-level nodes move into one new quote, which becomes the document's only
            // child.
            MarkDownNode quote = FindTag(document, TagID.BlockQuote);
            if (quote != null)
            {
                Lift(quote);
                return;
            }
            MarkDownNode wrapper = Open(TagID.BlockQuote);
            MoveChildren(document, wrapper);
            document.Add(wrapper);
        }

        /// <summary>
        /// Toggling off applies only to a list with the same tag. A list of another kind is not
        /// removed; Gather flattens its items into the new list instead.
        /// </summary>
        private static bool ToggleList(MarkDownDocument document, TagID listTag, bool task)
        {
            MarkDownNode list = FindTag(document, listTag);
            if (list != null)
            {
                UnwrapList(list);
                return true;
            }
            MakeList(document, listTag, task);
            return false;
        }

        private static void MakeList(MarkDownDocument document, TagID listTag, bool task)
        {
            // Lines are cut at soft or hard breaks and at both edges of every non-empty structural
            // node, and each line becomes one item. Example: a paragraph "a", hard break, "b"
            // followed by a paragraph "c" gives three items: a, b and c.
            Bucket blocks = new Bucket();
            Gather(document, blocks);
            blocks.Finish();
            if (blocks.Items.Count == 0)
            {
                // An empty document still yields a list with one empty item.
                blocks.Items.Add(new List<MarkDownNode>());
            }
            MarkDownNode list = Open(listTag);
            for (int i = 0; i < blocks.Items.Count; i++)
            {
                MarkDownNode item = Open(task ? TagID.TaskItem : TagID.ListItem);
                if (task && item.Element is MarkDownElementOpen open)
                {
                    // New task items start unchecked, with a single space as the check parameter.
                    open.SetParameter("check", " ");
                }
                for (int j = 0; j < blocks.Items[i].Count; j++)
                {
                    item.Add(blocks.Items[i][j]);
                }
                list.Add(item);
            }
            // The gathered nodes have already moved into items, so this drops only the breaks and
            // emptied structural shells left behind.
            Clear(document);
            document.Add(list);
        }

        /// <summary>
        /// Walks depth-first. Structural wrappers are left behind and only their inline content is
        /// collected, so heading, quote and paragraph boundaries do not carry into the list. A
        /// structural node with no children is treated as ordinary content and joins the current
        /// line.
        /// </summary>
        private static void Gather(MarkDownNode node, Bucket bucket)
        {
            for (int i = 0; i < node.ChildCount; i++)
            {
                MarkDownNode child = node.Children[i];
                if (child.Tag == TagID.SoftBreak || child.Tag == TagID.HardBreak)
                {
                    bucket.Break();
                }
                else if (IsStructural(child.Tag) && child.ChildCount > 0)
                {
                    bucket.Break();
                    Gather(child, bucket);
                    bucket.Break();
                }
                else
                {
                    bucket.Line.Add(child);
                }
            }
        }

        /// <summary>
        /// Descends into the first non-empty structural child when there is one, and later
        /// structural siblings are not visited. Example: in a document holding a quote with inline
        /// children, those children are wrapped inside the quote and the quote itself is not
        /// wrapped.
        /// </summary>
        private static void WrapLoose(MarkDownNode node, TagID tag)
        {
            for (int i = 0; i < node.ChildCount; i++)
            {
                if (IsStructural(node.Children[i].Tag) && node.Children[i].ChildCount > 0)
                {
                    WrapLoose(node.Children[i], tag);
                    return;
                }
            }
            MarkDownNode wrapper = Open(tag);
            MoveChildren(node, wrapper);
            node.Add(wrapper);
        }

        /// <summary>
        /// Wraps one range inside a node. A single overlapping child that is a container is
        /// entered, so the markup lands at the innermost level. A range crossing a break or a block
        /// goes to WrapPieces. Otherwise the text at each edge is cut and the resulting run is
        /// wrapped as one.
        /// </summary>
        private static void WrapInline(MarkDownNode node, TagID tag, int start, int end)
        {
            if (node == null || end <= start)
            {
                return;
            }
            if (!TrySlice(node, start, end, out int first, out int last))
            {
                return;
            }
            if (first == last && CanDescend(node.Children[first]))
            {
                WrapInline(node.Children[first], tag, start, end);
                return;
            }
            if (ContainsSplit(node, first, last))
            {
                WrapPieces(node, tag, start, end);
                return;
            }
            SplitEdge(node, first, start);
            // The slice is recomputed after each cut because splitting replaces one child with two
            // and shifts indices. Example: text "hello" at 0..5 with range 1..3 splits into "h"
            // and "ello", so the slice moves to index 1. Then "ello" splits into "el" and "lo",
            // and "el" alone is wrapped.
            if (!TrySlice(node, start, end, out first, out last))
            {
                return;
            }
            SplitEdge(node, last, end);
            if (!TrySlice(node, start, end, out first, out last))
            {
                return;
            }
            WrapOne(node, tag, first, last);
        }

        /// <summary>
        /// Wraps each run of adjacent inline children between breaks and blocks separately, so no
        /// wrapper spans a line break or a block edge. Blocks inside the range are handled by
        /// WrapInline on their own children.
        /// </summary>
        private static void WrapPieces(MarkDownNode node, TagID tag, int start, int end)
        {
            int i = 0;
            while (i < node.ChildCount)
            {
                if (!Overlaps(node.Children[i], start, end) || IsBreak(node.Children[i]))
                {
                    i++;
                    continue;
                }
                if (IsStructural(node.Children[i].Tag))
                {
                    WrapInline(node.Children[i], tag, start, end);
                    i++;
                    continue;
                }
                // After the start cut, the child at i may be the left piece lying before the
                // range, so the index steps past it.
                SplitEdge(node, i, start);
                if (i < node.ChildCount && !Overlaps(node.Children[i], start, end))
                {
                    i++;
                }
                // Checks the child now at i again, since after the step it may be a break, a block
                // or beyond the range.
                if (i >= node.ChildCount || !Overlaps(node.Children[i], start, end) || IsBreak(node.Children[i]) || IsStructural(node.Children[i].Tag))
                {
                    i++;
                    continue;
                }
                int last = i;
                while (last + 1 < node.ChildCount
                    && Overlaps(node.Children[last + 1], start, end)
                    && !IsBreak(node.Children[last + 1])
                    && !IsStructural(node.Children[last + 1].Tag))
                {
                    last++;
                }
                // Cutting the run's last child at end adds a right-hand piece outside the range,
                // so the run is measured again before wrapping.
                SplitEdge(node, last, end);
                last = i;
                while (last + 1 < node.ChildCount
                    && Overlaps(node.Children[last + 1], start, end)
                    && !IsBreak(node.Children[last + 1])
                    && !IsStructural(node.Children[last + 1].Tag))
                {
                    last++;
                }
                WrapOne(node, tag, i, last);
                // WrapOne replaced the run with one wrapper at i, so a single step moves past it.
                i++;
            }
        }

        /// <summary>
        /// Out-of-range indices leave the node unchanged. Code spans cannot hold children, so the
        /// plain text of the range becomes one code node and any markup inside it is dropped. Other
        /// tags take the children themselves.
        /// </summary>
        private static void WrapOne(MarkDownNode node, TagID tag, int first, int last)
        {
            if (node == null || first < 0 || last < first || last >= node.ChildCount)
            {
                return;
            }
            if (tag == TagID.CodeSpan)
            {
                string text = Plain(node, first, last);
                for (; last >= first; last--)
                {
                    node.Remove(node.Children[last]);
                }
                node.Insert(first, Code(text));
                return;
            }
            MarkDownNode wrapper = Open(tag);
            // The children leave node first, so inserting at first puts the wrapper exactly where
            // the run was.
            MoveRange(node, first, last, wrapper);
            node.Insert(first, wrapper);
        }

        /// <summary>
        /// Any break or structural node in first..last means the range has to be wrapped piece by
        /// piece.
        /// </summary>
        private static bool ContainsSplit(MarkDownNode node, int first, int last)
        {
            for (int i = first; i <= last && i < node.ChildCount; i++)
            {
                if (IsBreak(node.Children[i]) || IsStructural(node.Children[i].Tag))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsBreak(MarkDownNode node)
        {
            return node != null && (node.Tag == TagID.SoftBreak || node.Tag == TagID.HardBreak);
        }

        /// <summary>
        /// Finds the first and last overlapping child indices, or returns false with both at -1.
        /// Children between them count as part of the slice even if they do not overlap.
        /// </summary>
        private static bool TrySlice(MarkDownNode node, int start, int end, out int first, out int last)
        {
            first = -1;
            last = -1;
            for (int i = 0; i < node.ChildCount; i++)
            {
                if (Overlaps(node.Children[i], start, end))
                {
                    if (first < 0)
                    {
                        first = i;
                    }
                    last = i;
                }
            }
            return first >= 0;
        }

        // An edge strictly inside a lone text splits it at that position.
        private static void SplitEdge(MarkDownNode parent, int index, int position)
        {
            if (parent == null || index < 0 || index >= parent.ChildCount)
            {
                return;
            }
            MarkDownNode node = parent.Children[index];
            if (node.Tag != TagID.Text)
            {
                return;
            }
            if (position <= node.Position || position >= node.End)
            {
                return;
            }
            string text = NodeText(node);
            // A cut maps to a character index only when the node's source span is exactly as long
            // as its text; otherwise the node stays whole. Example: "abcd" at 10..14 cut at 12
            // gives "ab" at 10..12 and "cd" at 12..14.
            if (node.End - node.Position != text.Length || text.Length == 0)
            {
                return;
            }
            int cut = position - node.Position;
            if (cut <= 0 || cut >= text.Length)
            {
                return;
            }
            int position0 = node.Position;
            parent.Remove(node);
            parent.Insert(index, TextAt(text.Substring(0, cut), position0));
            parent.Insert(index + 1, TextAt(text.Substring(cut), position0 + cut));
        }

        /// <summary>
        /// The styled node's content is split into before, inside and after. The inside pieces go
        /// back unstyled, and each non-empty outer part gets a fresh wrapper of the same tag in the
        /// original slot. Example: strong "hello world" with "world" selected becomes strong
        /// "hello" followed by plain " world".
        /// </summary>
        private static void RemoveRange(MarkDownNode styled, int start, int end)
        {
            List<MarkDownNode> before = new List<MarkDownNode>();
            List<MarkDownNode> part = new List<MarkDownNode>();
            List<MarkDownNode> after = new List<MarkDownNode>();
            // A childless code span keeps its text in a parameter, so it is cut by offset instead
            // of by child nodes.
            if (styled.Tag == TagID.CodeSpan && styled.ChildCount == 0)
            {
                DivideCode(styled, start, end, before, part, after);
            }
            else
            {
                for (int i = 0; i < styled.ChildCount; i++)
                {
                    Divide(styled.Children[i], start, end, before, part, after);
                }
            }
            // Spaces at the cut move into the plain middle, since markdown emphasis delimiters are
            // not recognised with whitespace just inside them.
            MoveSpaces(before, part, after);
            MarkDownNode parent = styled.Parent;
            // A detached node has no slot to fill, so the pieces are discarded and the tree is
            // left as it was.
            if (parent == null)
            {
                return;
            }
            int slot = IndexOf(parent, styled);
            parent.Remove(styled);
            if (before.Count > 0)
            {
                parent.Insert(slot++, Restyle(styled.Tag, before));
            }
            for (int i = 0; i < part.Count; i++)
            {
                parent.Insert(slot++, part[i]);
            }
            if (after.Count > 0)
            {
                parent.Insert(slot, Restyle(styled.Tag, after));
            }
        }

        /// <summary>
        /// Non-text nodes that overlap, and text whose span length differs from its text, go wholly
        /// into the middle; only plain text is cut. Example: "abcdef" at 10..16 with range 12..14
        /// gives "ab" at 10, "cd" at 12 and "ef" at 14.
        /// </summary>
        private static void Divide(
            MarkDownNode node,
            int start,
            int end,
            List<MarkDownNode> before,
            List<MarkDownNode> middle,
            List<MarkDownNode> after)
        {
            if (node.End <= start)
            {
                before.Add(node);
                return;
            }
            if (node.Position >= end)
            {
                after.Add(node);
                return;
            }
            if (node.Tag != TagID.Text)
            {
                middle.Add(node);
                return;
            }
            string text = NodeText(node);
            if (node.End - node.Position != text.Length)
            {
                middle.Add(node);
                return;
            }
            int position = node.Position;
            int lo = start - position;
            int hi = end - position;
            if (lo < 0)
            {
                lo = 0;
            }
            if (hi > text.Length)
            {
                hi = text.Length;
            }
            if (lo > 0)
            {
                before.Add(TextAt(text.Substring(0, lo), position));
            }
            if (hi > lo)
            {
                middle.Add(TextAt(text.Substring(lo, hi - lo), position + lo));
            }
            if (hi < text.Length)
            {
                after.Add(TextAt(text.Substring(hi), position + hi));
            }
        }

        /// <summary>
        /// The gap between the span width and the content length is taken as equal delimiters on
        /// each side, so half of it marks where the content begins. Example: span 0..5 with content
        /// "abc" gives extra 1 and content starting at 1. Range 2..3 then cuts it into "a", "b" and
        /// "c".
        /// </summary>
        private static void DivideCode(
            MarkDownNode node,
            int start,
            int end,
            List<MarkDownNode> before,
            List<MarkDownNode> middle,
            List<MarkDownNode> after)
        {
            string content = CodeText(node);
            int extra = node.End - node.Position - content.Length;
            if (extra < 0)
            {
                extra = 0;
            }
            extra /= 2;
            int position = node.Position + extra;
            int lo = start - position;
            int hi = end - position;
            if (lo < 0)
            {
                lo = 0;
            }
            if (hi > content.Length)
            {
                hi = content.Length;
            }
            // These clamps keep 0 <= lo <= hi <= length even when the range lies outside the
            // content, so every Substring below stays within bounds.
            if (hi < 0)
            {
                hi = 0;
            }
            if (lo > hi)
            {
                lo = hi;
            }
            if (lo > 0)
            {
                before.Add(TextAt(content.Substring(0, lo), position));
            }
            if (hi > lo)
            {
                middle.Add(TextAt(content.Substring(lo, hi - lo), position + lo));
            }
            if (hi < content.Length)
            {
                after.Add(TextAt(content.Substring(hi), position + hi));
            }
        }

        /// <summary>
        /// Only text nodes on both sides of a boundary are changed, and a part left empty after
        /// giving up its spaces is dropped.
        /// </summary>
        private static void MoveSpaces(List<MarkDownNode> before, List<MarkDownNode> middle, List<MarkDownNode> after)
        {
            if (before.Count > 0 && middle.Count > 0 && before[before.Count - 1].Tag == TagID.Text && middle[0].Tag == TagID.Text)
            {
                string text = NodeText(before[before.Count - 1]);
                string spaces = TrailingSpaces(text);
                if (spaces.Length > 0)
                {
                    int offset = before[before.Count - 1].Position;
                    before[before.Count - 1] = TextAt(text.Substring(0, text.Length - spaces.Length), offset);
                    if (NodeText(before[before.Count - 1]).Length == 0)
                    {
                        before.RemoveAt(before.Count - 1);
                    }
                    // The middle now starts where the moved spaces started: the old offset plus
                    // the trimmed length.
                    middle[0] = TextAt(spaces + NodeText(middle[0]), offset + text.Length - spaces.Length);
                }
            }
            if (after.Count > 0 && middle.Count > 0 && after[0].Tag == TagID.Text && middle[middle.Count - 1].Tag == TagID.Text)
            {
                string text = NodeText(after[0]);
                string spaces = LeadingSpaces(text);
                if (spaces.Length > 0)
                {
                    int offset = middle[middle.Count - 1].Position;
                    middle[middle.Count - 1] = TextAt(NodeText(middle[middle.Count - 1]) + spaces, offset);
                    after[0] = TextAt(text.Substring(spaces.Length), after[0].Position + spaces.Length);
                    if (NodeText(after[0]).Length == 0)
                    {
                        after.RemoveAt(0);
                    }
                }
            }
        }

        /// <summary>
        /// The node's children take its place in the same order. A code span has no children, so
        /// its text becomes one plain text node at the span's start.
        /// </summary>
        private static void Unwrap(MarkDownNode node)
        {
            if (node == null)
            {
                return;
            }
            MarkDownNode parent = node.Parent;
            if (parent == null)
            {
                return;
            }
            int slot = IndexOf(parent, node);
            // Snapshot taken before removal, since reinserting the children empties the node's own
            // list.
            List<MarkDownNode> kept = Copy(node);
            if (node.Tag == TagID.CodeSpan)
            {
                kept.Clear();
                kept.Add(TextAt(CodeText(node), node.Position));
            }
            parent.Remove(node);
            for (int i = 0; i < kept.Count; i++)
            {
                parent.Insert(slot + i, kept[i]);
            }
        }

        /// <summary>
        /// Replaces a list with the contents of its items, inserted at the list's slot in the
        /// parent.
        /// </summary>
        private static void UnwrapList(MarkDownNode list)
        {
            if (list == null)
            {
                return;
            }
            MarkDownNode parent = list.Parent;
            if (parent == null)
            {
                return;
            }
            int slot = IndexOf(parent, list);
            List<MarkDownNode> lifted = new List<MarkDownNode>();
            for (int i = 0; i < list.ChildCount; i++)
            {
                AppendItem(list.Children[i], lifted);
            }
            parent.Remove(list);
            for (int i = 0; i < lifted.Count; i++)
            {
                parent.Insert(slot + i, lifted[i]);
            }
        }

        // A tight item's own lines become a paragraph so they stand beside its nested blocks; a loose
        // item already holds them as its own paragraph.
        private static void AppendItem(MarkDownNode item, List<MarkDownNode> lifted)
        {
            // Children of the list that are not items are lifted unchanged.
            if (item.Tag != TagID.ListItem && item.Tag != TagID.TaskItem && item.Tag != TagID.TaskItemDone)
            {
                lifted.Add(item);
                return;
            }
            List<MarkDownNode> inlines = new List<MarkDownNode>();
            for (int i = 0; i < item.ChildCount; i++)
            {
                MarkDownNode child = item.Children[i];
                if (IsStructural(child.Tag))
                {
                    // Inline children gathered before a block are flushed first, so document order
                    // is kept.
                    FlushInlines(inlines, lifted);
                    lifted.Add(child);
                }
                else
                {
                    inlines.Add(child);
                }
            }
            FlushInlines(inlines, lifted);
        }

        private static void FlushInlines(List<MarkDownNode> inlines, List<MarkDownNode> lifted)
        {
            if (inlines.Count == 0)
            {
                return;
            }
            MarkDownNode paragraph = Open(TagID.Paragraph);
            for (int i = 0; i < inlines.Count; i++)
            {
                paragraph.Add(inlines[i]);
            }
            inlines.Clear();
            lifted.Add(paragraph);
        }

        /// <summary>
        /// Like Unwrap but without the code span case; block quotes are removed this way.
        /// </summary>
        private static void Lift(MarkDownNode node)
        {
            if (node == null)
            {
                return;
            }
            MarkDownNode parent = node.Parent;
            if (parent == null)
            {
                return;
            }
            int slot = IndexOf(parent, node);
            List<MarkDownNode> kept = Copy(node);
            parent.Remove(node);
            for (int i = 0; i < kept.Count; i++)
            {
                parent.Insert(slot + i, kept[i]);
            }
        }

        /// <summary>
        /// Builds a new block of the wanted tag that holds the old node's children and swaps it in
        /// at the same slot. Its element is created with offsets 0, 0. A node without a parent is
        /// only rebuilt, not replaced.
        /// </summary>
        private static MarkDownNode Retag(MarkDownNode node, TagID tag)
        {
            MarkDownNode wrapper = Open(tag);
            List<MarkDownNode> kept = Copy(node);
            for (int i = 0; i < kept.Count; i++)
            {
                wrapper.Add(kept[i]);
            }
            MarkDownNode parent = node.Parent;
            if (parent == null)
            {
                return wrapper;
            }
            int slot = IndexOf(parent, node);
            parent.Remove(node);
            parent.Insert(slot, wrapper);
            return wrapper;
        }

        /// <summary>
        /// For code, the text is rebuilt from the pieces' plain text, so pieces made by DivideCode
        /// become one code span again.
        /// </summary>
        private static MarkDownNode Restyle(TagID tag, List<MarkDownNode> children)
        {
            if (tag == TagID.CodeSpan)
            {
                StringBuilder text = new StringBuilder();
                for (int i = 0; i < children.Count; i++)
                {
                    text.Append(PlainText(children[i]));
                }
                return Code(text.ToString());
            }
            MarkDownNode wrapper = Open(tag);
            for (int i = 0; i < children.Count; i++)
            {
                wrapper.Add(children[i]);
            }
            return wrapper;
        }

        private static string Render(MarkDownDocument document, string source, MarkDownEditKind kind, bool removedList)
        {
            // Runs again because an unwrapped code span's text can carry newlines. Soft breaks
            // then become hard breaks, so all line breaks are written the same way.
            SplitNewlines(document);
            PromoteBreaks(document);
            List<MarkDownElement> elements = new List<MarkDownElement>();
            StringWriter writer = new StringWriter();
            MarkDownFormatter formatter = new MarkDownFormatter(writer);
            // HasBlankLine ignores a final newline when choosing Compact.
            formatter.Compact = !HasBlankLine(source);
            Emit(document, elements);
            formatter.Format(elements);
            // Line endings are normalised to \n, then any line ending in two spaces loses them.
            string result = writer.ToString().Replace("\r\n", "\n").Replace('\r', '\n');
            result = result.Replace("  \n", "\n");
            // trailing records whether the source ended with a line break. Non-rule edits drop one
            // final newline when the source had none, and rule edits end with a newline whenever
            // the result is non-empty.
            bool trailing = source.Length > 0 && (source[source.Length - 1] == '\n' || source[source.Length - 1] == '\r');
            if (kind == MarkDownEditKind.Rule)
            {
                if (result.Length > 0 && !result.EndsWith("\n"))
                {
                    result += "\n";
                }
            }
            else if (result.EndsWith("\n") && !trailing)
            {
                result = result.Substring(0, result.Length - 1);
            }
            if (removedList)
            {
                result = RestoreIndent(source, result);
            }
            return result;
        }

        /// <summary>
        /// Produces a pre-order flat list: an element, then its descendants, then a close element
        /// placed at the node's End for elements that report open and not close. A node without an
        /// element contributes only its children.
        /// </summary>
        private static void Emit(MarkDownNode node, List<MarkDownElement> elements)
        {
            if (node == null)
            {
                return;
            }
            if (node.Element != null)
            {
                elements.Add(node.Element);
            }
            for (int i = 0; i < node.ChildCount; i++)
            {
                Emit(node.Children[i], elements);
            }
            if (node.Element != null && node.Element.IsOpen() && !node.Element.IsClose())
            {
                elements.Add(new MarkDownElementClose(node.Tag, node.End, node.End));
            }
        }

        // A newline inside one text node becomes a hard break. An already separate hard break stays.
        private static void SplitNewlines(MarkDownNode node)
        {
            int i = 0;
            while (i < node.ChildCount)
            {
                MarkDownNode child = node.Children[i];
                if (child.Tag == TagID.Text)
                {
                    string text = NodeText(child).Replace("\r\n", "\n").Replace('\r', '\n');
                    int slot = text.IndexOf('\n');
                    // continue without advancing, so the piece now at i is checked again. Text
                    // before the first newline holds none, so the loop moves on and later reaches
                    // the remainder. Example: "ab\ncd" at 5 becomes "ab" at 5..7, a hard break and
                    // "cd" at 8..10.
                    if (slot >= 0)
                    {
                        ReplaceNewline(node, i, child, text, slot);
                        continue;
                    }
                }
                else
                {
                    SplitNewlines(child);
                }
                i++;
            }
        }

        /// <summary>
        /// The newline character itself is dropped, and empty pieces on either side of it are not
        /// inserted.
        /// </summary>
        private static void ReplaceNewline(MarkDownNode parent, int index, MarkDownNode child, string text, int cut)
        {
            int position = child.Position;
            parent.Remove(child);
            int at = index;
            if (cut > 0)
            {
                parent.Insert(at, TextAt(text.Substring(0, cut), position));
                at++;
            }
            parent.Insert(at, Single(TagID.HardBreak));
            at++;
            if (cut + 1 < text.Length)
            {
                parent.Insert(at, TextAt(text.Substring(cut + 1), position + cut + 1));
            }
        }

        /// <summary>
        /// The break is replaced at the same index, so the loop stays in step; the new break has no
        /// children to visit.
        /// </summary>
        private static void PromoteBreaks(MarkDownNode node)
        {
            for (int i = 0; i < node.ChildCount; i++)
            {
                MarkDownNode child = node.Children[i];
                if (child.Tag == TagID.SoftBreak)
                {
                    node.Remove(child);
                    node.Insert(i, Single(TagID.HardBreak));
                }
                else
                {
                    PromoteBreaks(child);
                }
            }
        }

        /// <summary>
        /// Works line by line only when source and output have the same line count. A source line
        /// that MarkDownList.TryItem reads as an item with a positive indent gets that many spaces
        /// back on the matching output line when they are missing. Example: source "  - a" reported
        /// with indent 2 and output "a" gives "  a".
        /// </summary>
        private static string RestoreIndent(string source, string formatted)
        {
            string[] sourceLines = Lines(source);
            string[] formattedLines = Lines(formatted);
            if (sourceLines.Length != formattedLines.Length)
            {
                return formatted;
            }
            StringBuilder output = new StringBuilder();
            bool widened = false;
            for (int i = 0; i < sourceLines.Length; i++)
            {
                string line = formattedLines[i];
                if (MarkDownList.TryItem(sourceLines[i], true, out int indent, out _, out _, out _)
                    && indent > 0
                    && !line.StartsWith(new string(' ', indent)))
                {
                    line = new string(' ', indent) + line.TrimStart();
                    widened = true;
                }
                if (i > 0)
                {
                    output.Append('\n');
                }
                output.Append(line);
            }
            // When no line changed, the formatter's text is returned as it was.
            if (!widened)
            {
                return formatted;
            }
            // Lines dropped one final newline, so it is put back here.
            if (formatted.EndsWith("\n"))
            {
                output.Append('\n');
            }
            return output.ToString();
        }

        /// <summary>
        /// Rule edits put the caret at the end, and block edits select the whole result. Inline
        /// edits use the first and last occurrence of the kind's marker; with no marker, the whole
        /// text is selected. Example with a two-character marker and result "a **bc** d": open is
        /// 2, selectAt 4, close 6, length 2.
        /// </summary>
        private static void Place(string result, MarkDownEditKind kind, int focusLength, out int selectAt, out int selectLength)
        {
            if (result == null)
            {
                result = string.Empty;
            }
            if (kind == MarkDownEditKind.Rule)
            {
                selectAt = result.Length;
                selectLength = 0;
                return;
            }
            if (MarkDownEditKindMapper.IsBlock(kind))
            {
                selectAt = 0;
                selectLength = result.Length;
                return;
            }
            string marker = MarkDownEditKindMapper.Marker(kind);
            int open = marker.Length == 0 ? -1 : result.IndexOf(marker);
            if (open < 0)
            {
                selectAt = 0;
                selectLength = result.Length;
                return;
            }
            // An empty selection leaves the caret just after the first marker.
            if (focusLength == 0)
            {
                selectAt = open + marker.Length;
                selectLength = 0;
                return;
            }
            int close = result.LastIndexOf(marker);
            selectAt = open + marker.Length;
            selectLength = close - selectAt;
            // When the last occurrence is the same as the first, the length would be negative and
            // is floored at 0.
            if (selectLength < 0)
            {
                selectLength = 0;
            }
        }

        /// <summary>
        /// Nodes are collected before moving because each Add takes a node out of parent and would
        /// shift the remaining indices.
        /// </summary>
        private static void MoveRange(MarkDownNode parent, int first, int last, MarkDownNode wrapper)
        {
            List<MarkDownNode> moved = new List<MarkDownNode>();
            for (int i = first; i <= last && i < parent.ChildCount; i++)
            {
                moved.Add(parent.Children[i]);
            }
            for (int i = 0; i < moved.Count; i++)
            {
                wrapper.Add(moved[i]);
            }
        }

        private static void MoveChildren(MarkDownNode from, MarkDownNode to)
        {
            // Reads index 0 on each pass; the loop relies on Add taking the child out of from to
            // end.
            while (from.ChildCount > 0)
            {
                to.Add(from.Children[0]);
            }
        }

        private static void Clear(MarkDownNode node)
        {
            while (node.ChildCount > 0)
            {
                node.Remove(node.Children[0]);
            }
        }

        /// <summary>
        /// Snapshot of the child list, so callers can remove or move children while walking it.
        /// </summary>
        private static List<MarkDownNode> Copy(MarkDownNode node)
        {
            List<MarkDownNode> children = new List<MarkDownNode>();
            for (int i = 0; i < node.ChildCount; i++)
            {
                children.Add(node.Children[i]);
            }
            return children;
        }

        /// <summary>
        /// Compares by reference and returns -1 for a missing child or a null parent.
        /// </summary>
        private static int IndexOf(MarkDownNode parent, MarkDownNode child)
        {
            if (parent == null)
            {
                return -1;
            }
            for (int i = 0; i < parent.ChildCount; i++)
            {
                if (ReferenceEquals(parent.Children[i], child))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Pre-order, so an outer match comes before the matches nested in it.
        /// </summary>
        private static void CollectTag(MarkDownNode node, TagID tag, int start, int end, List<MarkDownNode> found)
        {
            if (node.Tag == tag && Overlaps(node, start, end))
            {
                found.Add(node);
            }
            for (int i = 0; i < node.ChildCount; i++)
            {
                CollectTag(node.Children[i], tag, start, end, found);
            }
        }

        /// <summary>
        /// Picks the shortest match that contains start..end without being equal to it. Example:
        /// matches 0..20 and 5..12 with range 6..9 give 5..12.
        /// </summary>
        private static MarkDownNode ContainerOf(List<MarkDownNode> matches, int start, int end)
        {
            MarkDownNode best = null;
            for (int i = 0; i < matches.Count; i++)
            {
                MarkDownNode node = matches[i];
                if (node.Position <= start && node.End >= end && (node.Position != start || node.End != end))
                {
                    if (best == null || node.Length < best.Length)
                    {
                        best = node;
                    }
                }
            }
            return best;
        }

        /// <summary>
        /// Depth-first pre-order: the node itself is checked first, then the first match in its
        /// subtree.
        /// </summary>
        private static MarkDownNode FindTag(MarkDownNode node, TagID tag)
        {
            if (node == null)
            {
                return null;
            }
            if (node.Tag == tag)
            {
                return node;
            }
            for (int i = 0; i < node.ChildCount; i++)
            {
                MarkDownNode found = FindTag(node.Children[i], tag);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Same search as FindTag, matching any heading level.
        /// </summary>
        private static MarkDownNode FindHeading(MarkDownNode node)
        {
            if (node == null)
            {
                return null;
            }
            if (MarkDownTagMapper.IsHeading(node.Tag))
            {
                return node;
            }
            for (int i = 0; i < node.ChildCount; i++)
            {
                MarkDownNode found = FindHeading(node.Children[i]);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Same search as FindTag, matching any of the three list tags.
        /// </summary>
        private static MarkDownNode FindList(MarkDownNode node)
        {
            if (node == null)
            {
                return null;
            }
            if (IsListTag(node.Tag))
            {
                return node;
            }
            for (int i = 0; i < node.ChildCount; i++)
            {
                MarkDownNode found = FindList(node.Children[i]);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Spans are half-open. An empty range acts as a caret: a node at 3..7 contains a caret at
        /// 3 but not at 7.
        /// </summary>
        private static bool Overlaps(MarkDownNode node, int start, int end)
        {
            if (node == null)
            {
                return false;
            }
            if (end <= start)
            {
                return node.Position <= start && node.End > start;
            }
            return node.Position < end && node.End > start;
        }

        /// <summary>
        /// Empty nodes and leaf-like tags cannot be entered, so WrapInline wraps them whole.
        /// </summary>
        private static bool CanDescend(MarkDownNode node)
        {
            if (node == null || node.ChildCount == 0)
            {
                return false;
            }
            if (node.Tag == TagID.Text || node.Tag == TagID.CodeSpan || node.Tag == TagID.SoftBreak || node.Tag == TagID.HardBreak)
            {
                return false;
            }
            return true;
        }

        // These wrap other blocks or mark a line, so open markup around them would be block markup.
        private static bool IsStructural(TagID tag)
        {
            if (tag == TagID.Paragraph || tag == TagID.BlockQuote)
            {
                return true;
            }
            if (MarkDownTagMapper.IsHeading(tag))
            {
                return true;
            }
            if (IsListTag(tag))
            {
                return true;
            }
            if (tag == TagID.ListItem || tag == TagID.TaskItem || tag == TagID.TaskItemDone)
            {
                return true;
            }
            return false;
        }

        private static bool IsListTag(TagID tag)
        {
            return tag == TagID.BulletList || tag == TagID.OrderedList || tag == TagID.TaskList;
        }

        /// <summary>
        /// Kinds other than these four map to None, which turns ApplyInline into a no-op.
        /// </summary>
        private static TagID InlineTag(MarkDownEditKind kind)
        {
            switch (kind)
            {
                case MarkDownEditKind.Bold:
                    return TagID.Strong;
                case MarkDownEditKind.Italic:
                    return TagID.Emphasis;
                case MarkDownEditKind.Strike:
                    return TagID.Strike;
                case MarkDownEditKind.Code:
                    return TagID.CodeSpan;
                default:
                    return TagID.None;
            }
        }

        /// <summary>
        /// Whitespace-only lines count as blank, but the empty piece after a final newline does
        /// not. Example: "a\n" gives false, "a\n \nb" gives true.
        /// </summary>
        private static bool HasBlankLine(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            string[] lines = text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
            int count = lines.Length;
            if (count > 0 && lines[count - 1].Length == 0)
            {
                count--;
            }
            for (int i = 0; i < count; i++)
            {
                if (lines[i].Trim().Length == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// One final newline is dropped before splitting, so "a\nb\n" yields two lines and empty
        /// text yields none.
        /// </summary>
        private static string[] Lines(string text)
        {
            if (text == null)
            {
                text = string.Empty;
            }
            string normalized = text.Replace("\r\n", "\n").Replace('\r', '\n');
            if (normalized.EndsWith("\n"))
            {
                normalized = normalized.Substring(0, normalized.Length - 1);
            }
            if (normalized.Length == 0)
            {
                return new string[0];
            }
            return normalized.Split('\n');
        }

        private static string Plain(MarkDownNode parent, int first, int last)
        {
            StringBuilder result = new StringBuilder();
            for (int i = first; i <= last && i < parent.ChildCount; i++)
            {
                result.Append(PlainText(parent.Children[i]));
            }
            return result.ToString();
        }

        /// <summary>
        /// Text nodes and code spans give their own text, and any other node joins its descendants'
        /// text, so markup is dropped.
        /// </summary>
        private static string PlainText(MarkDownNode node)
        {
            if (node == null)
            {
                return string.Empty;
            }
            if (node.Tag == TagID.Text || node.Tag == TagID.CodeSpan)
            {
                return NodeText(node);
            }
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < node.ChildCount; i++)
            {
                result.Append(PlainText(node.Children[i]));
            }
            return result.ToString();
        }

        /// <summary>
        /// Open elements, such as a childless code span, keep their text in the "text" parameter.
        /// </summary>
        private static string NodeText(MarkDownNode node)
        {
            if (node == null || node.Element == null)
            {
                return string.Empty;
            }
            if (node.Element is MarkDownElementText text)
            {
                return text.Text ?? string.Empty;
            }
            if (node.Element is MarkDownElementOpen open)
            {
                return open.Parameter("text");
            }
            return string.Empty;
        }

        private static string CodeText(MarkDownNode node)
        {
            if (node == null || !(node.Element is MarkDownElementOpen open))
            {
                return string.Empty;
            }
            return open.Parameter("text");
        }

        /// <summary>
        /// Counts only the space character; tabs end the run.
        /// </summary>
        private static string LeadingSpaces(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            int count = 0;
            while (count < text.Length && text[count] == ' ')
            {
                count++;
            }
            return text.Substring(0, count);
        }

        /// <summary>
        /// Counts only the space character from the end; tabs end the run.
        /// </summary>
        private static string TrailingSpaces(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            int count = text.Length;
            while (count > 0 && text[count - 1] == ' ')
            {
                count--;
            }
            return text.Substring(count);
        }

        /// <summary>
        /// New wrappers carry offsets 0, 0 rather than a place in the source.
        /// </summary>
        private static MarkDownNode Open(TagID tag)
        {
            return new MarkDownNode(new MarkDownElementOpen(StructureType.TagOpen, tag, 0, 0));
        }

        private static MarkDownNode Single(TagID tag)
        {
            return new MarkDownNode(new MarkDownElementOpen(StructureType.TagSingle, tag, 0, 0));
        }

        /// <summary>
        /// The span is exactly as long as the text, so pieces made here can be cut again by
        /// SplitEdge and Divide.
        /// </summary>
        private static MarkDownNode TextAt(string text, int start)
        {
            if (text == null)
            {
                text = string.Empty;
            }
            return new MarkDownNode(new MarkDownElementText(text, start, start + text.Length));
        }

        /// <summary>
        /// Builds a single, childless code element whose span ends at the text length; its text
        /// lives in the parameter read by CodeText and NodeText.
        /// </summary>
        private static MarkDownNode Code(string text)
        {
            if (text == null)
            {
                text = string.Empty;
            }
            MarkDownElementOpen element = new MarkDownElementOpen(StructureType.TagSingle, TagID.CodeSpan, 0, text.Length);
            element.SetParameter("text", text);
            return new MarkDownNode(element);
        }

        /// <summary>
        /// Holds the line being built and the finished lines. Break closes the current line only
        /// when it holds something, so consecutive breaks do not create empty items.
        /// </summary>
        private sealed class Bucket
        {
            public List<MarkDownNode> Line
            {
                get { return _line; }
            }

            public List<List<MarkDownNode>> Items
            {
                get { return _items; }
            }

            public void Break()
            {
                if (_line.Count == 0)
                {
                    return;
                }
                _items.Add(_line);
                _line = new List<MarkDownNode>();
            }

            public void Finish()
            {
                Break();
            }

            private List<MarkDownNode> _line = new List<MarkDownNode>();
            private readonly List<List<MarkDownNode>> _items = new List<List<MarkDownNode>>();
        }
    }
}
