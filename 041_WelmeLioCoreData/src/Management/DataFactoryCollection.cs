/*
 * Stores data object factories in a dictionary keyed by name, with one lock object guarding every
 * read. It exposes the count, lookup by name, enumeration of the factories and a listing of their
 * names. Lookup by an unknown name throws ArgumentException rather than returning null.
 */
using WelmeLio.Core.Data.Dialect.Interface;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;

namespace WelmeLio.Core.Data.Management
{
	public class DataFactoryCollection : IEnumerable<IDataObjectFactory>
	{
		private readonly DataDirector _dmOwner;
		private readonly object _syncLock = new object();
		/// <summary>
		/// Keys use the default ordinal, case-sensitive string comparer, so "Main" and "main" would
		/// be two different factories.
		/// </summary>
		private readonly Dictionary<String, IDataObjectFactory> _dictSources = new Dictionary<String, IDataObjectFactory>();

		internal DataFactoryCollection(DataDirector dmOwner)
		{
			Contract.Requires(dmOwner != null);
			_dmOwner = dmOwner;
		}

		#region Information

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

		public IDataObjectFactory this[String strName]
		{
			get
			{
				IDataObjectFactory idofReturn = null;

				lock (_syncLock)
				{
					// A miss always leaves idofReturn null, so any unknown name throws. A name
					// stored with a null value passes both tests and is returned as null.
					if ((!_dictSources.TryGetValue(strName, out idofReturn)) && (idofReturn == null))
						throw (new ArgumentException(String.Concat("The requested data source '", strName, "' cannot be resolved.")));
				}

				return (idofReturn);
			}
		}
		#endregion

		#region Enumerator Support

		public IEnumerator<IDataObjectFactory> GetEnumerator()
		{
			lock (_syncLock)
			{
				return ((from dataSource in _dictSources select dataSource.Value).GetEnumerator());
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			lock (_syncLock)
			{
				return ((from dataSource in _dictSources select dataSource.Value).GetEnumerator());
			}
		}
		#endregion

		#region Manager Logic

		public IEnumerable<string> GetNames()
		{
			lock (_syncLock)
			{
				return ((from dataSource in _dictSources select dataSource.Key));
			}
		}
		#endregion
	}
}
