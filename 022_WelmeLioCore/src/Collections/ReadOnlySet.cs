/*
 * Exposes a set for reading only: its count, membership tests and enumeration, with no way to add
 * or remove items through this type. The IEnumerable constructor always copies into a new HashSet,
 * which also drops duplicates. The ISet and ReadOnlySet constructors share the given set unless
 * copyContent is true, so later changes to a shared set show through here.
 */
using System.Collections;
using System.Collections.Generic;

namespace WelmeLio.Core.Collections
{
    public class ReadOnlySet<T> : IEnumerable<T>
    {
        public ReadOnlySet(IEnumerable<T> setWrapped)
        {
            _setWrapped = new HashSet<T>(setWrapped);
        }


        public ReadOnlySet(ISet<T> setWrapped, bool copyContent = false)
        {
            if (copyContent)
            {
                _setWrapped = new HashSet<T>(setWrapped);
            }
            else
            {
                _setWrapped = setWrapped;
            }
        }

        public ReadOnlySet(ReadOnlySet<T> readOnlySet, bool copyContent = false)
        {
            if (copyContent)
            {
                _setWrapped = new HashSet<T>(readOnlySet._setWrapped);
            }
            else
            {
                _setWrapped = readOnlySet._setWrapped;
            }
        }


        public int Count => _setWrapped.Count;


        public IEnumerator<T> GetEnumerator()
        {
            return _setWrapped.GetEnumerator();
        }


        IEnumerator IEnumerable.GetEnumerator()
        {
            return _setWrapped.GetEnumerator();
        }


        /// <summary>
        /// Treats a null reference and a set with zero elements alike, returning true for both.
        /// </summary>
        public static bool IsNullOrEmpty(ReadOnlySet<T> readOnlySet)
        {
            if (readOnlySet == null) return true;
            if (readOnlySet.Count == 0) return true;

            return false;
        }

        public bool Contains(T tItem)
        {
            return _setWrapped.Contains(tItem);
        }


        private readonly ISet<T> _setWrapped;
    }
}
