/*
 * Provides position lookups over a tree of layout nodes in the same way as MarkDownDocument: a
 * flat list filled by Index, binary searches that assume ascending Position, Find returning the
 * node under a position and Collect gathering nodes that overlap a range. The root itself is what
 * Find returns when nothing is indexed, when position is negative or when every node starts later.
 */
using System.Collections.Generic;
using WelmeLio.Core.Text.Format.MarkDown.Constant;

namespace WelmeLio.Core.Text.Format.MarkDown.Document
{
	public class MarkDownLayout : MarkDownLayoutNode
	{
		private readonly List<MarkDownLayoutNode> _ordered = new List<MarkDownLayoutNode>();

		public MarkDownLayout()
			: base(TagID.None, 0UL, 0, 0)
		{
		}

		public MarkDownLayoutNode Find(int position)
		{
			if(_ordered.Count == 0 || position < 0)
				return(this);

			int index = LastAtOrBefore(position);

			if(index < 0)
				return(this);

			MarkDownLayoutNode current;
			MarkDownLayoutNode boundary = null;
			// Holds a list index rather than a node; -1 means no node starting before position has
			// been seen yet.
			int nearest = -1;

			for(; index >= 0; index--)
			{
				current = _ordered[index];

				if(current.Contains(position))
					return(current);

				if(current.Position == position)
					boundary = current;

				if(current.Position < position && nearest < 0)
					nearest = index;
			}

			if(boundary != null)
				return(boundary);
			// A containing node beats one starting exactly at position, which beats the nearest
			// earlier start; for starts 2 and 7 with position 9 inside neither, index 1 is
			// returned.
			return(_ordered[(nearest < 0) ? 0 : nearest]);
		}

		public void Collect(int start, int end, IList<MarkDownLayoutNode> nodes)
		{
			if(nodes == null || end <= start || _ordered.Count == 0)
				return;

			int index = FirstAtOrAfter(start);

			if(index > 0 && _ordered[index - 1].End > start)
				index--;

			for(int count = _ordered.Count; index < count; index++)
			{
				MarkDownLayoutNode node = _ordered[index];

				if(node.Position >= end)
					break;

				if(node.End > start)
					nodes.Add(node);
			}
		}

		internal void Reset()
		{
			ClearChildren();
			_ordered.Clear();
			SetEnd(0);
		}

		internal void Index(MarkDownLayoutNode node)
		{
			if(node == null || node == this)
				return;

			_ordered.Add(node);
		}

		private int FirstAtOrAfter(int position)
		{
			int lower = 0, upper = _ordered.Count - 1, middle, result = _ordered.Count;

			while(lower <= upper)
			{
				middle = lower + ((upper - lower) / 2);

				if(_ordered[middle].Position >= position)
				{
					result = middle;
					upper = middle - 1;
				}
				else
					lower = middle + 1;
			}

			return(result);
		}

		private int LastAtOrBefore(int position)
		{
			int lower = 0, upper = _ordered.Count - 1, middle, result = -1;

			while(lower <= upper)
			{
				middle = lower + ((upper - lower) / 2);

				if(_ordered[middle].Position <= position)
				{
					result = middle;
					lower = middle + 1;
				}
				else
					upper = middle - 1;
			}

			return(result);
		}
	}
}
