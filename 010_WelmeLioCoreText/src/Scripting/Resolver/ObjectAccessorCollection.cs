using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.Scripting.Resolver
{
	/// <summary>
	///		Although arguably inefficient, the cost is nowhere near the reflection induced hit,
	///		The added benefit you don't have to repeatedly pass it around
	///	</summary>

	public class ObjectAccessorCollection
	{
		/// <summary>
		/// One accessor per type, created lazily; not thread-safe.
		/// </summary>
		private readonly Dictionary<Type, ObjectAccessor> _dictAccessors = new Dictionary<Type, ObjectAccessor>();

		internal ObjectAccessorCollection()
		{
		}

		public ObjectAccessor this[Type typeFind]
		{
			get
			{
				if (!_dictAccessors.TryGetValue(typeFind, out var accessor))
				{
					accessor = new ObjectAccessor(typeFind);
					_dictAccessors.Add(typeFind, accessor);
				}
				return accessor;
			}
		}
	}
}
