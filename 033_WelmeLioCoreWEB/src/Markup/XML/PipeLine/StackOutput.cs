/*
 * Keeps a stack of wrapper objects around elements, outermost first, like StackElement but
 * identifying entries by element ID instead of name. Elements can be pushed already wrapped or
 * wrapped by the factory given to the constructor, and text elements are kept only when the stack
 * was built to allow them. Pop, PopUnwind and RemoveFrom shrink it from the top. The searches and
 * Iterate overloads walk from innermost to outermost, while plain enumeration runs outermost to
 * innermost. The explicit IElementStack members hand out the wrapped elements, so the class can be
 * read through that interface.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WelmeLio.Core.WEB.Markup.XML.Interface;
using WelmeLio.Core.WEB.Markup.XML.Elements;

namespace WelmeLio.Core.WEB.Markup.XML.PipeLine
{
	public class StackOutput<TWrapper> : IElementStack, IEnumerable<TWrapper> where TWrapper : class, IElementWrapper
	{
		/// <summary>
		/// Cached Path string; null forces a rebuild on the next read.
		/// </summary>
		private string _strPath;
		private readonly List<TWrapper> _lstTags = new List<TWrapper>();
        /// <summary>
        /// Factory used by Push(XMLElement). It may be null, in which case only already-wrapped
        /// items can be pushed.
        /// </summary>
        private readonly Func<XMLElement, TWrapper> _funcCreateWapper;
        /// <summary>
        /// When false, Push silently skips wrappers whose element is an XMLElementText.
        /// </summary>
        private readonly bool _bAllowText;

        /// <summary>
        /// Builds a stack with no factory that ignores text elements.
        /// </summary>
        public StackOutput() : this(null, false)
		{
		}

		public StackOutput(bool bAllowText) : this(null, bAllowText)
		{
		}

        public StackOutput(Func<XMLElement, TWrapper> funcCreateWapper, bool bAllowText)
		{
            this._funcCreateWapper = funcCreateWapper;
            this._bAllowText = bAllowText;
		}

		public ulong? LastElementID
		{
			get
			{
				// Null on an empty stack, otherwise the ID of the innermost element.
				int indexLast = this._lstTags.Count - 1;
				if (indexLast >= 0)
					return this._lstTags[indexLast].Element.ID;
				return null;
			}
		}
		public TWrapper LastElement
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

		public TWrapper this[int intIndex] => this._lstTags[intIndex];

        public string Path
		{
			get
			{
				if (this._strPath == null)
				{
					StringBuilder sbPath = new StringBuilder();
					foreach (TWrapper webElement in this._lstTags)
					{
						if (sbPath.Length > 0)
							sbPath.Append("/");
						// Joins element IDs, not names: IDs 3, 7 and 12 give 3/7/12.
						sbPath.Append(webElement.Element.ID);
					}

					this._strPath = sbPath.ToString();
				}
				return this._strPath;
			}
		}

		/// <summary>
		/// Enumerates in list order, outermost first, unlike the Iterate methods, which start from
		/// the innermost entry.
		/// </summary>
		public IEnumerator<TWrapper> GetEnumerator()
		{
			return this._lstTags.GetEnumerator();
		}
		IEnumerator IEnumerable.GetEnumerator()
		{
			return this._lstTags.GetEnumerator();
		}

		/// <summary>
		/// The null-conditional makes an empty stack return null instead of throwing.
		/// </summary>
		XMLElement IElementStack.LastElement => this.LastElement?.Element;

		XMLElement IElementStack.this[int intIndex] => this[intIndex].Element;

		public void Push(XMLElement htmlElement)
        {
	        // Throws when the stack was built without a factory. The wrapper made by the factory
	        // still goes through the text filter in the other Push.
	        if (this._funcCreateWapper == null)
		        throw new ArgumentNullException("No create function has been set.");
            this.Push(this._funcCreateWapper(htmlElement));
        }

        public void Push(TWrapper wrapperAdd)
        {
            // We don't keep track of text blocks which is just filler.
            if (this._bAllowText || !(wrapperAdd.Element is XMLElementText))
            {
		        this._lstTags.Add(wrapperAdd);
                this._strPath = null;
            }
        }

        /// <summary>
        /// Returns null on an empty stack; the Path cache is reset either way.
        /// </summary>
        public TWrapper Pop()
        {
	        var wrapper = default(TWrapper);
            int indexLast = this._lstTags.Count - 1;
            if (indexLast >= 0)
            {
                wrapper = this._lstTags[indexLast];
                this._lstTags.RemoveAt(indexLast);
            }

            this._strPath = null;
            return wrapper;
        }

        public TWrapper PopUnwind(XMLElement htmlElement)
        {
            return this.PopUnwind(htmlElement.ID);
        }

        /// <summary>
        /// Returns the wrapper with the given ID, not the innermost one, after removing it and
        /// every entry above it. With IDs 1, 4, 9, 15, unwinding 4 returns the wrapper for 4 and
        /// leaves only 1. An absent ID returns null and removes nothing.
        /// </summary>
        public TWrapper PopUnwind(ulong tiRemove)
        {
	        var wrapper = default(TWrapper);
            int indexFind = this.IndexOf(tiRemove);
            if (indexFind != -1)
            {
                wrapper = this._lstTags[indexFind];
                this._lstTags.RemoveRange(indexFind, this._lstTags.Count - indexFind);
            }

            this._strPath = null;
            return wrapper;
        }

        /// <summary>
        /// Truncates the stack to its first intIndex entries; an index at or past Count leaves it
        /// unchanged. With 4 entries, RemoveFrom(1) keeps only index 0.
        /// </summary>
        public void RemoveFrom(int intIndex)
        {
            if (intIndex < this._lstTags.Count)
            {
                this._lstTags.RemoveRange(intIndex, this._lstTags.Count - intIndex);
                this._strPath = null;
            }
        }

        public void Clear()
        {
            this._strPath = null;
            this._lstTags.Clear();
        }

        public bool Contains(UInt64 tiFind)
        {
            return (this.IndexOf(tiFind) != -1);
        }

		public bool ContainsAny(UInt64[] atiFind)
		{
			return (this.IndexOfAny(atiFind) != -1);
		}

        public int IndexOf(ulong tiFind)
        {
            for (int indexFind = this._lstTags.Count - 1; indexFind >= 0; indexFind--)
            {
                if (this._lstTags[indexFind].Element.ID == tiFind)
                    return indexFind;
            }

            return -1;
        }

		/// <summary>
		/// Returns the innermost entry whose ID appears anywhere in the array; the order of IDs in
		/// the array does not matter.
		/// </summary>
		public int IndexOfAny(UInt64[] atiFind)
		{
			for (int indexFind = this._lstTags.Count - 1; indexFind >= 0; indexFind--)
			{
				if (atiFind.Contains(this._lstTags[indexFind].Element.ID))
					return indexFind;
			}

            return -1;
        }

        public int IndexOf(int intEndOffset, Func<TWrapper, bool> funcMatch)
        {
	        // As in StackElement, the offset skips that many innermost entries, and an offset of
	        // Count or more finds nothing.
	        for (int indexFind = (this._lstTags.Count - intEndOffset - 1); indexFind >= 0; indexFind--)
	        {
		        if (funcMatch(this._lstTags[indexFind]))
			        return indexFind;
	        }

	        return -1;
        }

        public int IndexOf(int intEndOffset, Func<XMLElement, bool> funcMatch )
		{
			for (int indexFind = (this._lstTags.Count - intEndOffset - 1); indexFind >= 0; indexFind--)
			{
				if (funcMatch(this._lstTags[indexFind].Element))
					return indexFind;
			}

			return -1;
		}

		public bool Contains(Func<TWrapper, bool> funcMatch)
		{
			return this.Contains(0, funcMatch);
		}

		public bool Contains(int intEndOffset, Func<TWrapper, bool> funcMatch)
		{
			for (int indexFind = (this._lstTags.Count - intEndOffset - 1); indexFind >= 0; indexFind--)
			{
				if (funcMatch(this._lstTags[indexFind]))
					return true;
			}

			return false;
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
                // Matches on element ID, so another element object carrying the same ID counts as
                // present.
                if (this._lstTags[indexFind].Element.ID == element.ID)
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
				if (funcMatch(this._lstTags[indexFind].Element))
					return true;
			}

			return false;
		}

		public XMLElement Find(Func<XMLElement, bool> funcMatch)
		{
			for (int indexFind = (this._lstTags.Count - 1); indexFind >= 0; indexFind--)
			{
				XMLElement elementEach = this._lstTags[indexFind].Element;
				if (funcMatch(elementEach))
					return elementEach;
			}

			return null;
		}

        public IEnumerable<XMLElement> Iterate()
        {
            for (int intIndex = this._lstTags.Count - 1; intIndex >= 0; intIndex--)
            {
                yield return this._lstTags[intIndex].Element;
            }
        }

		public IEnumerable<T> Iterate<T>() where T : XMLElement
		{
			for (int intIndex = this._lstTags.Count - 1; intIndex >= 0; intIndex--)
			{
				XMLElement elementEach = this._lstTags[intIndex].Element;
				if (elementEach is T matchType)
					yield return matchType;
			}
		}

		public IEnumerable<XMLElement> Iterate(Func<XMLElement, bool> funcMatch)
        {
            for (int intIndex = this._lstTags.Count - 1; intIndex >= 0; intIndex--)
            {
                XMLElement elementEach = this._lstTags[intIndex].Element;
                if (funcMatch(elementEach))
                    yield return elementEach;
            }
        }

		public IEnumerable<XMLElement> Iterate(int intEndOffset, Func<XMLElement, bool> funcMatch)
        {
            for (int intIndex = (this._lstTags.Count - intEndOffset - 1); intIndex >= 0; intIndex--)
            {
                XMLElement elementEach = this._lstTags[intIndex].Element;
                if (funcMatch(elementEach))
                    yield return elementEach;
            }
        }
        /// <summary>
        /// Yields the entry with the given ID and each entry above it, outermost first, without
        /// removing any; it yields nothing when the ID is absent. Because this is an iterator, the
        /// search runs only when enumeration starts.
        /// </summary>
        public IEnumerable<TWrapper> IterateUnwind(ulong tiRemove)
        {
	        int indexFind = this.IndexOf(tiRemove);
            if (indexFind != -1)
            {
                for (int intIndex = indexFind; intIndex < this._lstTags.Count; intIndex++)
                {
                    yield return this._lstTags[intIndex];
                }
            }
        }
	}
}
