using WelmeLio.Core.Text.Format.MarkDown.Constant;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.Format.MarkDown.Document
{
	/// <summary>
	/// A read-only position record in the layout tree, whose range always satisfies 0 &lt;=
	/// Position &lt;= End.
	/// </summary>
	public class MarkDownLayoutNode
	{
		private readonly TagID _tag;
		private readonly ulong _id;
		private readonly int _position;
		private readonly List<MarkDownLayoutNode> _children = new List<MarkDownLayoutNode>();
		private int _end;
		private MarkDownLayoutNode _parent;

		internal MarkDownLayoutNode(TagID tag, ulong id, int position, int end)
		{
			_tag = tag;
			_id = id;
			// Negative starts are clamped to zero, and an end before the start collapses to an
			// empty range, so Length is never negative.
			_position = position < 0 ? 0 : position;
			_end = end < _position ? _position : end;
		}

		/// <summary>
		/// Gets the Markdown syntax tag represented by this frame node.
		/// </summary>
		public TagID Tag
		{
			get { return _tag; }
		}

		/// <summary>
		/// Gets the unique Markdown element identifier.
		/// </summary>
		public ulong ID
		{
			get { return _id; }
		}

		/// <summary>
		/// Gets the zero-based start position in the parser source text.
		/// </summary>
		public int Position
		{
			get { return _position; }
		}

		/// <summary>
		/// Gets the exclusive end position in the parser source text.
		/// </summary>
		public int End
		{
			get { return _end; }
		}

		/// <summary>
		/// Gets the number of source characters covered by this node.
		/// </summary>
		public int Length
		{
			get { return _end - _position; }
		}

		/// <summary>
		/// Gets the containing Markdown frame node, when present.
		/// </summary>
		public MarkDownLayoutNode Parent
		{
			get { return _parent; }
		}

		/// <summary>
		/// Gets the child frame nodes in source order.
		/// </summary>
		public IList<MarkDownLayoutNode> Children
		{
			get { return _children; }
		}

		/// <summary>
		/// Gets the number of immediate child frame nodes.
		/// </summary>
		public int ChildCount
		{
			get { return _children.Count; }
		}

		/// <summary>
		/// Determines whether the supplied source position is inside this node.
		/// </summary>
		/// <param name="position">The source position to inspect.</param>
		/// <returns><c>true</c> when the position is covered by this node; otherwise, <c>false</c>.</returns>
		public bool Contains(int position)
		{
			// End is exclusive: a node at 3 with end 7 covers 3 through 6, and an empty node
			// contains no position.
			return position >= _position && position < _end;
		}

		/// <summary>
		/// Adds a child and sets its parent to this node.
		/// </summary>
		/// <param name="child">The child node to append.</param>
		internal void Add(MarkDownLayoutNode child)
		{
			if (child == null)
				return;

			_children.Add(child);
			// Parent is set without removing the child from any earlier parent, so callers must
			// add each node once.
			child._parent = this;
		}

		/// <summary>
		/// Removes this node's children.
		/// </summary>
		internal void ClearChildren()
		{
			_children.Clear();
		}

		/// <summary>
		/// Updates the source end while retaining a valid zero-or-more length range.
		/// </summary>
		/// <param name="end">The proposed exclusive end position.</param>
		internal void SetEnd(int end)
		{
			// The same clamp as the constructor, so the range keeps zero or more length after an
			// update.
			if (end < _position)
				end = _position;
			_end = end;
		}
	}

}
