/*
 * Fills in blank column names and lists column names. The Table overload forwards to the
 * collection overload, which walks every column by index and renames each one whose name is null,
 * empty or whitespace to a name from MakeNewName with the "Column" prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource;
namespace WelmeLio.Core.DynamicTable.Extensions
{
    public static class ColumnCollectionExtensions
    {
        public static IEnumerable<string> GetColumnNames(this IColumnCollection colDest)
        {
            return colDest.Select(column => column.Name);
        }
        public static void GiveEmptyColumNames(this Table tableTarget)
        {
            GiveEmptyColumNames(tableTarget.Columns);
        }
        public static void GiveEmptyColumNames(this ColumnCollection columnCollection)
        {
            try
            {
                columnCollection.BeginEdit();

                for (int i = 0; i < columnCollection.Count; i++)
                {
                    Column column = columnCollection[i];
                    if (String.IsNullOrWhiteSpace(column.Name))
                    {
                        column.Name = columnCollection.MakeNewName("Column");
                    }
                }
            }
            finally
            {
                // Runs in finally so EndEdit always follows BeginEdit, even if naming a column
                // throws.
                columnCollection.EndEdit();
            }
        }
    }
}
