using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.Text.Format.MarkDown.Constant;
using WelmeLio.Core.Text.Format.MarkDown.Elements;

namespace WelmeLio.Core.Text.Format.MarkDown.Document
{
    /// <summary>
    /// A single node in the MarkDown syntax tree.
    /// Wraps a MarkDownElement together with
    /// source-position metadata and parent/child wiring.
    /// </summary>
    public class MarkDownNode
    {
        private readonly MarkDownElement _element;
        private readonly List<MarkDownNode> _children = new List<MarkDownNode>();
        private int _end;
        private MarkDownNode _parent;

        /// <summary>
        /// A null element gives a node at 0 with end 0, and every accessor below then returns its
        /// zero value.
        /// </summary>
        internal MarkDownNode(MarkDownElement element)
        {
            _element = element;
            _end = element == null ? 0 : element.End;
        }

        /// <summary>
        /// The underlying element that generated this node.
        /// </summary>
        public MarkDownElement Element
        {
            get { return _element; }
        }

        /// <summary>
        /// The TagID describing the syntax role of this node.
        /// </summary>
        public TagID Tag
        {
            get
            {
                if (_element != null)
                    return _element.Tag;

                return TagID.None;
            }
        }

        /// <summary>
        /// The unique numeric identifier of the underlying element.
        /// </summary>
        public UInt64 ID
        {
            get
            {
                if (_element != null)
                    return _element.ID;

                return 0;
            }
        }

        /// <summary>
        /// The zero-based inclusive start position in the source text.
        /// </summary>
        public Int32 Position
        {
            get
            {
                if (_element != null)
                    return _element.Start;

                return 0;
            }
        }

        /// <summary>
        /// The exclusive end position in the source text.
        /// Initialised from the element's end; updated by SetEnd().
        /// </summary>
        public Int32 End
        {
            get { return _end; }
        }

        /// <summary>
        /// The number of source characters covered by this node (including markup characters).
        /// </summary>
        public Int32 Length
        {
            // Position is read from the element each time, so Length follows any later change to
            // the element's start.
            get { return _end - Position; }
        }

        /// <summary>
        /// The parent node in the syntax tree, or null for the root.
        /// </summary>
        public MarkDownNode Parent
        {
            get { return _parent; }
        }

        /// <summary>
        /// The child nodes in parse order.
        /// </summary>
        public IList<MarkDownNode> Children
        {
            get { return _children; }
        }

        /// <summary>
        /// The number of direct child nodes.
        /// </summary>
        public Int32 ChildCount
        {
            get { return _children.Count; }
        }

        /// <summary>
        /// Whether the supplied character position falls within [Position, End).
        /// </summary>
        public Boolean Contains(Int32 position)
        {
            return position >= Position && position < _end;
        }

        /// <summary>
        /// Appends a child and wires the parent pointer.
        /// </summary>
        internal void Add(MarkDownNode child)
        {
            Insert(_children.Count, child);
        }

        /// <summary>
        /// Inserts the node at a specific child position.
        /// </summary>
        internal void Insert(Int32 index, MarkDownNode child)
        {
            if (child == null)
                return;

            if (index < 0)
                index = 0;

            if (index > _children.Count)
                index = _children.Count;

            // Moving a child within the same parent is a reorder, not a duplicate insert.
            if (object.ReferenceEquals(child._parent, this))
            {
                var intExistingIndex = _children.IndexOf(child);
                if (intExistingIndex < 0)
                    return;
                // Inserting at the child's own index, or just after it, leaves the order as it is,
                // so the call does nothing.
                if (intExistingIndex == index || intExistingIndex + 1 == index)
                    return;

                _children.RemoveAt(intExistingIndex);
                // Removing the child first shifts later items left by one. For example, moving
                // from 1 to 4 in a list of 5 lands the child at index 3, just before the item that
                // was at 4.
                if (intExistingIndex < index)
                    index--;
            }
            else if (child._parent != null)
            {
                // A node has only one parent, so it is detached from its old parent before it is
                // attached here.
                child._parent.Remove(child);
            }

            _children.Insert(index, child);
            child._parent = this;
        }

        /// <summary>
        /// Removes a child reference and clears its parent when it is owned by this node.
        /// </summary>
        internal void Remove(MarkDownNode child)
        {
            if (child == null)
                return;

            // The parent is cleared only when this node owns the child, so a stale entry can't
            // detach a node that now belongs elsewhere.
            if (_children.Remove(child) && object.ReferenceEquals(child._parent, this))
                child._parent = null;
        }

        /// <summary>
        /// Removes all children.
        /// </summary>
        internal void ClearChildren()
        {
            // Removed children keep their Parent pointer.
            _children.Clear();
        }

        /// <summary>
        /// Updates the end position (only moves forward should be attempted by callers).
        /// </summary>
        internal void SetEnd(Int32 end)
        {
            if (end < Position)
                end = Position;
            _end = end;
        }
    }
}
