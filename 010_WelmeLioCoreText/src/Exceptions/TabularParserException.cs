/*
 * Base exception for tabular parse failures that records the row and column where parsing stopped
 * and can also keep a copy of that row's cells. Its constructors are protected, so it is raised
 * through derived types such as the cell-size and column-count exceptions. CompileRowData turns
 * the stored cells into a short excerpt for messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WelmeLio.Core.Text.Exceptions
{
	public class TabularParserException : ApplicationException
	{
		#region Constructors

		/// <summary>Constructor.</summary>
		protected TabularParserException(string strMessage) : base(strMessage)
		{
		}

		/// <summary>Constructor.</summary>
		protected TabularParserException(string strMessage, int intRow, int intColumn)
			: base(strMessage)
		{
			_intRow = intRow;
			_intColumn = intColumn;
		}

		/// <summary>Constructor.</summary>
		protected TabularParserException(string strMessage, int intRow, int intColumn, IEnumerable<string> enumRowData)
			: base(strMessage)
		{
			_intRow = intRow;
			_intColumn = intColumn;
			_astrRowData = enumRowData.ToArray();
		}

		#endregion

		#region Public properties

		public int Row { get { return _intRow; } }
		public int Column { get { return _intColumn; } }
		public string[] RowData { get { return _astrRowData; } }

		#endregion

		#region Public methods

		/// <summary>
		/// Lists at most five cells, each on a tab-indented line in single quotes and joined by
		/// commas; with bIncludeEmpty false, empty cells are skipped and do not count toward the
		/// five, so {"a","","b"} gives "\n\t'a', \n\t'b'".
		/// </summary>
		public string CompileRowData(bool bIncludeEmpty)
		{
			if (_astrRowData == null)
				return (string.Empty);

			StringBuilder sbBuffer = new StringBuilder();
			int nCount = 0;
			for (int position = 0; position < _astrRowData.Length && nCount < 5; position++)
			{
				string astr = _astrRowData[position];
				if ((astr.Length > 0) || bIncludeEmpty)
				{
					if (nCount > 0)
						sbBuffer.Append(", ");
					sbBuffer.Append("\n\t'");
					sbBuffer.Append(astr);
					sbBuffer.Append("'");
					nCount++;
				}
			}
			return (sbBuffer.ToString());
		}

		#endregion

		// -- Fields -- //

		#region Private fields

		private readonly string[] _astrRowData;
		/// <summary>
		/// -1 marks an unknown position; the message-only constructor leaves both fields at this
		/// value.
		/// </summary>
		private readonly int _intRow = -1;
		private readonly int _intColumn = -1;

		#endregion
	}
}
