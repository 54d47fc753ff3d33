using System;
using System.Linq;
using System.Collections.Generic;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;

namespace WelmeLio.Core.WEB.Markup.HTML.PipeLine
{
	/////////////////////////////////////////////////////////////////////////////
	public class StackOutput<TWrapper> : IElementStack, IEnumerable<TWrapper>
		where TWrapper : class, IElementWrapper
	{
		/////////////////////////////////////////////////////////////////////////
		public StackOutput()
			: this(null, false)
		{
		}

		/////////////////////////////////////////////////////////////////////////
		public StackOutput(bool bAllowText)
			: this(null, bAllowText)
		{
		}

		/////////////////////////////////////////////////////////////////////////
		public StackOutput(Func<HTMLElement, TWrapper> funcCreateWapper, bool bAllowText)
		{
			// Without a create function, only Push(TWrapper) can be used; Push(HTMLElement)
			// throws.
			_funcCreateWapper = funcCreateWapper;
			// When false, wrappers around text elements are dropped on push, so the stack tracks
			// only tags.
			_bAllowText = bAllowText;
		}

		/////////////////////////////////////////////////////////////////////////
		public TagID LastElementID
		{
			get
			{
				int intFinal = _lstTags.Count - 1;
				// Reports TagID.Unknown for an empty stack.
				return (intFinal >= 0 ? _lstTags[intFinal].Element.NameID : TagID.Unknown);
			}
		}

		/////////////////////////////////////////////////////////////////////////
		public TWrapper LastElement
		{
			get
			{
				int intFinal = _lstTags.Count - 1;
				// Returns null for an empty stack, because TWrapper is constrained to a class.
				return (intFinal >= 0 ? _lstTags[intFinal] : default(TWrapper));
			}
		}

		/////////////////////////////////////////////////////////////////////////
		public int Count
		{
			get { return _lstTags.Count; }
		}

		/////////////////////////////////////////////////////////////////////////
		public TWrapper this[int intIndex]
		{
			// Index 0 is the outermost wrapper.
			get { return _lstTags[intIndex]; }
		}

		/////////////////////////////////////////////////////////////////////////
		public string Path
		{
			// The path is cached and joins element names outermost first, so wrappers for A then B
			// give "A/B".
			get
			{
				// no cache, so create...
				if (_strPath == null)
				{
					// Create the new path...
					System.Text.StringBuilder sbPath = new System.Text.StringBuilder();
					// Any change to _lstTags must reset _strPath, or this returns a path that no
					// longer matches the stack.
					foreach (TWrapper el in _lstTags)
					{
						// Add a seperator...
						if (sbPath.Length > 0)
							sbPath.Append('/');

						// Add the name...
                        sbPath.Append(el.Element.NameID);
					}

					// Cache the full path...
					_strPath = sbPath.ToString();
				}

				// return the path...
				return _strPath;
			}
		}

		/////////////////////////////////////////////////////////////////////////
		public IEnumerator<TWrapper> GetEnumerator()
		{
			// Enumeration runs from outermost to innermost, the reverse of the Iterate methods,
			// which start at the top.
			return _lstTags.GetEnumerator();
		}

		/////////////////////////////////////////////////////////////////////////
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			// The non-generic enumerator follows the same outermost-first order.
			return _lstTags.GetEnumerator();
		}


		/////////////////////////////////////////////////////////////////////////
		HTMLElement IElementStack.LastElement
		{
			// delegate the call...
			get { return (LastElement != null ? LastElement.Element : null); }
		}

		/////////////////////////////////////////////////////////////////////////
		HTMLElement IElementStack.this[int intIndex]
		{
			// delegate the call...
			get { return this[intIndex].Element; }
		}


		/////////////////////////////////////////////////////////////////////////
		public void Push(HTMLElement htmlElement)
		{
			// Setup we have a wrapper create...
			if (_funcCreateWapper == null)
				throw new ArgumentNullException("No create function has been set.");

			// The wrapper built here still goes through the text filter in Push(TWrapper).
			Push(_funcCreateWapper(htmlElement));
		}

		/////////////////////////////////////////////////////////////////////////
		public void Push(TWrapper wrapperAdd)
		{
			// add the wraper if we can...
			if (_bAllowText || !(wrapperAdd.Element is HTMLElementText))
			{
				// Reading wrapperAdd.Element means a null wrapper throws here.
				_lstTags.Add(wrapperAdd);
				_strPath = null;
			}
		}

		/////////////////////////////////////////////////////////////////////////
		public TWrapper Pop()
		{
			// default the wrapper...
			TWrapper wrapperPiped = default(TWrapper);

			// Remove the final tag...
			int intFinal = _lstTags.Count - 1;
			// On an empty stack this returns null instead of throwing.
			if (intFinal >= 0)
			{
				wrapperPiped = _lstTags[intFinal];
				_lstTags.RemoveAt(intFinal);
			}
			// The path is reset even when nothing was removed, which is harmless because it is
			// only rebuilt on demand.
			_strPath = null;

			// Return what we removed...
			return wrapperPiped;
		}

		/////////////////////////////////////////////////////////////////////////
		public TWrapper PopUnwind(HTMLElement htmlElement)
		{
			// re-path it...
			return PopUnwind(htmlElement.NameID);
		}

		/////////////////////////////////////////////////////////////////////////
		public TWrapper PopUnwind(TagID tiRemove)
		{
			// default the wrapper...
			TWrapper wrapperPiped = default(TWrapper);

			// Find where it is...
			int intIndex = IndexOf(tiRemove);

			// did we find it?
			if (intIndex != -1)
			{
				// Save what we are goign to remove...
				wrapperPiped = _lstTags[intIndex];

				// remove all tags above (and the match)
				_lstTags.RemoveRange(intIndex, _lstTags.Count - intIndex);
			}
			// The returned wrapper is the matched one, the lowest removed, not the top of the
			// stack; if there is no match, null is returned and nothing changes.
			_strPath = null;

			// Return whatever we removed...
			return wrapperPiped;
		}

		/////////////////////////////////////////////////////////////////////////
		public void RemoveFrom(int intIndex)
		{
			// An index at or past Count is a no-op, but a negative index throws from RemoveRange.
			if (intIndex < _lstTags.Count)
			{
				// Removes the entry at intIndex and every entry above it.
				_lstTags.RemoveRange(intIndex, _lstTags.Count - intIndex);
				_strPath = null;
			}
		}

		/////////////////////////////////////////////////////////////////////////
		public void Clear()
		{
			// Resetting the path keeps the cache consistent with the emptied list.
			_strPath = null;
			_lstTags.Clear();
		}


		/////////////////////////////////////////////////////////////////////////
		public bool Contains(TagID tiFind)
		{
			// Matches the innermost wrapper whose element has the tag ID.
			return IndexOf(tiFind) != -1;
		}

		/////////////////////////////////////////////////////////////////////////
		public bool ContainsAny(TagID[] atiFind)
		{
			// Matches the innermost wrapper whose element has any of the given IDs.
			return IndexOfAny(atiFind) != -1;
		}

		/////////////////////////////////////////////////////////////////////////
		public int IndexOf(TagID tiFind)
		{
			// Search for 
			for (int intIndex = (_lstTags.Count - 1); intIndex >= 0; intIndex--)
			{
				// did we find it?
				if (_lstTags[intIndex].Element.NameID == tiFind)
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
				if (Array.Exists(atiFind, ti => ti == _lstTags[intIndex].Element.NameID))
					return intIndex;
			}

			// not found...
			return -1;
		}

		/////////////////////////////////////////////////////////////////////////
		public int IndexOf(int intEndOffset, Func<TWrapper, bool> funcMatch)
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
		public int IndexOf(int intEndOffset, Func<HTMLElement, bool> funcMatch)
		{
			// Search for 
			for (int intIndex = (_lstTags.Count - intEndOffset - 1); intIndex >= 0; intIndex--)
			{
				// did we find it?
				if (funcMatch(_lstTags[intIndex].Element))
					return intIndex;
			}

			// not found...
			return -1;
		}

		/////////////////////////////////////////////////////////////////////////
		public bool Contains(Func<TWrapper, bool> funcMatch)
		{
			// An offset of 0 searches the whole stack; a larger offset skips that many top entries
			// and must not be negative.
			return Contains(0, funcMatch);
		}

		/////////////////////////////////////////////////////////////////////////
		public bool Contains(int intEndOffset, Func<TWrapper, bool> funcMatch)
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
		public bool Contains(HTMLElement element)
		{
			// Elements are compared by their ID, not by reference.
			return Contains(0, element);
		}


		/////////////////////////////////////////////////////////////////////////
		public bool Contains(int intEndOffset, HTMLElement element)
		{
			// A null element is never contained.
			if (element == null)
				return false;

			// compare via the HTMLElement ID
			for (int intIndex = (_lstTags.Count - intEndOffset - 1); intIndex >= 0; intIndex--)
			{
				// did we find it?
				if (_lstTags[intIndex].Element.ID == element.ID)
					return true;
			}

			// not found...
			return false;
		}


		/////////////////////////////////////////////////////////////////////////
		public bool Contains(Func<HTMLElement, bool> funcMatch)
		{
			// An offset of 0 searches the whole stack from the top down.
			return Contains(0, funcMatch);
		}

		/////////////////////////////////////////////////////////////////////////
		public bool Contains(int intEndOffset, Func<HTMLElement, bool> funcMatch)
		{
			// Search for 
			for (int intIndex = (_lstTags.Count - intEndOffset - 1); intIndex >= 0; intIndex--)
			{
				// did we find it?
				if (funcMatch(_lstTags[intIndex].Element))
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
				HTMLElement htmlEl = _lstTags[intIndex].Element;

				// did we find it?
				if (funcMatch(htmlEl))
					return htmlEl;
			}

			// not found...
			return null;
		}

		/////////////////////////////////////////////////////////////////////////
		public IEnumerable<HTMLElement> Iterate()
		{
			// Iterate the wrappers (Backwards order)
			for (int intIndex = (_lstTags.Count - 1); intIndex >= 0; intIndex--)
			{
				// yield it...
				yield return _lstTags[intIndex].Element;
			}
		}

		/////////////////////////////////////////////////////////////////////////
		public IEnumerable<T> Iterate<T>()
			where T : HTMLElement
		{
			// Iterate the wrappers (Backwards order)
			for (int intIndex = (_lstTags.Count - 1); intIndex >= 0; intIndex--)
			{
				// get the element...
				HTMLElement htmlEl = _lstTags[intIndex].Element;

				// are we the right type?
				if (htmlEl is T)
				{
					// yield it...
					yield return (T)htmlEl;
				}
			}
		}

		/////////////////////////////////////////////////////////////////////////
		public IEnumerable<HTMLElement> Iterate(Func<HTMLElement, bool> funcMatch)
		{
			// Iterate the wrappers (Backwards order)
			for (int intIndex = (_lstTags.Count - 1); intIndex >= 0; intIndex--)
			{
				// get the element...
				HTMLElement htmlEl = _lstTags[intIndex].Element;

				// are we the right type?
				if (funcMatch(htmlEl))
				{
					// yield it...
					yield return htmlEl;
				}
			}
		}

		/////////////////////////////////////////////////////////////////////////
		public IEnumerable<HTMLElement> Iterate(int intEndOffset, Func<HTMLElement, bool> funcMatch)
		{
			// Iterate the wrappers (Backwards order)
			for (int intIndex = (_lstTags.Count - intEndOffset - 1); intIndex >= 0; intIndex--)
			{
				// get the element...
				HTMLElement htmlEl = _lstTags[intIndex].Element;

				// are we the right type?
				if (funcMatch(htmlEl))
				{
					// yield it...
					yield return htmlEl;
				}
			}
		}

		/////////////////////////////////////////////////////////////////////////
		public IEnumerable<TWrapper> IterateUnwind(TagID tiRemove)
		{
			// Find where it is...
			int intIndex = IndexOf(tiRemove);

			// did we find it?
			if (intIndex != -1)
			{
				// Iterate the wrappers (Forwards order, from the match)
				for (; intIndex < _lstTags.Count; intIndex++)
				{
					// yield it...
					yield return _lstTags[intIndex];
				}
			}
		}


		/////////////////////////////////////////////////////////////////////////
		private readonly List<TWrapper> _lstTags = new List<TWrapper>();
		/// <summary>
		/// Null means the path must be rebuilt on the next read.
		/// </summary>
		private string _strPath;

		/// <summary>
		/// Null is allowed here, and only Push(HTMLElement) depends on it.
		/// </summary>
		private readonly Func<HTMLElement, TWrapper> _funcCreateWapper;
		/// <summary>
		/// Fixed at construction, so one stack never mixes its policy on text elements.
		/// </summary>
		private readonly bool _bAllowText;
	}
}
