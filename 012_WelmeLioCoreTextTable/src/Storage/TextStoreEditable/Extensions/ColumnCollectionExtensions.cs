/*
 * Extension helpers for column collections: index range checks, lists of column names and text
 * made from them, and automatic names for columns that have none. GiveEmptyColumNames makes its
 * changes inside a BeginEdit/EndEdit bracket on the collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions
{
  public static class ColumnCollectionExtensions
  {
    public static bool IsIndexInRange(this IColumnCollection columnCollection, int intIndex)
    {
      return (intIndex >= 0 && intIndex < columnCollection.Count);
    }

    public static bool IsIndexInRange(this IColumnViewCollection columnCollection, int intIndex)
    {
      return (intIndex >= 0 && intIndex < columnCollection.Count);
    }

		/// <summary>
		/// Returns a lazy sequence, so the names are read only when it is enumerated.
		/// </summary>
		public static IEnumerable<string> GetColumnNames( this IEnumerable<Column> colDest)
		{
			return colDest.Select( column => column.Name);
		}

		/// <summary>
		/// Skips null or whitespace names. Names "A", "" and "B" give "'A', 'B'", and an empty
		/// result means no column had a name.
		/// </summary>
		public static string MakeColumnsDescription( this IEnumerable<Column> colDest)
    {
      StringBuilder sbRet = new StringBuilder();
      foreach( Column column in colDest)
      {
        if(!string.IsNullOrWhiteSpace( column.Name))
        {
          if( sbRet.Length > 0)
          {
            sbRet.Append( ", ");
          }
          sbRet.Append( "'");
          sbRet.Append( column.Name);
          sbRet.Append( "'");
        }
      }
      return sbRet.ToString();
    }
    
    /// <summary>
    /// Renames every column of the table whose name is null or whitespace.
    /// </summary>
    public static void GiveEmptyColumNames( this Table tableTarget)
    {
      GiveEmptyColumNames( tableTarget.Columns);
    }

    public static void GiveEmptyColumNames( this ColumnCollection columnCollection)
    {
        // The finally block calls EndEdit even if renaming throws, so BeginEdit is always matched.
        try
        {
          columnCollection.BeginEdit();
          Column column;
          for( int index = 0; index < columnCollection.Count; index++)
          {
            column = columnCollection[index];
            if( string.IsNullOrWhiteSpace( column.Name))
            {
              // MakeNewName is asked for each unnamed column in turn, so names given earlier in
              // the loop are already in the collection.
              column.Name = columnCollection.MakeNewName("Column");
            }
          }
        }
        finally
        {
          columnCollection.EndEdit();
        }
    }
  }
}
