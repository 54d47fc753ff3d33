/*
 * Compares items by object identity rather than by their own Equals, and hashes them with
 * RuntimeHelpers.GetHashCode so that any overridden GetHashCode is ignored as well.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace WelmeLio.Core.Collections.Extras
{
	public class ReferenceComparer<TItem> : IEqualityComparer, IEqualityComparer<TItem>
	{
		#region Fields
		static IEqualityComparer<TItem> _defaultComparer = null;
		#endregion

		#region Construction
		ReferenceComparer()
		{ }

		#endregion

		#region Properties
		public static IEqualityComparer<TItem> Default
		{
			get
			{
				// The comparer is created on first use and then shared by every caller for the
				// same TItem.
				if (_defaultComparer == null)
				{ _defaultComparer = new ReferenceComparer<TItem>(); }

				return _defaultComparer;
			}
		}

		#endregion

		#region IEqualityComparer<TItem> Members
		/// <summary>
		/// Casting to Object forces a reference comparison, so value types are boxed separately and
		/// never compare equal.
		/// </summary>
		public bool Equals(TItem x, TItem y)
		{ return (Object)x == (Object)y; }

		#endregion

		#region IEqualityComparer Members
		public bool Equals(object x, object y)
		{ return x == y; }

		//---------------------------------------------------------------------
		public int GetHashCode(TItem obj)
		{ return RuntimeHelpers.GetHashCode(obj); }

		//---------------------------------------------------------------------
		public int GetHashCode(object obj)
		{ return RuntimeHelpers.GetHashCode(obj); }
		#endregion
	}
}
