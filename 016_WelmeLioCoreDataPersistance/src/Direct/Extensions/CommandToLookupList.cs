/*
 * Loads a LookupItemCollection from query rows, reading codes from one column and names from
 * another, "Code" and "Name" by default. FromQuery creates and disposes its own executor, while
 * FromCommand and FillFromCommand run one the caller owns. Filling unlocks the collection through
 * Loading, clears it, adds one item per row and locks it again.
 */
using WelmeLio.Core.Data.Persistance.Direct.Access;
using WelmeLio.Core.Data.Persistance.Direct.LookupList;
using WelmeLio.Core.Data.Persistance.Management;
using System;
using System.Data;

namespace WelmeLio.Core.Data.Persistance.Direct.Extensions
{
	public static class CommandToLookupList
	{
		public static LookupItemCollection<T> FromQuery<T>(DataSource dsData, string strSourceQuery,
			CommandType ctQueryType) => FromQuery<T>(dsData, strSourceQuery, ctQueryType, "Code", "Name");

		public static LookupItemCollection<T> FromQuery<T>(DataSource dsData, string strSourceQuery,
			CommandType ctQueryType, string strCodeColumn, string strNameColumn)
		{
			using (CommandExecutor ceSource = new CommandExecutor(dsData, strSourceQuery, ctQueryType))
				return FromCommand<T>(ceSource, strCodeColumn, strNameColumn);
		}


		public static LookupItemCollection<T> FromCommand<T>(CommandExecutor ceSource) => FromCommand<T>(ceSource, "Code", "Name");
		public static LookupItemCollection<T> FromCommand<T>(CommandExecutor ceSource, string strCodeColumn, string strNameColumn)
		{
			LookupItemCollection<T> lstLoad = new LookupItemCollection<T>();
			FillFromCommand<T>(lstLoad, ceSource, strCodeColumn, strNameColumn);
			return lstLoad;
		}

		public static void FillFromCommand<T>(LookupItemCollection<T> lstLoad, CommandExecutor ceSource,
			string strCodeColumn, string strNameColumn)
		{
			int intCodePos = -1, intNamePos = -1;
			bool bSafeConvert = false;

			// Must come before Clear, because Clear and Add throw ReadOnlyException while Loading
			// is false.
			lstLoad.Loading = true;
			lstLoad.Clear();

			foreach(CommandReaderContext rcContext in ceSource.ExecuteReader())
			{
				// Column positions and the type test are worked out once, on the first row; with
				// no rows the collection is just cleared.
				if (rcContext.RowIndex == 0)
				{
					intCodePos = rcContext.GetOrdinal(strCodeColumn);
					if (intCodePos == -1)
						throw new ArgumentOutOfRangeException("Column '" + strCodeColumn + "' not found in data.");
					
					// True when the column's CLR type differs from T. An int code column loaded
					// into a LookupItemCollection<long> goes through Convert.ChangeType, while
					// matching types are cast directly.
					bSafeConvert = (rcContext.GetDataType(intCodePos) != typeof(T));

					intNamePos = rcContext.GetOrdinal(strNameColumn);
					if (intNamePos == -1)
						throw new ArgumentOutOfRangeException("Column '" + strNameColumn + "' not found in data.");
				}

				// Duplicate codes make Add throw DuplicateNameException; null names become empty
				// strings.
				if(bSafeConvert)
					lstLoad.Add((T)Convert.ChangeType(rcContext.GetValue(intCodePos), typeof(T)),
						rcContext.GetValue<string>(intNamePos, string.Empty));
				else
					lstLoad.Add((T)rcContext.GetValue(intCodePos),
						rcContext.GetValue<string>(intNamePos, string.Empty));
			}

			lstLoad.Loading = false;
		}
	}
}
