/*
 * Extracts one column from a data store as an object array with one entry per row, in row order,
 * read through each row's column indexer. An empty store gives an empty array.
 */
using WelmeLio.Core.TextTable.Storage.DataStore.Storage;
using WelmeLio.Core.TextTable.Implementation.TableObject;
using WelmeLio.Core.TextTable.Storage.DataStore.Interface;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace WelmeLio.Core.TextTable.Storage.DataStore.Helper
{
    public static class ColumnHelper
   {
        public static object[] GetColumnValues(this IDataStore dataStore, IDataColumn dataColumn)
        {
            var arRes = new object[dataStore.Rows.Count];

            for (int iRow = 0; iRow < dataStore.Rows.Count; iRow++)
            {
                arRes[iRow] = dataStore.Rows[iRow][dataColumn];
            }

            return arRes;
        }

    }
}
