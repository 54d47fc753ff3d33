/*
 * Stack of wrapper objects around XMLElements, held in a list with the top at the end. It also
 * serves as an IElementStack by exposing each wrapper's Element. Searches, Find and Iterate scan
 * from the top down, so the most recent match wins, while GetEnumerator yields the list from the
 * bottom up. Path is a slash-joined string of element IDs, cached and rebuilt only after a change.
 * Text elements are dropped on push unless the stack was built to allow them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WelmeLio.Core.Text.Format.XML.Elements;
using WelmeLio.Core.Text.Format.XML.Interface;

namespace WelmeLio.Core.Text.Format.XML.PipeLine {
    public class StackOutput<TWrapper>: IElementStack, IEnumerable<TWrapper> where TWrapper: class, IElementWrapper {
        #region Members
        /// <summary>
        /// Cached result of Path. Null means it must be rebuilt. Push (when it adds), Pop,
        /// PopUnwind, RemoveFrom and Clear reset it.
        /// </summary>
        private string                      _strPath;
        private readonly List<TWrapper>     _lstTags = new List<TWrapper>();
        /// <summary>
        /// Turns a raw element into a wrapper for Push(XMLElement). It is null when either of the
        /// shorter constructors is used.
        /// </summary>
        private readonly Func<XMLElement, TWrapper> _funcCreateWapper;
        /// <summary>
        /// When false, Push silently ignores wrappers whose element is an XMLElementText, so only
        /// tag-like elements are stacked.
        /// </summary>
        private readonly bool               _bAllowText;

        #endregion

        #region Constructor
        /// <summary>
        /// Builds the stack with no factory, so only Push(TWrapper) can be used. Push(XMLElement)
        /// would throw.
        /// </summary>
        public StackOutput() : this(null, false) {
        }
        public StackOutput(bool bAllowText) : this(null, bAllowText) {
        }
        public StackOutput(Func<XMLElement, TWrapper> funcCreateWapper, bool bAllowText) {
            this._funcCreateWapper      = funcCreateWapper;
            this._bAllowText            = bAllowText;
        }
        #endregion

        #region Properties
        /// <summary>
        /// ID of the top element, or null when the stack is empty.
        /// </summary>
        public ulong?   LastElementID {
            get {
                int intLast = this._lstTags.Count - 1;
                if (intLast >= 0) {
                    return this._lstTags[intLast].Element.ID;
                }
                return null;
            }
        }
        public TWrapper LastElement {
            get {
                int intLast = this._lstTags.Count - 1;
                if (intLast >= 0) {
                    return this._lstTags[intLast];
                }
                // TWrapper is constrained to a class, so an empty stack yields null here.
                return default(TWrapper);
            }
        }
        public int   Count       { get { return this._lstTags.Count; }}

        public TWrapper this[int intIndex] {
            get { return this._lstTags[intIndex]; }
        }
        /// <summary>
        /// Joins IDs from bottom to top. For example, elements with IDs 3, 7 and 12 give "3/7/12".
        /// The result is cached until the next change.
        /// </summary>
        public string   Path {
            get {
                if (this._strPath == null) {
                    StringBuilder   sbPath = new StringBuilder();
                    foreach (TWrapper wrapper in this._lstTags) {
                        if (sbPath.Length > 0) {
                            sbPath.Append("/");
                        }
                        sbPath.Append(wrapper.Element.ID);
                    }
                    this._strPath = sbPath.ToString();
                }
                return this._strPath;
            }
        }
        #endregion

        #region Interface IEnumerable
        /// <summary>
        /// Enumerates in list order, bottom to top, unlike the Iterate methods, which run top to
        /// bottom.
        /// </summary>
        public IEnumerator<TWrapper> GetEnumerator () {
            return this._lstTags.GetEnumerator();
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return this._lstTags.GetEnumerator();
        }
        #endregion
        /// <summary>
        /// Returns the element of LastElement, or null when the stack is empty.
        /// </summary>
        XMLElement IElementStack.LastElement {
            get { return this._lstTags.Count > 0 ? this.LastElement.Element : null; }
        }
        /// <summary>
        /// Index 0 is the bottom of the stack, as in the wrapper indexer.
        /// </summary>
        XMLElement IElementStack.this[int intIndex] {
            get { return this[intIndex].Element; }
        }

        #region Methods
        public void Push(XMLElement htmlElement) {
            if (this._funcCreateWapper == null) {
                throw new ArgumentNullException("No create function has been set.");
            }
            this.Push(this._funcCreateWapper(htmlElement));
        }
        public void Push(TWrapper wrapperAdd) {
            // Text is stored only when allowed. The path cache is reset only if something was
            // actually added.
            if (this._bAllowText || !(wrapperAdd.Element is XMLElementText)) {
                this._lstTags.Add(wrapperAdd);
                this._strPath = null;
            }
        }
        /// <summary>
        /// Returns the top wrapper, or null when the stack is empty. The path cache is reset either
        /// way.
        /// </summary>
        public TWrapper Pop() {
            TWrapper wrapperPop = default(TWrapper);
            int intLast = this._lstTags.Count - 1;
            if (intLast >= 0) {
                wrapperPop = this._lstTags[intLast];
                this._lstTags.RemoveAt(intLast);
            }
            this._strPath = null;
            return wrapperPop;
        }
        public TWrapper  PopUnwind(XMLElement htmlElement) {
            return this.PopUnwind(htmlElement.ID);
        }
        /// <summary>
        /// Finds the topmost entry with this ID, then removes it and everything above it, and
        /// returns that entry. For example, IDs [1,4,9,4,6] with tiRemove 4 find index 3, leave
        /// [1,4,9] and return the second 4. If no entry matches, nothing is removed and null is
        /// returned.
        /// </summary>
        public TWrapper  PopUnwind(ulong tiRemove) {
            TWrapper wrapperPop = default(TWrapper);
            int index = this.IndexOf(tiRemove);
            if (index != -1) {
                wrapperPop = this._lstTags[index];
                this._lstTags.RemoveRange(index, this._lstTags.Count - index);
            }
            this._strPath = null;
            return wrapperPop;
        }
        /// <summary>
        /// Truncates the stack so only indices below intIndex remain; an index at or past Count
        /// does nothing. Resets the cached path.
        /// </summary>
        public void RemoveFrom(int intIndex) {
            if (intIndex < this._lstTags.Count) {
                this._lstTags.RemoveRange(intIndex, this._lstTags.Count - intIndex);
                this._strPath = null;
            }
        }
        public void     Clear() {
            this._strPath = null;
            this._lstTags.Clear();
        }
        public bool     Contains(ulong tiFind) {
            return (this.IndexOf(tiFind) != -1);
        }
        public bool     ContainsAny(ulong[] atiFind) {
            return (this.IndexOfAny(atiFind) != -1);
        }
        /// <summary>
        /// Scans from the top, so with duplicate IDs the highest index is returned. The result is
        /// -1 when nothing matches.
        /// </summary>
        public int    IndexOf(ulong tiFind) {
            for (int intIndex = this._lstTags.Count - 1; intIndex >= 0; intIndex--) {
                if (this._lstTags[intIndex].Element.ID == tiFind) {
                    return intIndex;
                }
            }
            return -1;
        }
        /// <summary>
        /// Checks each entry against every value in atiFind, top first, so the cost grows with both
        /// lengths.
        /// </summary>
        public int      IndexOfAny(ulong[] atiFind) {
            for (int intIndex = this._lstTags.Count - 1; intIndex >= 0; intIndex--) {
                if (atiFind.Contains(this._lstTags[intIndex].Element.ID)) {
                    return intIndex;
                }
            }
            return -1;
        }
        /// <summary>
        /// intEndOffset skips that many entries from the top. For example, with Count 5 and offset
        /// 2 the search starts at index 2. An offset at or above Count searches nothing and returns
        /// -1.
        /// </summary>
        public int      IndexOf(int intEndOffset, Func<TWrapper, bool> funcMatch) {
            for (int intIndex = this._lstTags.Count - intEndOffset - 1; intIndex >= 0; intIndex--) {
                if (funcMatch(this._lstTags[intIndex])) {
                    return intIndex;
                }
            }
            return -1;
        }
        public int      IndexOf(int intEndOffset, Func<XMLElement, bool> funcMatch) {
            for (int intIndex = this._lstTags.Count - intEndOffset - 1; intIndex >= 0; intIndex--) {
                if (funcMatch(this._lstTags[intIndex].Element)) {
                    return intIndex;
                }
            }
            return -1;
        }
        public bool    Contains(Func<TWrapper, bool> funcMatch) {
            return this.Contains(0, funcMatch);
        }
        public bool    Contains(int intEndOffset, Func<TWrapper, bool> funcMatch) {
            for (int intIndex = this._lstTags.Count - intEndOffset - 1; intIndex >= 0; intIndex--) {
                if (funcMatch(this._lstTags[intIndex])) {
                    return true;
                }
            }
            return false;
        }
        public bool    Contains(XMLElement element) {
            return this.Contains(0, element);
        }
        /// <summary>
        /// A null element is never contained. Matching is by ID rather than by reference, so a
        /// different object with the same ID also counts.
        /// </summary>
        public bool    Contains(int intEndOffset, XMLElement element) {
            if (element == null) {
                return false;
            }
            ulong tiElement = element.ID;
            for (int intIndex = this._lstTags.Count - intEndOffset - 1; intIndex >= 0; intIndex--) {
                if (this._lstTags[intIndex].Element.ID == tiElement) {
                    return true;
                }
            }
            return false;
        }
        public bool    Contains(Func<XMLElement, bool> funcMatch) {
            return this.Contains(0, funcMatch);
        }
        public bool    Contains(int intEndOffset, Func<XMLElement, bool> funcMatch) {
            for (int intIndex = this._lstTags.Count - intEndOffset - 1; intIndex >= 0; intIndex--) {
                if (funcMatch(this._lstTags[intIndex].Element)) {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns the topmost element that satisfies funcMatch, or null when none does.
        /// </summary>
        public XMLElement    Find(Func<XMLElement, bool> funcMatch) {
            for (int intIndex = this._lstTags.Count - 1; intIndex >= 0; intIndex--) {
                XMLElement elementFind = this._lstTags[intIndex].Element;
                if (funcMatch(elementFind)) {
                    return elementFind;
                }
            }
            return null;
        }
        /// <summary>
        /// Lazy, top-to-bottom walk. The list is read by index, so the current count is used at
        /// each step.
        /// </summary>
        public IEnumerable<XMLElement>        Iterate() {
            for (int intIndex = this._lstTags.Count - 1; intIndex >= 0; intIndex--) {
                yield return this._lstTags[intIndex].Element;
           }
        }
        /// <summary>
        /// Yields only the elements that are of type T, from the top down, already cast.
        /// </summary>
        public IEnumerable<T>                 Iterate<T>() where T: XMLElement {          
            for (int intIndex = this._lstTags.Count - 1; intIndex >= 0; intIndex--) {
                XMLElement element = this._lstTags[intIndex].Element;
                if (element is T) {
                    yield return (T) element;
                }
           }
        }
        public IEnumerable<XMLElement>        Iterate(Func<XMLElement, bool> funcMatch) {
            for (int intIndex = this._lstTags.Count - 1; intIndex >= 0; intIndex--) {
                XMLElement element = this._lstTags[intIndex].Element;
                if (funcMatch(element)) {
                    yield return element;
                }
           }
        }
        public IEnumerable<XMLElement>        Iterate(int intEndOffset, Func<XMLElement, bool> funcMatch) {
            for (int intIndex = this._lstTags.Count - intEndOffset - 1; intIndex >= 0; intIndex--) {
                XMLElement element = this._lstTags[intIndex].Element;
                if (funcMatch(element)) {
                    yield return element;
                }
           }
        }
        /// <summary>
        /// Yields, without removing anything, the wrappers that PopUnwind would remove for this ID,
        /// from the matched entry up to the top. It yields nothing when the ID is absent. Because
        /// this is an iterator, the lookup happens when enumeration starts.
        /// </summary>
        public IEnumerable<TWrapper>          IterateUnwind(ulong tiRemove) {
            int index = this.IndexOf(tiRemove);
            if (index != -1) {
                for (int intIndex = index; intIndex < this._lstTags.Count; intIndex++) {
                    yield return this._lstTags[intIndex];
                }
            }
        }
        #endregion
    }
}
