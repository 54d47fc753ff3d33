/*
 * Maps each item of a sequence to its position in enumeration order, once, at construction. A
 * repeated item keeps its last position, and an unknown item gives -1 from GetIndex.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace WelmeLio.Core.Collections.IDCollection
{
	public class ItemOrderIndex<T>
		where T : IEquatable<T>
	{
		readonly Dictionary<T, int> _dictIndex = new Dictionary<T, int>();

		public ItemOrderIndex(IEnumerable<T> enumSource)
		{
			this.BuildIndex(enumSource);
		}

		public int Count
		{
			get{ return this._dictIndex.Count; }
		}

		public int GetIndex(T tIndex)
		{
			if (this._dictIndex.TryGetValue(tIndex, out int i))
			{ return i; }

			return -1;
		}

		public bool Contains(T tIndex)
		{
			return this._dictIndex.ContainsKey(tIndex);
		}

		/// <summary>
		/// This is the same lookup as Contains.
		/// </summary>
		public bool ContainsID(T tID)
		{
			return this._dictIndex.ContainsKey(tID);
		}

		void BuildIndex(IEnumerable<T> enumSource)
		{
			int i = 0;

			foreach(T t in enumSource)
			{
				this._dictIndex[t] = i;
				i++;
			}
		}
	}
}
