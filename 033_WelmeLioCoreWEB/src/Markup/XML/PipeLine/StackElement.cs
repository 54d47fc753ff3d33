/*
 * Keeps the chain of open elements, with the outermost at index 0 and the innermost at the end,
 * for the parser to push onto and unwind from. Every lookup walks from the innermost entry
 * outward, so the nearest matching ancestor wins. Path caches a slash-joined list of names. Each
 * internal method that changes the list resets that cache, so the next read rebuilds it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WelmeLio.Core.WEB.Markup.XML.Interface;
using WelmeLio.Core.WEB.Markup.XML.Elements;

namespace WelmeLio.Core.WEB.Markup.XML.PipeLine
{
	public class StackElement : IElementStack
	{
		/// <summary>
		/// Cached result of Path; null means it must be rebuilt.
		/// </summary>
		private string _strPath;
		private readonly List<XMLElement> _lstTags = new List<XMLElement>();

		public StackElement()
		{
		}

		public XMLElement LastElement
		{
			get
			{
				int indexLast = this._lstTags.Count - 1;
				if (indexLast >= 0)
					return this._lstTags[indexLast];
                return null;
			}
		}

		public int Count
		{
			get { return this._lstTags.Count; }
		}

		public XMLElement this[int intIndex] => this._lstTags[intIndex];

		public string Path
		{
			get
			{
				if (this._strPath == null)
				{
					StringBuilder sbPath = new StringBuilder();
					foreach (XMLElement elementEach in this._lstTags)
					{
						if (sbPath.Length > 0)
							sbPath.Append("/");
						// For a stack of html, body, div the result is html/body/div; an empty
						// stack gives an empty string.
						sbPath.Append(elementEach.Name);
					}

					this._strPath = sbPath.ToString();
				}
				return this._strPath;
			}
		}

		public int IndexOf(string tiFind)
		{
			// Searches top-down with a case-insensitive ordinal compare. With a, B, b on the
			// stack, looking for "b" returns 2.
			for (int indexFind = this._lstTags.Count - 1; indexFind >= 0; indexFind--)
			{
				if (string.Equals(this._lstTags[indexFind].Name, tiFind, StringComparison.OrdinalIgnoreCase))
					return indexFind;
			}

			return -1;
		}

		public int IndexOf(int intEndOffset, Func<XMLElement, bool> funcMatch )
		{
			// intEndOffset skips that many innermost entries: with 5 entries and an offset of 2,
			// the search starts at index 2. An offset of Count or more starts below zero and
			// returns -1 at once.
			for (int indexFind = (this._lstTags.Count - intEndOffset - 1); indexFind >= 0; indexFind--)
			{
				if (funcMatch(this._lstTags[indexFind]))
					return indexFind;
			}

			return -1;
		}

		public bool Contains(XMLElement element)
		{
			return this.Contains(0, element);
		}

		public bool Contains(int intEndOffset, XMLElement element)
		{
			if (element == null) return false;

			for (int indexFind = (this._lstTags.Count - intEndOffset - 1); indexFind >= 0; indexFind--)
			{
				// Matches by element ID, not by reference, so a different object with the same ID
				// counts as present.
				if (this._lstTags[indexFind].ID == element.ID)
					return true;
			}

			return false;
		}

		public bool Contains(Func<XMLElement, bool> funcMatch)
		{
			return this.Contains(0, funcMatch);
		}

		public bool Contains(int intEndOffset, Func<XMLElement, bool> funcMatch)
		{
			for (int indexFind = (this._lstTags.Count - intEndOffset - 1); indexFind >= 0; indexFind--)
			{
				if (funcMatch(this._lstTags[indexFind]))
					return true;
			}

			return false;
		}

		public XMLElement Find(Func<XMLElement, bool> funcMatch)
		{
			for (int indexFind = (this._lstTags.Count - 1); indexFind >= 0; indexFind--)
			{
				XMLElement elementEach = this._lstTags[indexFind];
				if (funcMatch(elementEach))
					return elementEach;
			}

			return null;
		}

		public IEnumerable<XMLElement> Iterate()
		{
			// Yields the innermost entry first and reads the list lazily, as the caller
			// enumerates.
			for (int intIndex = this._lstTags.Count - 1; intIndex >= 0; intIndex--)
			{
				yield return this._lstTags[intIndex];
			}
		}

		public IEnumerable<T> Iterate<T>() where T : XMLElement
		{
			for (int intIndex = this._lstTags.Count - 1; intIndex >= 0; intIndex--)
			{
				XMLElement elementEach = this._lstTags[intIndex];
				if (elementEach is T matchType)
					yield return matchType;
			}
		}

		public IEnumerable<XMLElement> Iterate(Func<XMLElement, bool> funcMatch)
		{
			for (int intIndex = this._lstTags.Count - 1; intIndex >= 0; intIndex--)
			{
				XMLElement elementEach = this._lstTags[intIndex];
				if (funcMatch(elementEach))
					yield return elementEach;
			}
		}

		public IEnumerable<XMLElement> Iterate(int intEndOffset, Func<XMLElement, bool> funcMatch)
		{
			for (int intIndex = (this._lstTags.Count - intEndOffset - 1); intIndex >= 0; intIndex--)
			{
				XMLElement elementEach = this._lstTags[intIndex];
				if (funcMatch(elementEach))
					yield return elementEach;
			}
		}
        internal void Clear()
        {
            this._lstTags.Clear();
            this._strPath = null;
        }

        internal void Push(XMLElement elementAdd)
        {
			// We don't keep track of text blocks which is just filler.
            if (!(elementAdd is XMLElementText)) 
            {
		        this._lstTags.Add(elementAdd);
                // Path is reset only when an element was actually added.
                this._strPath = null;
            }
        }

        internal XMLElement FindMatching(string tiFind)
        {
	        // Uses the same top-down name search as PopUnwind, so the element found here is the
	        // one PopUnwind later removes if the stack has not changed in between.
	        int indexFind = this.IndexOf(tiFind);
            if (indexFind != -1)
                return this._lstTags[indexFind];
            return null;
        }

        internal void PopUnwind(string tiRemove)
		{
			int indexFind = this.IndexOf(tiRemove);
			if (indexFind != -1)
			{
                // Removes the match and everything pushed after it: with html/body/div/p,
                // unwinding body leaves html. A name that is not on the stack changes nothing.
                this._lstTags.RemoveRange(indexFind, this._lstTags.Count - indexFind);
				this._strPath = null;
			}
		}
    }
}
