using System;
using System.Collections.Generic;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Common;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;

namespace WelmeLio.Core.WEB.Markup.HTML.PipeLine
{
	/////////////////////////////////////////////////////////////////////////////
	public class StackElement : IElementStack
	{
		/////////////////////////////////////////////////////////////////////////
		public StackElement()
		{

		}

		/////////////////////////////////////////////////////////////////////////
		public TagID LastElementID
		{
			// An empty stack reports TagID.Unknown rather than throwing, so callers can test the
			// innermost tag without checking Count first.
			get
			{
				int intFinal = _lstTags.Count - 1;
				return (intFinal >= 0 ? _lstTags[intFinal].NameID : TagID.Unknown);
			}
		}

		/////////////////////////////////////////////////////////////////////////
		public HTMLElement LastElement
		{
			// Returns null when the stack is empty.
			get
			{
				int intFinal = _lstTags.Count - 1;
				return (intFinal >= 0 ? _lstTags[intFinal] : null);
			}
		}

		/////////////////////////////////////////////////////////////////////////
		public int Count
		{
			get { return _lstTags.Count; }
		}

		/////////////////////////////////////////////////////////////////////////
		public HTMLElement this[int intIndex]
		{
			// Index 0 is the outermost open tag and Count - 1 the innermost; out-of-range indexes
			// throw.
			get { return _lstTags[intIndex]; }
		}

		/////////////////////////////////////////////////////////////////////////
		public string Path
		{
			// The path runs outermost to innermost and joins the TagID names with '/', so a stack
			// of A then B gives "A/B".
			get
			{
				// no cache, so create...
				if (_strPath == null)
				{
					// Create the new path...
					System.Text.StringBuilder sbPath = new System.Text.StringBuilder();
					// The path is built once and cached; every method that changes _lstTags must
					// reset _strPath to null or stale paths are returned.
					foreach (HTMLElement el in _lstTags)
					{
						// Add a seperator...
						if (sbPath.Length > 0)
							sbPath.Append('/');

						// Add the name...
                        sbPath.Append(el.NameID);
					}

					// Cache the full path...
					_strPath = sbPath.ToString();
				}

				// return the path...
				return _strPath;
			}
		}


		/////////////////////////////////////////////////////////////////////////
		public bool Contains(TagID tiFind)
		{
			// IndexOf searches from the top down, so this finds the innermost open tag with that
			// ID.
			return IndexOf(tiFind) != -1;
		}

		/////////////////////////////////////////////////////////////////////////
		public bool ContainsAny(TagID[] atiFind)
		{
			return IndexOfAny(atiFind) != -1;
		}

		/////////////////////////////////////////////////////////////////////////
		public int IndexOf(TagID tiFind)
		{
			// Search for 
			for (int intIndex = (_lstTags.Count - 1); intIndex >= 0; intIndex--)
			{
				// did we find it?
				if (_lstTags[intIndex].NameID == tiFind)
					return intIndex;
			}

			// not found...
			return -1;
		}

		/////////////////////////////////////////////////////////////////////////
		public int IndexOfAny(TagID[] atiFind)
		{
			// Search for the first match...
			for (int intIndex = (_lstTags.Count - 1); intIndex >= 0; intIndex--)
			{
				// Check if we found it?
				if (Array.Exists(atiFind, ti => ti == _lstTags[intIndex].NameID))
					return intIndex;
			}

			// not found...
			return -1;
		}

		/////////////////////////////////////////////////////////////////////////
		public int IndexOf(int intEndOffset, Func<HTMLElement, bool> funcMatch)
		{
			// Search for 
			for (int intIndex = (_lstTags.Count - intEndOffset - 1); intIndex >= 0; intIndex--)
			{
				// did we find it?
				if (funcMatch(_lstTags[intIndex]))
					return intIndex;
			}

			// not found...
			return -1;
		}

		/////////////////////////////////////////////////////////////////////////
		public bool Contains(HTMLElement element)
		{
			// Elements are matched by their ID, not by reference or tag name.
			return Contains(0, element);
		}


		/////////////////////////////////////////////////////////////////////////
		public bool Contains(int intEndOffset, HTMLElement element)
		{
			// A null element is never contained, and this check returns before the loop reads
			// element.ID.
			if (element == null)
				return false;

			// compare via the HTMLElement ID
			for (int intIndex = (_lstTags.Count - intEndOffset - 1); intIndex >= 0; intIndex--)
			{
				// did we find it?
				if (_lstTags[intIndex].ID == element.ID)
					return true;
			}

			// not found...
			return false;
		}


		/////////////////////////////////////////////////////////////////////////
		public bool Contains(Func<HTMLElement, bool> funcMatch)
		{
			// The offset skips the top entries: with Count 5 and offset 2 the search starts at
			// index 2. The offset must not be negative.
			return Contains(0, funcMatch);
		}

		/////////////////////////////////////////////////////////////////////////
		public bool Contains(int intEndOffset, Func<HTMLElement, bool> funcMatch)
		{
			// Search for 
			for (int intIndex = (_lstTags.Count - intEndOffset - 1); intIndex >= 0; intIndex--)
			{
				// did we find it?
				if (funcMatch(_lstTags[intIndex]))
					return true;
			}

			// not found...
			return false;
		}

		/////////////////////////////////////////////////////////////////////////
		public HTMLElement Find(Func<HTMLElement, bool> funcMatch)
		{
			// Search for 
			for (int intIndex = (_lstTags.Count - 1); intIndex >= 0; intIndex--)
			{
				// get the element...
				HTMLElement htmlEl = _lstTags[intIndex];

				// did we find it?
				if (funcMatch(htmlEl))
					return htmlEl;
			}

			// not found...
			return null;
		}

		/////////////////////////////////////////////////////////////////////////
		public System.Collections.Generic.IEnumerable<HTMLElement> Iterate()
		{
			// Iterate the wrappers (Backwards order)
			for (int intIndex = (_lstTags.Count - 1); intIndex >= 0; intIndex--)
			{
				// yield it...
				yield return _lstTags[intIndex];
			}
		}

		/////////////////////////////////////////////////////////////////////////
		public System.Collections.Generic.IEnumerable<T> Iterate<T>()
			where T : HTMLElement
		{
			// Iterate the wrappers (Backwards order)
			for (int intIndex = (_lstTags.Count - 1); intIndex >= 0; intIndex--)
			{
				// get the element...
				HTMLElement htmlEl = _lstTags[intIndex];

				// are we the right type?
				if (htmlEl is T)
				{
					// yield it...
					yield return (T)htmlEl;
				}
			}
		}

		/////////////////////////////////////////////////////////////////////////
		public System.Collections.Generic.IEnumerable<HTMLElement> Iterate(Func<HTMLElement, bool> funcMatch)
		{
			// Iterate the wrappers (Backwards order)
			for (int intIndex = (_lstTags.Count - 1); intIndex >= 0; intIndex--)
			{
				// get the element...
				HTMLElement htmlEl = _lstTags[intIndex];

				// are we the right type?
				if (funcMatch(htmlEl))
				{
					// yield it...
					yield return htmlEl;
				}
			}
		}

		/////////////////////////////////////////////////////////////////////////
		public System.Collections.Generic.IEnumerable<HTMLElement> Iterate(int intEndOffset, Func<HTMLElement, bool> funcMatch)
		{
			// Iterate the wrappers (Backwards order)
			for (int intIndex = (_lstTags.Count - intEndOffset - 1); intIndex >= 0; intIndex--)
			{
				// get the element...
				HTMLElement htmlEl = _lstTags[intIndex];

				// are we the right type?
				if (funcMatch(htmlEl))
				{
					// yield it...
					yield return htmlEl;
				}
			}
		}

		/////////////////////////////////////////////////////////////////////////
		internal void Clear()
		{
			// Resetting the path keeps the cache consistent with the emptied list.
			_lstTags.Clear();
			_strPath = null;
		}

		/////////////////////////////////////////////////////////////////////////
		internal void Push(HTMLElement elementAdd)
		{
			// Text elements are never tracked, so the stack holds only tags.
			if (!(elementAdd is HTMLElementText))
			{
				_lstTags.Add(elementAdd);
				_strPath = null;
			}
		}

		/////////////////////////////////////////////////////////////////////////
		internal HTMLElement FindMatching(TagID tiFind)
		{
			int intIndex = IndexOf(tiFind);
			// Returns the innermost open element with the ID, or null when that tag is not open.
			return (intIndex != -1 ? _lstTags[intIndex] : null);
		}

		/////////////////////////////////////////////////////////////////////////
		internal void PopUnwind(TagID tiRemove)
		{
			// Find where it is...
			int intIndex = IndexOf(tiRemove);

			// did we find it?
			if (intIndex != -1)
			{
				// remove all tags above (and the match)
				_lstTags.RemoveRange(intIndex, _lstTags.Count - intIndex);
				// Removes the innermost match and everything opened after it, so unclosed inner
				// tags are dropped too; with no match the stack is left as it is.
				_strPath = null;
			}
		}

		/////////////////////////////////////////////////////////////////////////
		private readonly List<HTMLElement> _lstTags = new List<HTMLElement>();
		/// <summary>
		/// Null means the path must be rebuilt on the next read.
		/// </summary>
		private string _strPath;
	}
}
