using System;
using System.Text;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.DynamicTable.Extensions;

namespace WelmeLio.Core.DynamicTable.Grid.ReportOutput
{
	public class TextRecord
	{
		public TextRecord()
		{
			m_twOut = new StringBuilder();
		}

		public string FormatRecord(ICellSource dsSource, int nRecordNumber)
		{
			string	strValue	= string.Empty;

			// Clamp record number as required
			nRecordNumber = Math.Max(nRecordNumber, 0);
			nRecordNumber = Math.Min(nRecordNumber, dsSource.Rows.Count - 1);

			// Emit labelled text for record
			for (int i = 0; i < dsSource.Columns.Count; i++)
			{
				var columnInfo = dsSource.Columns[i];

				// Emit header label and seperator
				m_twOut.Append(columnInfo.Name);
				m_twOut.Append("\t");

				// Emit string representation of data
				try
				{
					object objValue = dsSource.GetValue(nRecordNumber, columnInfo);

					if (objValue == null)
					{
						strValue = columnInfo.NullText;
					}
					else if (columnInfo.ColumnType == ReportSource.Column.StorageType.Text)
					{
						// convert the value to text
						strValue = Convert.ToString(objValue);
					}
					else
					{
						// format the display value
						strValue = columnInfo.FormatValueForDisplay(objValue);
					}
				}
				catch (Exception ex)
				{
					strValue = "#Error: [" + ex.Message + "]#";
				}

				// Emit value as given
				m_twOut.Append(strValue);
				m_twOut.AppendLine();
			}

			// Return value
			var strRecord = m_twOut.ToString();
			// The builder is emptied after each call so the instance can be reused. This makes a
			// single instance unsafe to share across threads.
			m_twOut.Length  = 0;
			return (strRecord);
		}


		private readonly StringBuilder m_twOut = null;
	}
}
