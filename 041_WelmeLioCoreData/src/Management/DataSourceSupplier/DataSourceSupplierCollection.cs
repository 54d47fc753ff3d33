/*
 * Keeps an ordered list of data source suppliers without duplicates and resolves a name by asking
 * each supplier in the order added. It returns the first non-null DataSource it gets. The list has
 * no lock of its own.
 */
using WelmeLio.Core.Data.Management.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;

namespace WelmeLio.Core.Data.Management.DataSourceSupplier
{
	public class DataSourceSupplierCollection : IEnumerable<IDataSourceSupplier>
	{
		private readonly List<IDataSourceSupplier> _lstSuppliers = new List<IDataSourceSupplier>();

		internal DataSourceSupplierCollection()
		{
		}

		public IEnumerator<IDataSourceSupplier> GetEnumerator()
		{
			return (_lstSuppliers.GetEnumerator());
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return (_lstSuppliers.GetEnumerator());
		}

		public void Add(IDataSourceSupplier dssNew)
		{
			// Contains compares with the supplier's Equals, so adding an equal supplier again
			// keeps a single entry at its original position.
			if (!_lstSuppliers.Contains(dssNew))
				_lstSuppliers.Add(dssNew);
		}

		public void Remove(IDataSourceSupplier dssRemove)
		{
			_lstSuppliers.Remove(dssRemove);
		}

		public void Clear()
		{
			_lstSuppliers.Clear();
		}

		public int Count
		{
			get
			{
				return (_lstSuppliers.Count);
			}
		}

		internal DataSource ResolveName(String strDataSourceName)
		{
			// First match wins: if suppliers A and then B both know a name, A's source is
			// returned. Null means no supplier knew it.
			for (int i = 0; i < _lstSuppliers.Count; i++)
			{
				DataSource dsRet = _lstSuppliers[i].GetDataSource(strDataSourceName);
				if (dsRet != null)
					return (dsRet);
			}

			return (null);
		}
	}
}
