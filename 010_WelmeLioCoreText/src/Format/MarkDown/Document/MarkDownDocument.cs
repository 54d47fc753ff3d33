/*
 * Holds the root of a parsed Markdown node tree plus a flat list of indexed nodes, so position
 * lookups run as binary searches over that list instead of tree walks. Reset empties both before a
 * rebuild and Index appends, and Find and Collect assume the list stays sorted by ascending
 * Position.
 */
using System.Collections.Generic;
using WelmeLio.Core.Text.Format.MarkDown.Interface;
using WelmeLio.Core.Text.Format.MarkDown.Mapper;

namespace WelmeLio.Core.Text.Format.MarkDown.Document
{
	public class MarkDownDocument : MarkDownNode
	{
		private readonly List<MarkDownNode> _ordered = new List<MarkDownNode>();

		public MarkDownDocument()
			: base(null)
		{
		}

		public MarkDownNode Find(int position)
		{
			if(_ordered.Count == 0 || position < 0)
				return(this);

			int index = LastAtOrBefore(position);

			if(index < 0)
				return(this);

			MarkDownNode current;
			MarkDownNode boundary = null;
			MarkDownNode nearest = null;

			// Walks back from the last node starting at or before position. The first node whose
			// Contains accepts position wins; otherwise the lowest-index node starting exactly
			// there; otherwise the closest node starting earlier. For starts 0, 5, 5, position 5
			// and no container, index 1 is returned.
			for(; index >= 0; index--)
			{
				current = _ordered[index];

				if(current.Contains(position))
					return(current);

				if(current.Position == position)
					boundary = current;

				if(nearest == null && current.Position < position)
					nearest = current;
			}

			if(boundary != null)
				return(boundary);

			return(nearest ?? _ordered[0]);
		}

		public void Collect(int start, int end, IList<MarkDownNode> nodes)
		{
			if(nodes == null || end <= start || _ordered.Count == 0)
				return;

			int index = FirstAtOrAfter(start);

			// Steps back one slot so that a node beginning before start but still running past it
			// is reported too.
			if(index > 0 && _ordered[index - 1].End > start)
				index--;

			for(int count = _ordered.Count; index < count; index++)
			{
				MarkDownNode node = _ordered[index];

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

		internal void Index(MarkDownNode node)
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
