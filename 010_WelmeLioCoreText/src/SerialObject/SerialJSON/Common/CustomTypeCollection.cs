/*
 * Maps a type to a pair of delegates that write and read its JSON form. Lookups match the exact
 * Type key. A type already registered keeps its first delegates, because Add returns false rather
 * than replacing them. Write and Read find the entry under the lock but call the delegate after
 * releasing it, so a delegate runs without holding the collection's lock.
 */
using WelmeLio.Core.Text.SerialObject.SerialJSON.Interface;
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.SerialObject.SerialJSON.Common
{
	public class CustomTypeCollection
	{
		private readonly object _syncLock = new object();
		private readonly Dictionary<Type, _Entry> _dictCustom = new Dictionary<Type, _Entry>();

		private class _Entry
		{
			private readonly Action<IJSONWriter, object> _actWriteValue;
			private readonly Func<IJSONIterator, object> _actReadValue;

			public _Entry(Action<IJSONWriter, object> actWriteValue, Func<IJSONIterator, object> actReadValue)
			{
				_actWriteValue = actWriteValue;
				_actReadValue = actReadValue;
			}

			public void WriteEntry(IJSONWriter writer, object objWrite)
			{
				_actWriteValue.Invoke(writer, objWrite);
			}

			public object ReadEntry(IJSONIterator iterator)
			{
				return _actReadValue.Invoke(iterator);
			}
		}

		public bool Add(Type typObject, Action<IJSONWriter, object> actWriteValue, Func<IJSONIterator, object> actReadValue)
		{
			lock (_syncLock)
			{
				_Entry endEntry;
				if (!_dictCustom.TryGetValue(typObject, out endEntry))
				{
					endEntry = new _Entry(actWriteValue, actReadValue);
					_dictCustom.Add(typObject, endEntry);
					return true;
				}
			}
			return false;
		}

		public bool Remove(Type typObject)
		{
			lock (_syncLock)
			{
				return _dictCustom.Remove(typObject);
			}
		}

		public bool HasType(Type typObject)
		{
			lock (_syncLock)
			{
				return _dictCustom.ContainsKey(typObject);
			}
		}

		/// <summary>
		/// Returns false, and writes nothing, when the type has no entry.
		/// </summary>
		public bool Write(Type typObject, IJSONWriter writer, object objValue)
		{
			_Entry endEntry;
			lock (_syncLock)
			{
				if (!_dictCustom.TryGetValue(typObject, out endEntry))
				{
					return false;
				}
			}
			endEntry.WriteEntry(writer, objValue);
			return true;
		}

		/// <summary>
		/// When the type has no entry, objValue is null and the iterator is not used.
		/// </summary>
		public bool Read(Type typObject, IJSONIterator iterator, out object objValue)
		{
			_Entry endEntry;
			lock (_syncLock)
			{
				if (!_dictCustom.TryGetValue(typObject, out endEntry))
				{
					objValue = null;
					return false;
				}
			}
			objValue = endEntry.ReadEntry(iterator);
			return true;
		}

		public void Clear()
		{
			lock (_syncLock)
			{
				_dictCustom.Clear();
			}
		}
	}
}
