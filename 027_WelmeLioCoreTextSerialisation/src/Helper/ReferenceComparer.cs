/*
 * Equality comparer that matches items by object identity rather than by any overridden Equals.
 * Hash codes come from RuntimeHelpers.GetHashCode, so they agree with identity even when
 * GetHashCode is overridden. One lazily created instance per TItem is exposed through Default,
 * which OutputState uses for its object table.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace WelmeLio.Core.Text.Serialisation.Helper
{
    public class ReferenceComparer<TItem> : IEqualityComparer, IEqualityComparer<TItem>
    {
        #region Member Variables

        private static IEqualityComparer<TItem> _defaultComparer;

        #endregion Member Variables

        private ReferenceComparer()
        {
        }

        #region Public Properties

        public static IEqualityComparer<TItem> Default
        {
            // Created on first access and reused afterwards; the instance holds no state.
            get { return _defaultComparer ?? (_defaultComparer = new ReferenceComparer<TItem>()); }
        }

        #endregion Public Properties

        #region Public Methods

        public bool Equals(TItem x, TItem y)
        {
            return ReferenceEquals(x, y);
        }

        public new bool Equals(object x, object y)
        {
            // Both parameters are typed object, so == here is reference equality.
            return x == y;
        }

        public int GetHashCode(TItem obj)
        {
            return RuntimeHelpers.GetHashCode(obj);
        }

        public int GetHashCode(object obj)
        {
            return RuntimeHelpers.GetHashCode(obj);
        }

        #endregion Public Methods
    }
}
