/*
 * Two concrete exceptions, one for an oversized cell and one for too many columns, each passing
 * the message, position and row cells unchanged to the shared base.
 */
using System.Collections.Generic;

namespace WelmeLio.Core.Text.Exceptions
{
	public class MaxCellSizeException : TabularParserException
	{
		public MaxCellSizeException(string strMessage, int intRow, int intColumn, IEnumerable<string> enumRowData)
			: base(strMessage, intRow, intColumn, enumRowData)
		{
		}
	}

	public class MaxColumnsException : TabularParserException
	{
		public MaxColumnsException(string strMessage, int intRow, int intColumn, IEnumerable<string> enumRowData)
			: base(strMessage, intRow, intColumn, enumRowData)
		{
		}
	}
}
