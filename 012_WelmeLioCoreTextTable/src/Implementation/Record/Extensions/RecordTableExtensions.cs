/*
 * Builds a record table from a text reader, writes one out through a text writer, and compares two
 * tables cell by cell. Columns are matched by position when copying and when comparing, so column
 * names only travel through the headers.
 */
using System;
using System.Linq;

using WelmeLio.Core.TextTable.TableReader.TabularParser;
using WelmeLio.Core.TextTable.TabularFormat;

namespace WelmeLio.Core.TextTable.Implementation.Record.Extensions
{
    public static class RecordTableExtensions
    {
        /// <summary>
        /// Creates one text column per reader header in header order, then reads until Read returns
        /// false. Each row is added to the table before it is filled from GetValues. A reader with
        /// no rows yields a table with columns only.
        /// </summary>
        public  static RecordTable FromReader(this TextDataReader  dataReader)
        {
            RecordTable tableNew = new RecordTable();

            for ( int intHeader = 0 ; intHeader < dataReader.Headers.Count ; intHeader++ )
            {
                tableNew.Columns.Add( dataReader.Headers[intHeader].Name );
            }

            while ( dataReader.Read() == true )
            {
                RecordRow rowNew = tableNew.CreateRow();
                
                tableNew.Rows.Add( rowNew );
                rowNew.SetValues(dataReader.GetValues());
            }
            
            return tableNew;
        }

        /// <summary>
        /// Calls the writer in a fixed order: OutputOpen, then the header block between ColumnsOpen
        /// and ColumnsClose, then for each row RowOpen, one CellOutput per column and RowClose, and
        /// last OutputClose. Cells are looked up through the column object, so values follow column
        /// order.
        /// </summary>
        public static void ToWriter(this RecordTable recordTable, TextDataWriter dataWriter)
        {
            dataWriter.OutputOpen();
            // Write headers in first row of content
            dataWriter.ColumnsOpen();
            for (int intColumn = 0 ; intColumn < recordTable.Columns.Count ; intColumn++ )
            {
                dataWriter.ColumnOutput( intColumn, recordTable.Columns[intColumn].Name);
            }
            dataWriter.ColumnsClose();

            // Write rows in subsequent lines of content.
            for (int iRow = 0 ; iRow < recordTable.Rows.Count; iRow++)
            {
                dataWriter.RowOpen(iRow);
                for (int iColumn = 0 ; iColumn <  recordTable.Columns.Count; iColumn++)
                {
                    dataWriter.CellOutput( iRow, iColumn, recordTable.Rows[iRow][recordTable.Columns[iColumn]]);
                }
                dataWriter.RowClose(iRow);
            }

            dataWriter.OutputClose();
        }

        /// <summary>
        /// Two nulls are equal and a single null is not. Otherwise the tables must have the same
        /// column and row counts and equal cells at each position under object.Equals. Column names
        /// and types are not compared.
        /// </summary>
        public static bool AreEqual(this RecordTable tableLeft, RecordTable tableRight)
        {
            if ( tableLeft == null && tableRight == null ) return true;
            if ( tableLeft == null || tableRight == null ) return false;

            if ( tableLeft.Columns.Count != tableRight.Columns.Count ) return false;
            if ( tableLeft.Rows.Count != tableRight.Rows.Count) return false;

            for(int iRow = 0 ; iRow < tableLeft.Rows.Count ; iRow++)
            {
                for ( int iColumn = 0 ; iColumn < tableLeft.Columns.Count ; iColumn++ )
                {
                    Object objLeft  = tableLeft.Rows[iRow][tableLeft.Columns[iColumn]];
                    Object objRight = tableRight.Rows[iRow][tableRight.Columns[iColumn]];

                    if ( object.Equals(objLeft, objRight) == false )
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
