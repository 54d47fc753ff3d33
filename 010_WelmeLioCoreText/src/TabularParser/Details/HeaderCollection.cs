/*
 * Column list for a data reader, kept both as an ordinal-ordered list and as a name-to-ordinal map
 * so a column can be found either way. When there is no header row, the columns get generated
 * names. When there is one, names come from that row and are made unique by adding a suffix.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace WelmeLio.Core.Text.TabularParser.Details
{
	public class HeaderCollection : IEnumerable<Header>
	{
		#region Constructors

		/// <summary>Blank fields constructor.</summary>
		/// <param name="trOwner">Tabular Text (CSV) Data Reader.</param>
		/// <param name="nColumnCount">Column count.</param>
		internal HeaderCollection(TextDataReader trOwner, int nColumnCount)
		{
			_trOwner = trOwner;

			// Create named ordinals
			for (int nOrdinal = 0; nOrdinal < nColumnCount; nOrdinal++)
			{
				// Names are zero-padded to two digits: ordinal 3 becomes "Column 03", ordinal 120
				// becomes "Column 120".
				string strName = string.Format("Column {0:00}", nOrdinal);
				_lstColumns.Add(new Header(this, strName, nOrdinal));
				_dictNames.Add(strName, nOrdinal);
			}
		}

		/// <summary>Constructor for header rows.</summary>
		/// <param name="trOwner">Tabular Text (CSV) Data Reader.</param>
		/// <param name="enumFields">Enumerator set of header names.</param>
		internal HeaderCollection(TextDataReader trOwner, IEnumerable<string> enumFields)
		{
			_trOwner = trOwner;
			foreach (string strName in enumFields)
			{
				int intNameIndex = 0;
				string strFormatName = strName;
				// A repeated header name gets a numbered suffix until it is unique: "Id","Id","Id"
				// become "Id", "Id (01)", "Id (02)", so the dictionary never meets a duplicate
				// key.
				while (_dictNames.ContainsKey(strFormatName))
				{
					intNameIndex++;
					strFormatName = string.Format("{0} ({1:D2})", strName, intNameIndex);
				}

				// Ordinal equals the header's position in the list.
				int intOrdinal = _lstColumns.Count;
				_lstColumns.Add(new Header(this, strFormatName, intOrdinal));
				_dictNames.Add(strFormatName, intOrdinal);
			}
		}

		#endregion

		#region Public properties

		/// <summary>Column count.</summary>
		public int Count { get { return (_lstColumns.Count); } }

		/// <summary>Columns by ordinal.</summary>
		public Header this[int nColumn] { get { return (_lstColumns[nColumn]); } }

		/// <summary>Columns by name.</summary>
		public Header this[string strColumn] { get { return (_lstColumns[IndexOf(strColumn)]); } }

		#endregion

		#region IEnumerable methods

		public IEnumerator<Header> GetEnumerator()
		{
			return _lstColumns.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return _lstColumns.GetEnumerator();
		}

		#endregion

		#region Public methods

		/// <summary>Name resolution to naming ordinal.</summary>
		public int IndexOf(string strName)
		{
			// Lookup is case-sensitive and returns -1 for an unknown name; the string indexer
			// passes that -1 to the list, which then throws ArgumentOutOfRangeException.
			if (_dictNames.TryGetValue(strName, out int intValue))
				return intValue;
			return -1;
		}

		#endregion

		#region Fields and properties

		#region Private member fields

		private TextDataReader _trOwner;
		private readonly List<Header> _lstColumns = new List<Header>();
		private readonly Dictionary<string, int> _dictNames = new Dictionary<string, int>();

		#endregion

		#endregion
	}
}
