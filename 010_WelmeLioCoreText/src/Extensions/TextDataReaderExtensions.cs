using System.Collections.Generic;

namespace WelmeLio.Core.Text.Extensions
{
	public static class TextDataReaderExtensions
	{
		/// <summary>
		/// Return the remapped rows for a given reader.
		/// Must be manually closed.
		/// </summary>
		public static IEnumerable<string[]> ReadMappedRows(
			this TabularParser.TextDataReader dataReader, 
			int[] mappings,
			System.Func<string[], bool> filerRow)
		{
			// The same array is reused and overwritten for every row. Callers must copy it to keep
			// a row.
			string[] valuesRet = new string[mappings.Length];
			while (dataReader.Read())
			{
				for (int i = 0; i < mappings.Length; i++)
				{
					int map = mappings[i];
					// Mappings outside the current row's fields give null rather than throwing.
					if (map >= 0 && map < dataReader.FieldCount)
						valuesRet[i] = dataReader[map];
					else
						valuesRet[i] = null;
				}

				// Apply the optional row filter.
				bool filter = filerRow == null || filerRow(valuesRet);
				// A null filter passes every row.
				if (filter)
					yield return valuesRet;
			}
		}
	}
}
