/*
 * Caches named DataSource entries in a dictionary guarded by one lock and fills misses on demand
 * from the owning director's supplier chain. The indexer looks in the cache first. On a miss it
 * asks SupplierSources.ResolveName and stores any result, so later lookups skip the suppliers; a
 * name no supplier knows raises ArgumentException. The internal Add, Remove, Clear and FindSource
 * calls let the owner manage entries directly, and FindSource returns null rather than asking
 * suppliers. Enumeration and GetNames copy into lists under the lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;

namespace WelmeLio.Core.Data.Management
{
	public class DataSourceCollection : IEnumerable<DataSource>
	{
		private readonly DataDirector _dmOwner;
		private bool _bLoading = false;
		private readonly object _syncLock = new object();
		private readonly Dictionary<String, DataSource> _dictSources = new Dictionary<String, DataSource>();

		internal DataSourceCollection(DataDirector dmOwner)
		{
			Contract.Requires(dmOwner != null);
			_dmOwner = dmOwner;
		}

		#region Information

		internal bool Loading
		{
			get
			{
				lock (_syncLock)
				{
					return (_bLoading);
				}
			}
			set
			{
				lock (_syncLock)
				{
					_bLoading = value;
				}
			}
		}

		public int Count
		{
			get
			{
				lock (_syncLock)
				{
					return _dictSources.Count;
				}
			}
		}

		public DataSource this[String strName]
		{
			get
			{
				DataSource dsReturn = null;

				lock (_syncLock)
				{
					if (!_dictSources.TryGetValue(strName, out dsReturn))
					{
						// The supplier chain is queried while _syncLock is held, so every other
						// caller of this collection waits until the suppliers answer.
						dsReturn = _dmOwner.SupplierSources.ResolveName(strName);
						if (dsReturn != null)
							_dictSources.Add(strName, dsReturn);

						// Only a name that every supplier failed to resolve reaches this throw; a
						// resolved source is cached first.
						if (dsReturn == null)
							throw (new ArgumentException(String.Concat("The requested data source '", strName, "' cannot be resolved.")));
					}
				}

				return (dsReturn);
			}
		}
		#endregion

		#region Enumerator Support

		public IEnumerator<DataSource> GetEnumerator()
		{
			lock (_syncLock)
			{
				// ToList takes the snapshot inside the lock, so later Add, Remove or Clear calls
				// do not disturb an enumeration already under way.
				return ((from dataSource in _dictSources select dataSource.Value).ToList().GetEnumerator());
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			lock (_syncLock)
			{
				return ((from dataSource in _dictSources select dataSource.Value).ToList().GetEnumerator());
			}
		}
		#endregion

		#region Manager Logic

		public IEnumerable<string> GetNames()
		{
			lock (_syncLock)
			{
				return ((from dataSource in _dictSources select dataSource.Key).ToList());
			}
		}

		internal DataSource FindSource(String strName)
		{
			lock (_syncLock)
			{
				DataSource dsResult = null;
				// A miss leaves dsResult null, and that null is returned as is.
				_dictSources.TryGetValue(strName, out dsResult);

				return (dsResult);
			}
		}

		internal void Add(String strName, DataSource dsAdd)
		{
			lock (_syncLock)
			{
				// A duplicate name throws instead of overwriting the existing entry.
				if (_dictSources.ContainsKey(strName))
					throw (new ArgumentException("Data Source already contains and entry named '" + strName + "'."));

				_dictSources.Add(strName, dsAdd);
			}
		}

		internal void Remove(String strName)
		{
			// Removing a name that is not present does nothing.
			lock (_syncLock)
				_dictSources.Remove(strName);
		}

		internal void Clear()
		{
			lock (_syncLock)
				_dictSources.Clear();
		}
		#endregion
	}
}
