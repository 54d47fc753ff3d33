/*
 * Finds the markdown layout node of a given tag or edit kind around a document position and
 * reports its span. Lookups start at the node document.Find returns and climb Parent links, so the
 * innermost match wins, while Collect walks a whole subtree to gather every match that meets a
 * range.
 */
using WelmeLio.Core.Text.Format.MarkDown.Constant;
using WelmeLio.Core.Text.Format.MarkDown.Document;
using WelmeLio.Core.Text.Format.MarkDown.Editing.Constant;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.Format.MarkDown.Editing
{
    public static class MarkDownLayoutEditing
    {
        public static bool TryLink(this MarkDownLayout document, int position, out int start, out int length)
            => TryTag(document, position, TagID.Link, out start, out length);

        public static bool TryImage(this MarkDownLayout document, int position, out int start, out int length)
            => TryTag(document, position, TagID.Image, out start, out length);

        public static bool TryCodeBlock(this MarkDownLayout document, int position, out int start, out int length)
            => TryTag(document, position, TagID.CodeBlock, out start, out length);

        public static bool TryTable(this MarkDownLayout document, int position, out int start, out int length)
            => TryTag(document, position, TagID.Table, out start, out length);

        /// <summary>
        /// Every false return leaves start and length at 0.
        /// </summary>
        private static bool TryTag(MarkDownLayout document, int position, TagID tag, out int start, out int length)
        {
            start = 0;
            length = 0;
            if (document == null || position < 0) return false;
            for (MarkDownLayoutNode node = document.Find(position); node != null; node = node.Parent)
            {
                if (node.Tag != tag) continue;
                int end = node.End;
                // A node with no usable End borrows Extent; if that still ends at or before
                // Position, the search stops instead of trying outer ancestors.
                if (end <= node.Position) end = MarkDownLayoutNodes.Extent(node);
                if (end <= node.Position) return false;
                // A match not covering position, e.g. Position 5 and end 9 for position 9, is
                // skipped in favour of its parent.
                if (node.Position > position || end <= position) continue;
                start = node.Position;
                length = end - node.Position;
                return true;
            }
            return false;
        }
    }

    internal static class MarkDownLayoutNodes
    {
        /// <summary>
        /// Only the last child is followed at each level, so the result is the larger of End and
        /// the ends along that chain; a null node yields 0.
        /// </summary>
        public static int Extent(MarkDownLayoutNode node)
        {
            if (node == null) return 0;
            int end = node.End;
            IList<MarkDownLayoutNode> children = node.Children;
            if (children.Count == 0) return end;
            int childEnd = Extent(children[children.Count - 1]);
            if (childEnd > end) end = childEnd;
            return end;
        }

        public static MarkDownLayoutNode Match(MarkDownLayout document, int position, MarkDownEditKind kind)
        {
            if (document == null || position < 0) return null;
            for (MarkDownLayoutNode node = document.Find(position); node != null; node = node.Parent)
            {
                bool contains = node.Position <= position && Extent(node) > position;
                if (Mapper.MarkDownEditKindMapper.Matches(kind, node) && contains) return node;
            }
            return null;
        }

        /// <summary>
        /// Pre-order, and children are visited even when their parent does not overlap the range.
        /// </summary>
        public static void Collect(MarkDownLayoutNode node, int start, int end, MarkDownEditKind kind, List<MarkDownLayoutNode> found)
        {
            if (node == null) return;
            int nodeEnd = Extent(node);
            if (Overlaps(node.Position, nodeEnd, start, end) && Mapper.MarkDownEditKindMapper.Matches(kind, node)) found.Add(node);
            IList<MarkDownLayoutNode> children = node.Children;
            for (int i = 0; i < children.Count; i++) Collect(children[i], start, end, kind, found);
        }

        private static bool Overlaps(int nodeStart, int nodeEnd, int start, int end)
        {
            // A non-empty range needs real overlap, so node 5..10 does not meet range 10..12. An
            // empty or reversed range is a caret that the node must contain, so node 5..10 holds a
            // caret at 5 but not at 10.
            return end > start ? nodeStart < end && nodeEnd > start : nodeStart <= start && nodeEnd > start;
        }
    }
}
