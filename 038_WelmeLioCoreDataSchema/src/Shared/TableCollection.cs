using WelmeLio.Core.Data.Schema.Structure;
using WelmeLio.Core.Data.Schema.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;

namespace WelmeLio.Core.Data.Schema.Shared
{
	/// <summary>Typed collection of <see cref="ITable"/> objects.</summary>
	public class TableCollection : ITableCollection, IEnumerable, IEnumerable<ITable>
	{
		private readonly List<ITable> _afldTables = new List<ITable>();

		// Create a new TableCollection.
		internal TableCollection()
		{
		}

		internal TableCollection(IEnumerable<ITable> lstTables)
		{
			foreach (ITable tblAdd in lstTables)
			{
				// Tables passed in here skip the name check that Add performs, so duplicates are
				// kept.
				SetParent(tblAdd, this);
				_afldTables.Add(tblAdd);
			}
		}

		// Properties -------------------------------------------------------------------

		/// <summary>The number of <see cref="Table"/> objects in the collection.</summary>
		public int Count
		{
			get { return this._afldTables.Count; }
		}

		/// <summary>Access a specific table by index.</summary>
		public ITable this[int intIndex]
		{
			get { return _afldTables[intIndex]; }
		}

		/// <summary>Access a specific table by index.</summary>
		ITable ITableCollection.this[int intIndex]
		{
			get { return _afldTables[intIndex]; }
		}

		/// <summary>Access a specific table by name.</summary>
		/// <remarks>Performs a case-insensitive search.</remarks>
		public ITable this[string strName]
		{
			// An unknown name makes IndexOf -1, and the list then throws
			// ArgumentOutOfRangeException.
			get { return _afldTables[IndexOf(strName)]; }
		}

		// Methods ----------------------------------------------------------------------

		/// <summary>Add a table to the collection.</summary>
		public void Add(ITable tblAdd)
		{
			// The name check and parent assignment happen before the insertion, so a failed Insert
			// leaves the table pointing to this collection even though it was never added.
			_CheckName(tblAdd.Name);     // Throws if conflict

			SetParent(tblAdd, this);
			_afldTables.Add(tblAdd);
		}

		/// <summary>Insert a table into the collection.</summary>
		/// <exception cref="ArgumentOutOfRangeException">Thrown if <paramref name="intIndex"/> is less than zero or greater than the <see cref="Count"/>.</exception>
		public void Insert(int intIndex, ITable tblAdd)
		{
			_CheckName(tblAdd.Name);     // Throws if conflict

			SetParent(tblAdd, this);
			_afldTables.Insert(intIndex, tblAdd);
		}

		/// <summary>Remove a table from the collection.</summary>
		public void Remove(Table tblRemove)
		{
			int intIndex = IndexOf(tblRemove);
			if (intIndex != -1)
			{
				_afldTables.RemoveAt(intIndex);
				// Table.SetParent is internal, not ITableInt's; on this path Table must accept the
				// collection type that the ITableInt path passes.
				tblRemove.SetParent(null);
			}
		}

		/// <summary>Remove a table from the collection by name.</summary>
		/// <remarks>Performs a case-insensitive search.</remarks>
		public void Remove(string strName)
		{
			int intIndex = IndexOf(strName);
			if (intIndex != -1)
			{
                ITable tblRemove = _afldTables[intIndex];

                _afldTables.RemoveAt(intIndex);
				SetParent(tblRemove, null);
			}
		}

		/// <summary>Find a table by name.</summary>
		/// <remarks>
		///		<para>Returns null if no table can be found by name, rather than throwing an exception.</para>
		///		<para>Performs a case-insensitive search.</para>
		/// </remarks>
		public ITable Find(string strName)
		{
			int intIndex = IndexOf(strName);
			if (intIndex != -1)
				return _afldTables[intIndex];
			else
				return null;
		}

		/// <summary>
		/// Determine whether a table exists by name.
		/// </summary>
		/// <remarks>
		/// <para>Performs a case-insensitive search.</para>
		/// </remarks>
		public bool Contains(string strName)
		{
			return IndexOf(strName) != -1;
		}

		/// <summary>Find the index of a table.</summary>
		/// <remarks>
		/// <para>Returns -1 if the table could not be found</para>
		/// </remarks>
		public int IndexOf(Table fdFind)
		{
			return _afldTables.IndexOf(fdFind);
		}

		/// <summary>Find the index of a table by name.</summary>
		/// <remarks>
		///		<para>Returns -1 if the table could not be found</para>
		///		<para>Performs a case-insensitive search.</para>
		/// </remarks>
		public int IndexOf(string strName)
		{
			return _afldTables.FindIndex(
				fld => string.Compare(strName, fld.Name, StringComparison.OrdinalIgnoreCase) == 0
				);
		}

		/// <summary>Enumerate the collection of object.</summary>
		public IEnumerator<ITable> GetEnumerator()
		{
			return _afldTables.GetEnumerator();
		}

		/// <summary>Returns an <see cref="IEnumerator"/> that enumerates the <see cref="TableCollection"/>.</summary>
		/// <returns>An <see cref="IEnumerator"/> that enumerates the <see cref="TableCollection"/>.</returns>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return _afldTables.GetEnumerator();
		}

		// Internals -----------------------------------------------------------------

		// Check that a name does not conflict with existing tables. Throws DuplicateNameException if
		// there is a conflict.
		internal void _CheckName(string strName)
		{
			ITable tbl = _afldTables.Find(fld => string.Compare(strName, fld.Name, StringComparison.OrdinalIgnoreCase) == 0);

			if (tbl != null)
				throw new System.Data.DuplicateNameException($"A Table with the name '{strName}' already exists.");
		}

		private void SetParent(ITable table, ITableCollection tableCollection)
		{
			// Tables that do not implement ITableInt are stored without being given a parent, and
			// they keep working without a rename check.
			ITableInt tableInt = (table as ITableInt);
			if (tableInt != null)
				tableInt.SetParent(tableCollection);
		}
	}
}
