using WelmeLio.Core.Text.Format.HTML.Constant;
using WelmeLio.Core.Text.Format.HTML.Elements;
using WelmeLio.Core.Text.Format.HTML.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WelmeLio.Core.Text.Format.HTML.PipeLine
{
    /// <summary>
    /// The <see cref="StackElement"/> class provides the means to access data about elements on the stack.
    /// </summary>
    public class StackElement : IElementStack
    {
        private string _strPath;
        private readonly List<HTMLElement> _lstTags = new List<HTMLElement>();

        public StackElement()
        {
        }

        /// <summary>
        /// Gets the ID of the last element
        /// </summary>
        public TagID LastElementID
        {
            get
            {
                var nLast = _lstTags.Count - 1;
                return (nLast >= 0 ? _lstTags[nLast].NameID : TagID.Unknown);
            }
        }

        /// <summary>
        /// Gets the last <see cref="HTMLElement"/> 
        /// </summary>
        public HTMLElement LastElement
        {
            get
            {
                var nLast = _lstTags.Count - 1;
                return (nLast >= 0 ? _lstTags[nLast] : null);
            }
        }

        /// <summary>
        /// Gets the number of <see cref="HTMLElement"/> elements contained in the <see cref="StackElement"/>.
        /// </summary>
        public int Count => _lstTags.Count;

        /// <summary>
        /// Gets the <see cref="HTMLElement"/> at the specified index.
        /// </summary>
        /// <param name="intIndex">The zero based index of the <see cref="HTMLElement"/> to get.</param>
        public HTMLElement this[int intIndex] => _lstTags[intIndex];

        /// <summary>
        /// Gets the path of the current point in the stack.
        /// </summary>
        public string Path
        {
            get
            {
                // The path is cached, and every change to the list clears the cache. For example,
                // html then body gives "html/body".
                if (_strPath is null)
                {
                    var stbPath = new StringBuilder();

                    foreach (var htmlElement in _lstTags)
                      {
                        if (stbPath.Length > 0)
                            stbPath.Append("/");

                        stbPath.Append(htmlElement.NameID);
                    }
                    
                    _strPath = stbPath.ToString();
                }

                return _strPath;
            }
        }

        internal void Clear()
        {
            _lstTags.Clear();
            _strPath = null;
        }

        internal void Push(HTMLElement elementAdd)
        {
            // Text elements are never pushed, so the stack holds tags only.
            if (elementAdd is HTMLElementText)
                return;

            _lstTags.Add(elementAdd);
            _strPath = null;
        }

		/// <summary>
        /// Determines whether a <see cref="HTMLElement"/> exists in the <see cref="StackElement"/>.
        /// </summary>
        /// <param name="tiFind">The <see cref="TagID"/> name ID to search for.</param>
        /// <returns>True if the tag name ID exists; otherwise false.</returns>
        public bool Contains(TagID tiFind) => IndexOf(tiFind) != -1;

        /// <summary>
        /// Determines whether a <see cref="HTMLElement"/> exists in the <see cref="StackElement"/>.
        /// </summary>
        /// <param name="atiFind">An array containing the <see cref="TagID"/> name IDs to search for.</param>
        /// <returns>True if any of the tag name IDs exists; otherwise false.</returns>
        public bool ContainsAny(TagID[] atiFind) => IndexOfAny(atiFind) != -1;

		/// <summary>
        /// Get the index of a <see cref="HTMLElement"/> that exists in the <see cref="StackElement"/>.
        /// </summary>
        /// <param name="tiFind">The <see cref="TagID"/> name ID to search for.</param>
        /// <returns>The index of the element if found; otherwise -1.</returns>
        public int IndexOf(TagID tiFind)
        {
            // Searches from the top, so the innermost match wins.
            for (var intIndex = _lstTags.Count - 1; intIndex >= 0; intIndex--)
            {
                if (_lstTags[intIndex].NameID == tiFind)
                    return intIndex;
            }

            return -1;
        }

		/// <summary>
        /// Get the index of a <see cref="HTMLElement"/> that exists in the <see cref="StackElement"/>.
        /// </summary>
        /// <param name="atiFind">An array containing the <see cref="TagID"/> name IDs to search for.</param>
        /// <returns>The index of the element if found; otherwise -1.</returns>
        public int IndexOfAny(TagID[] atiFind)
        {
            for (var intIndex = _lstTags.Count - 1; intIndex >= 0; intIndex--)
            {
                if (atiFind.Contains(_lstTags[intIndex].NameID))
                    return intIndex;
            }

            return -1;
        }

		/// <summary>
        /// Get the index of a <see cref="HTMLElement"/> that exists in the <see cref="StackElement"/>.
        /// </summary>
        /// <param name="intEndOffset">The number of elements at the top of the stack to skip.</param>
        /// <param name="funcMatch">A function delegate that does the matching.</param>
        /// <returns>The index of the element if found; otherwise -1.</returns>
        public int IndexOf(int intEndOffset, Func<HTMLElement, bool> funcMatch)
        {
            // The offset skips that many top entries. An offset larger than the count starts below
            // zero, so nothing matches.
            for (var intIndex = _lstTags.Count - intEndOffset - 1; intIndex >= 0; intIndex--)
            {
                if (funcMatch(_lstTags[intIndex]))
                    return intIndex;
            }

            return -1;
        }

        public bool Contains(HTMLElement element) => Contains(0, element);

        public bool Contains(int intEndOffset, HTMLElement element)
        {
            if (element == null)
                return false;

            for (var intIndex = _lstTags.Count - intEndOffset - 1; intIndex >= 0; intIndex--)
            {
                // Matching is by element ID, not by reference.
                if (_lstTags[intIndex].ID == element.ID)
                    return true;
            }

            return false;
        }

        public bool Contains(Func<HTMLElement, bool> funcMatch) => Contains(0, funcMatch);

        public bool Contains(int intEndOffset, Func<HTMLElement, bool> funcMatch)
        {
            for (int intIndex = _lstTags.Count - intEndOffset - 1; intIndex >= 0; intIndex--)
            {
                if (funcMatch(_lstTags[intIndex]))
                    return true;
            }

            return false;
        }

        public HTMLElement Find(Func<HTMLElement, bool> funcMatch)
        {
            for (int intIndex = _lstTags.Count - 1; intIndex >= 0; intIndex--)
            {
                var htmlElement = _lstTags[intIndex];
                if (funcMatch(htmlElement))
                    return htmlElement;
            }

            return null;
        }

        /// <summary>
        /// Yields from the top down. Changing the stack while enumerating throws, because these
        /// loops read the list lazily.
        /// </summary>
        public IEnumerable<HTMLElement> Iterate()
        {
            for (var intIndex = _lstTags.Count - 1; intIndex >= 0; intIndex--)
                yield return _lstTags[intIndex];
        }

        public IEnumerable<T> Iterate<T>() where T : HTMLElement
        {
            for (var intIndex = _lstTags.Count - 1; intIndex >= 0; intIndex--)
            {
                if (_lstTags[intIndex] is T element)
                    yield return element;
            }
        }

        public IEnumerable<HTMLElement> Iterate(Func<HTMLElement, bool> funcMatch)
        {
            for (int intIndex = _lstTags.Count - 1; intIndex >= 0; intIndex--)
            {
                var htmlElement = _lstTags[intIndex];
                if (funcMatch(htmlElement))
                    yield return htmlElement;
            }
        }

        public IEnumerable<HTMLElement> Iterate(int intEndOffset, Func<HTMLElement, bool> funcMatch)
        {
            for (int intIndex = _lstTags.Count - intEndOffset - 1; intIndex >= 0; intIndex--)
            {
                var htmlElement = _lstTags[intIndex];
                if (funcMatch(htmlElement))
                    yield return htmlElement;
            }
        }

		/// <summary>
        /// Find the matching start <see cref="HTMLElement"/> for the specified closing tag.
        /// </summary>
        /// <param name="tiFind">The closing tag to search for.</param>
        /// <returns>The opening <see cref="HTMLElement"/> if found; otherwise null.</returns>
        internal HTMLElement FindMatching(TagID tiFind)
        {
            var nDepth = IndexOf(tiFind);

            if (nDepth != -1)
                return _lstTags[nDepth];

            return null;
        }

        internal void PopUnwind(TagID tiRemove)
        {
            var nDepth = IndexOf(tiRemove);

            if (nDepth != -1)
            {
                // Removes the innermost matching tag and everything above it, which implicitly
                // closes the nested tags.
                _lstTags.RemoveRange(nDepth, _lstTags.Count - nDepth);
                _strPath = null;
            }
        }
    }
}
