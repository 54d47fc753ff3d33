/*
 * Loads code and name pairs from a query into a LookupItemCollection<T>. The FromQuery overloads
 * build a CommandExecutor for a data source and dispose it after loading. The FromCommand
 * overloads take an existing executor, and all paths end in FillFromCommand. Column names default
 * to Code and Name.
 */
using System;
using System.Data;
using WelmeLio.Core.Data.Direct.Access;
using WelmeLio.Core.Data.Direct.LookupList;
using WelmeLio.Core.Data.Management;

namespace WelmeLio.Core.Data.Direct.Extensions;

public static class CommandToLookupList
{
    #region Public Methods

    public static LookupItemCollection<T> FromQuery<T>(DataSource dsData, string strSourceQuery, CommandType ctQueryType)
    {
        return FromQuery<T>(dsData, strSourceQuery, ctQueryType, "Code", "Name");
    }

    public static LookupItemCollection<T> FromQuery<T>(DataSource dsData, string strSourceQuery, CommandType ctQueryType, string strCodeColumn, string strNameColumn)
    {
        using CommandExecutor quser = new(dsData, strSourceQuery, ctQueryType);
        // The executor declared above is disposed when this method returns, after FillFromCommand
        // has read every row.
        return FromCommand<T>(quser, strCodeColumn, strNameColumn);
    }

    public static LookupItemCollection<T> FromCommand<T>(CommandExecutor ceSource)
    {
        return FromCommand<T>(ceSource, "Code", "Name");
    }

    public static LookupItemCollection<T> FromCommand<T>(CommandExecutor ceSource, string strCodeColumn, string strNameColumn)
    {
        LookupItemCollection<T> lstLoad = [];
        FillFromCommand(lstLoad, ceSource, strCodeColumn, strNameColumn);

        return lstLoad;
    }

    public static void FillFromCommand<T>(LookupItemCollection<T> lstLoad, CommandExecutor ceSource, string strCodeColumn, string strNameColumn)
    {
        int intCodeColumn = -1;
        int intNameColumn = -1;
        bool bCodeNeedsConvert = false;

        // The collection rejects every change while Loading is false. It is opened before Clear
        // and the adds, then closed at the end, which leaves it read-only to callers.
        lstLoad.Loading = true;
        lstLoad.Clear();

        foreach (CommandReaderContext ourReaderContext in ceSource.ExecuteReader())
        {
            // Ordinals and the conversion decision are resolved once, on the first row, and reused
            // for the rest. With no rows, neither column is looked up, so a missing column raises
            // no error and the list stays empty.
            if (ourReaderContext.RowIndex == 0)
            {
                intCodeColumn = ourReaderContext.GetOrdinal(strCodeColumn);
                if (intCodeColumn == -1)
                {
                    throw new ArgumentOutOfRangeException("Column '" + strCodeColumn + "' not found in data.");
                }

                // Compares the column's data type with T. For example, a 64-bit integer column
                // loaded into a list of int goes through Convert.ChangeType, while a matching type
                // is cast directly.
                bCodeNeedsConvert = ourReaderContext.GetDataType(intCodeColumn) != typeof(T);

                intNameColumn = ourReaderContext.GetOrdinal(strNameColumn);
                if (intNameColumn == -1)
                {
                    throw new ArgumentOutOfRangeException("Column '" + strNameColumn + "' not found in data.");
                }
            }

            if (bCodeNeedsConvert)
            {
                // A null name is stored as an empty string. A repeated code makes Add throw
                // DuplicateNameException.
                lstLoad.Add((T)Convert.ChangeType(ourReaderContext.GetValue(intCodeColumn), typeof(T)), ourReaderContext.GetValue<string>(intNameColumn, string.Empty));
            }
            else
            {
                lstLoad.Add((T)ourReaderContext.GetValue(intCodeColumn), ourReaderContext.GetValue<string>(intNameColumn, string.Empty));
            }
        }

        lstLoad.Loading = false;
    }
    #endregion Public Methods
}
