/*
 * Keeps an ordered stack of open HTML elements, each held in a caller-chosen wrapper type, in a
 * list whose last entry is the top. Pushes can wrap a raw element through an optional factory and
 * can skip text elements. Pops either remove one entry or unwind down to the nearest entry with a
 * given TagID. Most lookups scan from the top down, so they find the most recently opened match
 * first. A cached slash-joined Path is rebuilt lazily and is reset by every method that changes
 * the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WelmeLio.Core.Text.Format.HTML.Constant;
using WelmeLio.Core.Text.Format.HTML.Elements;
using WelmeLio.Core.Text.Format.HTML.Interface;

namespace WelmeLio.Core.Text.Format.HTML.PipeLine
{
	public class StackOutput<TWrapper> : IElementStack, IEnumerable<TWrapper> where TWrapper : class, IElementWrapper
	{
		public StackOutput() : this(null, false)
		{
		}

		public StackOutput(bool bAllowText) : this(null, bAllowText)
		{
		}

		public StackOutput(Func<HTMLElement, TWrapper> funcCreateWapper, bool bAllowText) : base()
		{
			_funcCreateWapper = funcCreateWapper;
			_bAllowText = bAllowText;
		}


		public TagID LastElementID
		{
			get
			{
				// On an empty stack this returns TagID.Unknown instead of throwing.
				if (_lstTags.Count > 0) return _lstTags[_lstTags.Count - 1].Element.NameID;

				return TagID.Unknown;
			}
		}


		public TWrapper LastElement
		{
			get
			{
				if (_lstTags.Count > 0) return _lstTags[_lstTags.Count - 1];

				return null;
			}
		}
		/// <summary>
		/// The interface view returns the top element, or null when the stack is empty.
		/// </summary>
		HTMLElement IElementStack.LastElement => LastElement?.Element;

		public int Count => _lstTags.Count;

		public TWrapper this[int intIndex] => _lstTags[intIndex];
		HTMLElement IElementStack.this[int intIndex] => this[intIndex].Element;

		public string Path
		{
			get
			{
				if (_strPath == null)
				{
					StringBuilder pathBuilder = new StringBuilder();

					foreach (TWrapper wrapper in _lstTags)
					{
						if (pathBuilder.Length > 0) pathBuilder.Append("/");

						// Each TagID is appended by its enum name, so entries pushed as A then B
						// give "A/B", with the top entry last.
						pathBuilder.Append(wrapper.Element.NameID);
					}

					_strPath = pathBuilder.ToString();
				}

				return _strPath;
			}
		}


		public IEnumerator<TWrapper> GetEnumerator()
		{
			return _lstTags.GetEnumerator();
		}
		IEnumerator IEnumerable.GetEnumerator()
		{
			return _lstTags.GetEnumerator();
		}


		public void Push(HTMLElement htmlElement)
		{
			// Pushing a raw element needs the factory from the two-argument constructor; the
			// parameterless and bool constructors leave it null.
			if (_funcCreateWapper == null) throw new ArgumentNullException("No create function has been set.");

			Push(_funcCreateWapper(htmlElement));
		}

		public void Push(TWrapper wrapperAdd)
		{
			if (_bAllowText == false)
			{
				// Unless text is allowed, text elements are dropped with no signal to the caller.
				if (wrapperAdd.Element is HTMLElementText) return;
			}

			_lstTags.Add(wrapperAdd);
			_strPath = null;
		}

		public TWrapper Pop()
		{
			TWrapper wrapperPop = null;

			int intIndex = _lstTags.Count - 1;
			if (intIndex >= 0)
			{
				wrapperPop = _lstTags[intIndex];

				_lstTags.RemoveAt(intIndex);
			}

			// The path is reset even when the stack was already empty.
			_strPath = null;

			return wrapperPop;
		}

		public TWrapper PopUnwind(HTMLElement htmlElement)
		{
			return PopUnwind(htmlElement.NameID);
		}

		public TWrapper PopUnwind(TagID tiRemove)
		{
			TWrapper wrapperPop = null;

			// IndexOf scans from the top, so unwinding targets the most recent entry with this
			// TagID. For example, with A, B, C, D and a target of B, the code removes B, C and D,
			// returns B and leaves A. If no entry matches, it returns null and the stack is
			// unchanged.
			int intIndex = IndexOf(tiRemove);
			if (intIndex != -1)
			{
				wrapperPop = _lstTags[intIndex];

				_lstTags.RemoveRange(intIndex, (_lstTags.Count - intIndex));
			}

			_strPath = null;

			return wrapperPop;
		}

		public IEnumerable<TWrapper> IterateUnwind(TagID tiRemove)
		{
			if (_lstTags.Count > 0)
			{
				int intType = IndexOf(tiRemove);
				if (intType != -1)
				{
					// Yields the target entry and every entry above it in push order, without
					// removing them.
					for (int intIndex = intType; intIndex < _lstTags.Count; intIndex++)
					{
						yield return _lstTags[intIndex];
					}
				}
			}
		}


		public void RemoveFrom(int intIndex)
		{
			// An index at or beyond Count removes nothing.
			if (intIndex < _lstTags.Count)
			{
				_lstTags.RemoveRange(intIndex, (_lstTags.Count - intIndex));
			}

			_strPath = null;
		}

		public void Clear()
		{
			_strPath = null;

			_lstTags.Clear();
		}


		public bool Contains(TagID tiFind)
		{
			return (IndexOf(tiFind) != -1);
		}

		public bool ContainsAny(params TagID[] atiFind)
		{
			return (IndexOfAny(atiFind) != -1);
		}


		public int IndexOf(TagID tiFind)
		{
			for (int intIndex = (_lstTags.Count - 1); intIndex >= 0; intIndex--)
			{
				if (_lstTags[intIndex].Element.NameID == tiFind) return intIndex;
			}

			return -1;
		}

		public int IndexOfAny(params TagID[] atiFind)
		{
			for (int intIndex = (_lstTags.Count - 1); intIndex >= 0; intIndex--)
			{
				if (atiFind.Contains(_lstTags[intIndex].Element.NameID)) return intIndex;
			}

			return -1;
		}

		public int IndexOf(int intEndOffset, Func<TWrapper, bool> funcMatch)
		{
			// The offset skips entries at the top: with Count 5 and offset 1, the scan starts at
			// index 3 and leaves the top entry out.
			for (int intIndex = (_lstTags.Count - intEndOffset - 1); intIndex >= 0; intIndex--)
			{
				if (funcMatch(_lstTags[intIndex])) return intIndex;
			}

			return -1;
		}

		public int IndexOf(int intEndOffset, Func<HTMLElement, bool> funcMatch)
		{
			for (int intIndex = (_lstTags.Count - intEndOffset - 1); intIndex >= 0; intIndex--)
			{
				if (funcMatch(_lstTags[intIndex].Element)) return intIndex;
			}

			return -1;
		}


		public bool Contains(Func<TWrapper, bool> funcMatch)
		{
			return Contains(0, funcMatch);
		}

		public bool Contains(int intEndOffset, Func<TWrapper, bool> funcMatch)
		{
			for (int intIndex = (_lstTags.Count - intEndOffset - 1); intIndex >= 0; intIndex--)
			{
				if (funcMatch(_lstTags[intIndex])) return true;
			}

			return false;
		}


		public bool Contains(HTMLElement element)
		{
			return Contains(0, element);
		}

		public bool Contains(int intEndOffset, HTMLElement element)
		{
			if (element != null)
			{
				for (int intIndex = (_lstTags.Count - intEndOffset - 1); intIndex >= 0; intIndex--)
				{
					// Elements are matched by their ID and not by reference; a null element never
					// matches.
					if (_lstTags[intIndex].Element.ID == element.ID) return true;
				}
			}

			return false;
		}

		public bool Contains(Func<HTMLElement, bool> funcMatch)
		{
			return Contains(0, funcMatch);
		}

		public bool Contains(int intEndOffset, Func<HTMLElement, bool> funcMatch)
		{
			for (int intIndex = (_lstTags.Count - intEndOffset - 1); intIndex >= 0; intIndex--)
			{
				if (funcMatch(_lstTags[intIndex].Element)) return true;
			}

			return false;
		}

		public HTMLElement Find(Func<HTMLElement, bool> funcMatch)
		{
			for (int intIndex = (_lstTags.Count - 1); intIndex >= 0; intIndex--)
			{
				HTMLElement element = _lstTags[intIndex].Element;
				if (funcMatch(element)) return element;
			}

			return null;
		}

		public IEnumerable<HTMLElement> Iterate()
		{
			// This runs top to bottom, while GetEnumerator runs in push order, bottom to top.
			for (int intIndex = (_lstTags.Count - 1); intIndex >= 0; intIndex--)
			{
				yield return _lstTags[intIndex].Element;
			}
		}

		public IEnumerable<T> Iterate<T>() where T : HTMLElement
		{
			for (int intIndex = (_lstTags.Count - 1); intIndex >= 0; intIndex--)
			{
				HTMLElement element = _lstTags[intIndex].Element;
				// Entries that are not of type T are skipped, and the matching ones are yielded in
				// the same top-down order.
				if (element is T) yield return (T)element;
			}
		}

		public IEnumerable<HTMLElement> Iterate(Func<HTMLElement, bool> funcMatch)
		{
			int intIndex = _lstTags.Count - 1;
			while (intIndex >= 0)
			{
				HTMLElement element = _lstTags[intIndex].Element;
				if (funcMatch(element)) yield return element;

				intIndex--;
			}
		}

		public IEnumerable<HTMLElement> Iterate(int intEndOffset, Func<HTMLElement, bool> funcMatch)
		{
			int intIndex = _lstTags.Count - intEndOffset - 1;
			while (intIndex >= 0)
			{
				HTMLElement element = _lstTags[intIndex].Element;
				if (funcMatch(element)) yield return element;

				intIndex--;
			}
		}


		/// <summary>
		/// Index 0 is the bottom of the stack and the last index is the top.
		/// </summary>
		private readonly List<TWrapper> _lstTags = new List<TWrapper>();
		private string _strPath;
		private readonly Func<HTMLElement, TWrapper> _funcCreateWapper;
		private readonly bool _bAllowText;
	}
}
