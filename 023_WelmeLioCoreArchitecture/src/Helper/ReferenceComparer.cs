using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace WelmeLio.Core.Architecture.Helper
{
    /// <summary>
    /// Equality is object identity only, ignoring any Equals or GetHashCode overrides on TItem;
    /// value types are boxed, so two of them never compare equal.
    /// </summary>
    public class ReferenceComparer<TItem> : IEqualityComparer, IEqualityComparer<TItem>
    {
        private static IEqualityComparer<TItem> _defaultComparer;

        private ReferenceComparer()
        {
        }

        /// <summary>
        /// Gets the default reference comparer for the type specified by the generic argument.
        /// </summary>
        /// <returns>The default instance of the <see cref="ReferenceComparer&lt;TItem&gt;"/> class for type <c>TItem</c>.</returns>
        public static IEqualityComparer<TItem> Default
        {
            get
            {
                // Lazy without locking; concurrent first calls may each create an instance, which
                // does no harm as every instance behaves alike.
                return _defaultComparer ??
                       (_defaultComparer = new ReferenceComparer<TItem>());
            }
        }

        public bool Equals(TItem x, TItem y)
        {
            return ReferenceEquals(x, y);
        }

        public new bool Equals(object x, object y)
        {
            return ReferenceEquals(x, y);
        }

        public int GetHashCode(TItem obj)
        {
            // Identity-based hash, matching ReferenceEquals even when TItem overrides GetHashCode.
            return RuntimeHelpers.GetHashCode(obj);
        }

        public int GetHashCode(object obj)
        {
            return RuntimeHelpers.GetHashCode(obj);
        }
    }
}
