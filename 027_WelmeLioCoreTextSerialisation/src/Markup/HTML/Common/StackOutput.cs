/*
 * Keeps a stack of wrapped HTML elements for tracking which tags are currently open, and answers
 * questions about that stack. Index 0 is the outermost element and the last index is the
 * innermost; every search and the Iterate methods walk from the innermost outwards, while the
 * enumerator goes from the outermost inwards. Elements are wrapped either by the caller or by a
 * factory given to the constructor, and text elements are never stored. A slash-separated path of
 * tag IDs is built lazily and cached, and each mutating call clears the cache so the next read
 * rebuilds it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Common
{
    /// <summary>
    /// TWrapper must be a class so that null can mean empty or no match, and it must expose the
    /// wrapped element through IElementWrapper.
    /// </summary>
    public class StackOutput<TWrapper> : Interface.IElementStack, IEnumerable<TWrapper> where TWrapper : class, Interface.IElementWrapper
    {
        /// <summary>
        /// Ordered from the outermost to the innermost element, so the top of the stack is always
        /// the last entry.
        /// </summary>
        private readonly List<TWrapper> _lstTags = new List<TWrapper>();

        /// <summary>
        /// Cached result of Path; null means it must be rebuilt, so Push, Pop, PopUnwind and Clear
        /// all reset it.
        /// </summary>
        private string _strPath = null;

        /// <summary>
        /// Used only by Push(HTMLElement); it stays null with the parameterless constructor, which
        /// then needs wrappers pushed directly.
        /// </summary>
        private Func<Elements.HTMLElement, TWrapper> _funcCreateWapper = null;


        #region Constructors =========

        public StackOutput()
        {
        }

        public StackOutput(Func<Elements.HTMLElement, TWrapper> funcCreateWapper)
        {
            _funcCreateWapper = funcCreateWapper;
        }
        #endregion

        #region Properies ============

        /// <summary>
        /// Returns TagID.Unknown instead of throwing when the stack is empty.
        /// </summary>
        public TagID LastElementID
        {
            get
            {
                var i = _lstTags.Count - 1;
                if (i >= 0)
                {
                    var p = _lstTags[i];
                    return p.Element.NameID;
                }
                return TagID.Unknown;
            }
        }


        /// <summary>
        /// Returns null on an empty stack, which Pop and the explicit interface property also rely
        /// on.
        /// </summary>
        public TWrapper LastElement
        {
            get
            {
                var i = _lstTags.Count - 1;
                if (i >= 0)
                    return _lstTags[i];

                return null;
            }
        }

        public int Count
        {
            get
            {
                return _lstTags.Count;
            }
        }

        public TWrapper this[int intIndex]
        {
            get
            {
                return _lstTags[intIndex];
            }
        }

        /// <summary>
        /// Appends each NameID in stack order, so an open html, body and div give "html/body/div";
        /// an empty stack gives an empty string that is cached like any other result.
        /// </summary>
        public string Path
        {
            get
            {
                if (_strPath == null)
                {
                    var stLocal = new StringBuilder();
                    foreach (var tNode in _lstTags)
                    {
                        if (stLocal.Length > 0)
                            stLocal.Append("/");
                        stLocal.Append(tNode.Element.NameID);
                    }
                    _strPath = stLocal.ToString();
                }
                return _strPath;
            }
        }

        #endregion

        #region Methods ==============

        #region Stack Operations
        /// <summary>
        /// Enumerates from the outermost to the innermost, the opposite order to Iterate.
        /// </summary>
        public IEnumerator<TWrapper> GetEnumerator()
        {
            return _lstTags.GetEnumerator();
        }


        IEnumerator IEnumerable.GetEnumerator()
        {
            return _lstTags.GetEnumerator();
        }


        /// <summary>
        /// Dereferences LastElement, so callers must check Count first; on an empty stack this
        /// throws instead of returning null.
        /// </summary>
        Elements.HTMLElement Interface.IElementStack.LastElement
        {
            get
            {
                return LastElement.Element;
            }
        }

        Elements.HTMLElement Interface.IElementStack.this[int intIndex]
        {
            get
            {
                return this[intIndex].Element;
            }
        }

        public void Push(Elements.HTMLElement htmlElement)
        {
            // With no factory set, pushing a raw element throws rather than silently doing
            // nothing.
            if (_funcCreateWapper == null) throw new ArgumentNullException("No create function has been set.");

            Push(_funcCreateWapper(htmlElement));
        }

        public void Push(TWrapper wrapperAdd)
        {
            // Text elements are dropped without error, so text never appears in Path, Count or any
            // search.
            if (wrapperAdd.Element is Elements.HTMLElementText)
                return;

            _lstTags.Add(wrapperAdd);
            _strPath = null;
        }

        /// <summary>
        /// On an empty stack this returns null and changes nothing except clearing the path cache.
        /// </summary>
        public TWrapper Pop()
        {
            var tRemove = default(TWrapper);

            var i = _lstTags.Count - 1;
            if (i >= 0)
            {
                tRemove = _lstTags[i];
                _lstTags.RemoveAt(i);
            }
            _strPath = null;

            return tRemove;
        }

        public TWrapper PopUnwind(Elements.HTMLElement htmlElement)
        {
            return PopUnwind(htmlElement.NameID);
        }


        /// <summary>
        /// Finds the innermost entry with this ID, removes it and everything above it, and returns
        /// it. With html/body/div/span, unwinding div leaves html/body and returns the div wrapper.
        /// With no match, nothing is removed and null is returned.
        /// </summary>
        public TWrapper PopUnwind(TagID tiRemove)
        {
            var tMatching = default(TWrapper);

            var i = IndexOf(tiRemove);
            if (i != -1)
            {
                tMatching = _lstTags[i];
                _lstTags.RemoveRange(i, _lstTags.Count - i);
            }
            _strPath = null;

            return tMatching;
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

        public bool ContainsAny(TagID[] atiFind)
        {
            return (IndexOfAny(atiFind) != -1);
        }

        /// <summary>
        /// Searching from the top returns the innermost match, so with two nested divs the inner
        /// one's index wins.
        /// </summary>
        public int IndexOf(TagID tiFind)
        {
            for (var i = _lstTags.Count - 1; i >= 0; i--)
            {
                var p = _lstTags[i];
                if (p.Element.NameID == tiFind)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Returns the index of the innermost entry whose ID is in the array; each entry is checked
        /// against the array with a linear Contains.
        /// </summary>
        public int IndexOfAny(TagID[] atiFind)
        {
            for (var i = _lstTags.Count - 1; i >= 0; i--)
            {
                var p = _lstTags[i];
                if (atiFind.Contains(p.Element.NameID))
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// intEndOffset skips that many entries from the top: with Count 4 and offset 1 the search
        /// starts at index 2. An offset of Count or more means the loop never runs and -1 is
        /// returned.
        /// </summary>
        public int IndexOf(int intEndOffset, Func<TWrapper, bool> funcMatch)
        {
            for (var i = _lstTags.Count - intEndOffset - 1; i >= 0; i--)
            {
                if (funcMatch(_lstTags[i]))
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Same search as the wrapper overload, but the predicate sees only the wrapped element.
        /// </summary>
        public int IndexOf(int intEndOffset, Func<Elements.HTMLElement, bool> funcMatch)
        {
            for (var i = _lstTags.Count - intEndOffset - 1; i >= 0; i--)
            {
                var htmlElement = _lstTags[i];
                if (funcMatch(htmlElement.Element))
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// An offset of zero searches the whole stack.
        /// </summary>
        public bool Contains(Func<Elements.HTMLElement, bool> funcMatch)
        {
            return Contains(0, funcMatch);
        }

        public bool Contains(int intEndOffset, Func<Elements.HTMLElement, bool> funcMatch)
        {
            for (var i = _lstTags.Count - intEndOffset - 1; i >= 0; i--)
            {
                var htmlElement = _lstTags[i];
                if (funcMatch(htmlElement.Element))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the innermost matching element itself rather than its wrapper or index, or null
        /// if none match.
        /// </summary>
        public Elements.HTMLElement Find(Func<Elements.HTMLElement, bool> funcMatch)
        {
            for (var i = _lstTags.Count - 1; i >= 0; i--)
            {
                var htmlElement = _lstTags[i];
                var htmlRef = htmlElement.Element;
                if (funcMatch(htmlRef))
                    return htmlRef;
            }
            return null;
        }
        #endregion

        #region Iteraration Functions
        /// <summary>
        /// Lazily yields elements from the innermost outwards; because it indexes the list on each
        /// step, the stack should not shrink while this is being enumerated.
        /// </summary>
        public IEnumerable<Elements.HTMLElement> Iterate()
        {
            var lStart = _lstTags.Count - 1;
            for (; lStart >= 0; lStart--)
            {
                var p = _lstTags[lStart];
                yield return p.Element;
            }
        }

        public IEnumerable<Elements.HTMLElement> Iterate(Func<Elements.HTMLElement, bool> funcMatch)
        {
            var lStart = _lstTags.Count - 1;
            for (; lStart >= 0; lStart--)
            {
                var p = _lstTags[lStart];
                var htmlElement = p.Element;
                if (funcMatch(htmlElement))
                    yield return htmlElement;
            }
        }

        /// <summary>
        /// Yields, innermost first, the wrappers that PopUnwind would discard above the matching
        /// entry, excluding the match itself and removing nothing. With html/body/div/span/b and
        /// div, it yields b then span; with no match it yields nothing.
        /// </summary>
        public IEnumerable<TWrapper> IterateUnwind(TagID tiRemove)
        {
            var lMatching = IndexOf(tiRemove);
            if (lMatching != -1)
                for (var lStart = _lstTags.Count - 1; lStart > lMatching; lStart--)
                    yield return this[lStart];
        }
        #endregion
        #endregion
    }
}
