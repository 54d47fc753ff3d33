/*
 * Extension methods that edit a View or IReportSource in place, the way spreadsheet commands do.
 * They paste a CellBlock or the records of a CSV reader at a position, and they blank, set, fill,
 * duplicate and shift cell ranges. They also turn a row into column names and back, insert and
 * delete rows and columns, split and merge column text, remove empty or duplicate rows, and render
 * the view as pipe-separated text. The range methods skip any cell whose column has ReadOnly set
 * to true, treating a null flag as writable. Column-structure changes are wrapped in
 * BeginEdit/EndEdit on the source's column collection inside try/finally, so EndEdit runs even
 * when an edit throws.
 */
using System;
using System.Collections.Generic;
using System.Text;
using WelmeLio.Core.DynamicTable.CellOperation;
using WelmeLio.Core.DynamicTable.DataOperation.Input;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource;
using WelmeLio.Core.DynamicTable.ReportSource.RowManipulation;
using WelmeLio.Core.DynamicTable.ReportSource.Views;
namespace WelmeLio.Core.DynamicTable.Extensions {
    public static class ViewExtensions {
        #region C-ABE
        /// <summary>
        /// Pastes the CellBlock into the view with its top-left cell at cellOffset. Rows past the
        /// end are appended. Rows inside the view are overwritten when bOverwrite is true;
        /// otherwise a fresh row is inserted at that index and the existing rows are pushed down.
        /// Each source value is converted to the column type when TryConvertType succeeds and is
        /// stored as its ToString text otherwise.
        /// </summary>
        public static void RangeInsert( this View       rsTarget,
                                        ICell cellOffset,
                                        CellBlock       dcSource,
                                        bool            bOverwrite,
                                        bool            emptyTransparent) {
            // An empty offset is replaced so the rectangle and the source index arithmetic below
            // both start from the first row and column.
            if(cellOffset.IsEmpty) { cellOffset = new Cell(0, 0); }
            // The rectangle is sized from the source block and placed at the offset, then adjusted
            // by ClipWidthTo against the view before the empty check decides whether anything is
            // pasted.
            CellRect    crTarget    = new CellRect(cellOffset, dcSource);
            crTarget.ClipWidthTo(rsTarget);
            if(!crTarget.IsEmpty()){
                                    Row             rowTarget;
                                    Column          colTarget;
                                    object          objSource, objTarget;
                                    
                for(int intRowTarget = crTarget.TopRow;
                        intRowTarget <= crTarget.BottomRow;
                        intRowTarget++) {
                    // Once the target row index passes the last existing row, rows are appended
                    // rather than indexed, so a paste near the bottom grows the view. Example with
                    // bOverwrite true: a 3-row block at row 4 of a 5-row view overwrites row 4 and
                    // appends two rows for indexes 5 and 6.
                    if(intRowTarget > rsTarget.Rows.Count - 1) {
                        rowTarget       = rsTarget.Rows.AddNew();
                    } else {
                        // In insert mode each InsertNew grows the row count by one. So once a
                        // paste starts inside the view, every later row of that paste is also
                        // inserted rather than appended.
                        rowTarget       = 
                            bOverwrite
                                ? rsTarget.Rows[intRowTarget]
                                : rsTarget.Rows.InsertNew(intRowTarget);
                    }
                    // The extra bound against Columns.Count stops at the view's last column even
                    // if the rectangle reaches further right.
                    for(int intColumnTarget = crTarget.LeftColumn;
                            intColumnTarget <= crTarget.RightColumn
                                && intColumnTarget < rsTarget.Columns.Count;
                            intColumnTarget++) {
                        colTarget          = rsTarget.Columns[intColumnTarget];
                        // A read-only column keeps its value; the source cell meant for it is
                        // dropped, not moved to the next column.
                        if(colTarget.ReadOnly.GetValueOrDefault(false)) { continue; }  
                        // Source coordinates are the target coordinates minus the offset. Example:
                        // offset (2,1) and target cell (3,4) read source cell (1,3).
                        objSource       = 
                            dcSource[   intRowTarget - cellOffset.Row,
                                        intColumnTarget - cellOffset.Column];
                        // An empty source value either clears the target cell or, when
                        // emptyTransparent is set, leaves the existing value, so blanks in the
                        // pasted block act as holes.
                        if(objSource.IsEmpty()) {
                            if(!emptyTransparent) {
                                rsTarget[rowTarget, colTarget] = null;
                            }
                        } else {
                            // A value that cannot be converted to the column's type is still
                            // written, as its string form.
                            if(colTarget.TryConvertType(objSource, out objTarget)) {
                                rsTarget[rowTarget, colTarget]     = objTarget;
                            } else {
                                rsTarget[rowTarget, colTarget]     = objSource.ToString();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads records from the CSV reader and writes them into consecutive rows starting at
        /// intRowPosition. enumMappings gives the target column index for each CSV field index; a
        /// negative entry drops that field. Row placement follows the same append, overwrite or
        /// insert rule as RangeInsert, moving down one row per record.
        /// </summary>
        public static void ReaderInsert(this View               rsTarget,
                                        int                     intRowPosition,
                                                                                     CSVReader               csvReader,
                                        IEnumerable<int>        enumMappings,
                                        bool                    bOverwrite) {
            List<int>           lstMapping;
            // Negative start positions clamp to 0, so the paste begins at the top instead of
            // indexing before the first row.
            intRowPosition      = Math.Max(0, intRowPosition);
            if(enumMappings != null) {
                lstMapping  = new List<int>(enumMappings);
            } else {
                lstMapping  = new List<int>();
                for(int i = 0; i < rsTarget.Columns.Count; i++) {
                    lstMapping.Add(i);
                }
            }
            // The header step runs once before any FetchNext call and is given a text column
            // template named "Paste Column".
            csvReader.FetchHeader(
                Column.CreateTemplate("Paste Column", Column.StorageType.Text));
            List<string>    lstValues   = null;
            int             intRow;
            Row             rowTarget;
            Column          colTarget;
            object          objSource, objTarget;
                                    
            // Each non-null list returned by FetchNext is one record; null ends the paste.
            for(   lstValues = csvReader.FetchNext();
                    lstValues != null;
                    lstValues = csvReader.FetchNext()) {
                if(intRowPosition
                        > rsTarget.Rows.Count - 1) {
                    rowTarget       = 
                            rsTarget.Rows.AddNew();
                } else {
                    rowTarget       = 
                            bOverwrite
                                ? rsTarget.Rows[intRowPosition]
                                : rsTarget.Rows
                                          .InsertNew(intRowPosition);
                }
                // Fields beyond the mapping, and mappings beyond the record's field count, are
                // ignored, so a short record leaves the remaining mapped columns untouched.
                for(int j = 0;
                        j < lstMapping.Count
                            && j < lstValues.Count;
                        j++) {
                    // intRow holds a column index taken from the mapping, not a row index.
                    intRow = lstMapping[j];
                    if(intRow >= 0) {
                        colTarget     =
                            rsTarget.Columns[intRow];
                        if(colTarget.ReadOnly.GetValueOrDefault(false)) { continue; }          
                        objSource   = lstValues[j];
                        // The field is stored converted when possible, otherwise as the raw
                        // string; empty fields are not special-cased and there is no transparency
                        // option here.
                        if(colTarget.TryConvertType(objSource, out objTarget)) {
                            rowTarget[colTarget] = objTarget;
                        }else{
                            rowTarget[colTarget] = objSource;
                        }
                    }
                }
                // The position advances once per record, including records whose fields were all
                // dropped or hit read-only columns.
                intRowPosition++;
            }
        }
                
        /// <summary>
        /// Sets every cell enumerated by the range to null, skipping cells in read-only columns. It
        /// works on any IReportSource, since it uses only Columns and the row/column indexer.
        /// </summary>
        public static void RangeBlank(  this IReportSource              rsTarget,
                                        IStoreEnumerator            crRange) {
            foreach(Cell cell in crRange.Cells()) {
                                    if(rsTarget.Columns[cell.Column].ReadOnly.GetValueOrDefault(false)) { continue; }
                rsTarget[cell.Row, cell.Column] = null;
            }
        }
        
        /// <summary>
        /// Writes the same value into every cell the range enumerates, through SetValue rather than
        /// the indexer. With emptyTransparent set and an empty value, the test below fails for
        /// every cell, so nothing is written.
        /// </summary>
        public static void RangeSetValue(   this IReportSource          rsTarget,
                                            IStoreEnumerator        crRange,
                                            object                  objValue,
                                            bool                    emptyTransparent) {
            foreach(Cell cell in crRange.Cells()) {
                                    if(rsTarget.Columns[cell.Column].ReadOnly.GetValueOrDefault(false)) { continue; }
                if(!emptyTransparent || !objValue.IsEmpty()) {
                    rsTarget.SetValue(cell.Row, cell.Column, objValue);
                }
            }
        }
                                
        /// <summary>
        /// Writes one row of values across the whole rectangle: column c takes aobjValue[c -
        /// LeftColumn], and the same array is repeated down every row. Example: a rectangle over
        /// columns 2 to 4 puts aobjValue[0], [1] and [2] into columns 2, 3 and 4 of each of its
        /// rows. The array therefore needs an entry for each writable column position.
        /// </summary>
        public static void RangeSetValues(  this IReportSource      rsTarget,
                                            CellRect                crRange,
                                            object[]                aobjValue,
                                            bool                    emptyTransparent) {
            object      objValue = null;
            for(int r = crRange.TopRow; r <= crRange.BottomRow; r++) {
                for(int c = crRange.LeftColumn; c <= crRange.RightColumn; c++) {
                                        if(rsTarget.Columns[c].ReadOnly.GetValueOrDefault(false)) { continue; }
                    objValue    = 
                        aobjValue[c - crRange.LeftColumn];
                    if(!emptyTransparent || !objValue.IsEmpty()) {
                        rsTarget[r, c]  = objValue;
                    }
                }
            }
        }
        
        /// <summary>
        /// Copies the rectangle's top row into every row below it within the rectangle. The top row
        /// is only read, so the order of writes does not matter, and a one-row rectangle changes
        /// nothing.
        /// </summary>
        public static void RangeFillDown(   this IReportSource      rsTarget,
                                            CellRect                crRange) {
            for(int r = crRange.TopRow + 1; r <= crRange.BottomRow; r++) {
                for(int c = crRange.LeftColumn; c <= crRange.RightColumn; c++) {
                                        if(rsTarget.Columns[c].ReadOnly.GetValueOrDefault(false)) { continue; }
                    rsTarget[r, c]  =
                        rsTarget[crRange.TopRow, c];
                }
            }
        }
        
        /// <summary>
        /// Mirror of RangeFillDown: the bottom row is the source, and the rows above it, walked
        /// upward, take its values.
        /// </summary>
        public static void RangeFillUp( this IReportSource      rsTarget,
                                        CellRect                crRange) {
            for(int r = crRange.BottomRow - 1; r >= crRange.TopRow; r--) {
                for(int c = crRange.LeftColumn; c <= crRange.RightColumn; c++) {
                                        if(rsTarget.Columns[c].ReadOnly.GetValueOrDefault(false)) { continue; }
                    rsTarget[r, c]  =
                        rsTarget[crRange.BottomRow, c];
                }
            }
        }
        
        /// <summary>
        /// Copies the rectangle's left column into each column to its right, row by row. The
        /// read-only test is on the destination column only, so a read-only left column still
        /// serves as the source.
        /// </summary>
        public static void RangeFillRight(  this IReportSource      rsTarget,
                                            CellRect                crRange) {
            int     r;
            for(int c = crRange.LeftColumn + 1; c <= crRange.RightColumn; c++) {
                for(r = crRange.TopRow; r <= crRange.BottomRow; r++) {
                                        if(rsTarget.Columns[c].ReadOnly.GetValueOrDefault(false)) { continue; }
                    rsTarget[r, c]  =
                        rsTarget[r, crRange.LeftColumn];
                }
            }
        }
        
        /// <summary>
        /// The rightmost column of the rectangle is the source; every column to its left takes its
        /// value in each rectangle row.
        /// </summary>
        public static void RangeFillLeft(   this IReportSource      rsTarget,
                                            CellRect                crRange) {
            int     r;
            for(int c = crRange.RightColumn - 1; c >= crRange.LeftColumn; c--) {
                for(r = crRange.TopRow; r <= crRange.BottomRow; r++) {
                                        if(rsTarget.Columns[c].ReadOnly.GetValueOrDefault(false)) { continue; }
                    rsTarget[r, c]  =
                        rsTarget[r, crRange.RightColumn];
                }
            }
        }
        #endregion
        
        #region CAB
        /// <summary>
        /// Fills the rectangle with the block of the same height directly above it: row r takes row
        /// r - Height. Where that index is negative, the cell is set to null. Example: with TopRow
        /// 1, BottomRow 3 and Height 3, rows 1 and 2 become null and row 3 takes row 0's value.
        /// </summary>
        public static void RangeDuplicateFromAbove( this IReportSource      rsTarget,
                                                    CellRect                crRange) {
            int     r;
            int     rOff;
            for(r = crRange.TopRow; r <= crRange.BottomRow; r++) {
                rOff            = r - crRange.Height;
                for(int c = crRange.LeftColumn; c <= crRange.RightColumn; c++) {
                    object          objSource;
                                            if(rsTarget.Columns[c].ReadOnly.GetValueOrDefault(false)) { continue; }
                    if(rOff >= 0) {
                        objSource                   = rsTarget[rOff, c];
                    } else {
                        objSource                   = null;
                    }
                    rsTarget[r, c]  = objSource;
                }
            }
        }
        
        /// <summary>
        /// Row r takes row r + Height in the same column. Where that row is past the last row, the
        /// cell becomes null, so near the bottom part of the rectangle is cleared.
        /// </summary>
        public static void RangeDuplicateFromBelow( this IReportSource      rsTarget,
                                                    CellRect                crRange) {
            int     r;
            int     rOff;
            for(r = crRange.BottomRow; r >= crRange.TopRow; r--) {
                rOff            = r + crRange.Height;
                for(int c = crRange.LeftColumn; c <= crRange.RightColumn; c++) {
                    object          objSource;
                                            if(rsTarget.Columns[c].ReadOnly.GetValueOrDefault(false)) { continue; }
                    if(rOff < rsTarget.Rows.Count) {
                        objSource                   = rsTarget[rOff, c];
                    } else {
                        objSource                   = null;
                    }
                    rsTarget[r, c]  = objSource;
                }
            }
        }
        
        /// <summary>
        /// Each column c takes column c - Width in the same row, or null when that index is
        /// negative. The source value is read before the read-only test, but a read-only target
        /// column is still left unchanged.
        /// </summary>
        public static void RangeDuplicateFromLeft(  this IReportSource      rsTarget,
                                                    CellRect                crRange) {
            int     c;
            int     cOff;
            for(c = crRange.RightColumn; c >= crRange.LeftColumn; c--) {
                cOff            = c - crRange.Width;
                for(int r = crRange.TopRow; r <= crRange.BottomRow; r++) {
                    object          objSource;
                    if(cOff >= 0) {
                        objSource                   = rsTarget[r, cOff];
                    } else {
                        objSource                   = null;
                    }
                    if(rsTarget.Columns[c].ReadOnly.GetValueOrDefault(false)) { continue; }
                    rsTarget[r, c]  = objSource;
                }
            }
        }
        
        /// <summary>
        /// Column c takes column c + Width in the same row, or null when that index is past the
        /// last column.
        /// </summary>
        public static void RangeDuplicateFromRight( this IReportSource      rsTarget,
                                                    CellRect                crRange) {
            int     c;
            int     cOff;
            for(c = crRange.LeftColumn; c <= crRange.RightColumn; c++) {
                cOff            = c + crRange.Width;
                for(int r = crRange.TopRow; r <= crRange.BottomRow; r++) {
                    object          objSource;
                    if(cOff < rsTarget.Columns.Count) {
                        objSource                   = rsTarget[r, cOff];
                    } else {
                        objSource                   = null;
                    }
                    if(rsTarget.Columns[c].ReadOnly.GetValueOrDefault(false)) { continue; }
                    rsTarget[r, c]  = objSource;
                }
            }
        }
        
        /// <summary>
        /// Copies the rectangle into the same-sized block above it: row r is written to row r -
        /// Height. Rows whose destination would be negative are skipped, so near the top only part
        /// of the block is copied. The source and destination share the column, so the read-only
        /// test covers both.
        /// </summary>
        public static void RangeDuplicateToAbove(   this IReportSource      rsTarget,
                                                    CellRect                crRange) {
            int     r;
            int     rOff;
            for(r = crRange.TopRow; r <= crRange.BottomRow; r++) {
                rOff            = r - crRange.Height;
                if(rOff >= 0) {
                    for(int c = crRange.LeftColumn; c <= crRange.RightColumn; c++) {
                        object          objSource;
                        if(rsTarget.Columns[c].ReadOnly.GetValueOrDefault(false)) { continue; }
                        objSource   = rsTarget[r, c];
                        rsTarget[rOff, c]   = objSource;
                    }
                }
            }
        }
        
        /// <summary>
        /// Row r is copied to row r + Height only where that row already exists; no rows are added,
        /// so near the bottom only part of the block is copied.
        /// </summary>
        public static void RangeDuplicateToBelow(   this IReportSource      rsTarget,
                                                    CellRect                crRange) {
            int     r;
            int     rOff;
            for(r = crRange.BottomRow; r >= crRange.TopRow; r--) {
                rOff            = r + crRange.Height;
                for(int c = crRange.LeftColumn; c <= crRange.RightColumn; c++) {
                    if(rOff < rsTarget.Rows.Count) {
                        object          objSource;
                        if(rsTarget.Columns[c].ReadOnly.GetValueOrDefault(false)) { continue; }
                        objSource   = rsTarget[r, c];
                        rsTarget[rOff, c]   = objSource;
                    }
                }
            }
        }
        
        /// <summary>
        /// Column c is copied to column c - Width in every rectangle row; destinations before
        /// column 0 are skipped as whole columns.
        /// </summary>
        public static void RangeDuplicateToLeft(    this IReportSource      rsTarget,
                                                    CellRect                crRange) {
            int     c;
            int     cOff;
            for(c = crRange.RightColumn; c >= crRange.LeftColumn; c--) {
                cOff            = c - crRange.Width;
                if(cOff >= 0) {
                    for(int r = crRange.TopRow; r <= crRange.BottomRow; r++) {
                        object          objSource   = rsTarget[r, c];
                        if(rsTarget.Columns[c].ReadOnly.GetValueOrDefault(false)) { continue; }
                        rsTarget[r, cOff]           = objSource;
                    }
                }
            }
        }
        
        /// <summary>
        /// Column c is copied to column c + Width in every rectangle row, and only when that column
        /// exists.
        /// </summary>
        public static void RangeDuplicateToRight(   this IReportSource      rsTarget,
                                                    CellRect                crRange) {
            int     c;
            int     cOff;
            for(c = crRange.LeftColumn; c <= crRange.RightColumn; c++) {
                cOff            = c + crRange.Width;
                if(cOff < rsTarget.Columns.Count) {
                    for(int r = crRange.TopRow; r <= crRange.BottomRow; r++) {
                        object          objSource   = rsTarget[r, c];
                        if(rsTarget.Columns[c].ReadOnly.GetValueOrDefault(false)) { continue; }
                        rsTarget[r, cOff]           = objSource;
                    }
                }
            }
        }
        #endregion
        
        #region CAB
        /// <summary>
        /// Moves each rectangle column's values down by intAmount within the rectangle. The values
        /// pushed past BottomRow are lost, or wrapped to the top when bRotate is set; without
        /// rotation the vacated top cells become null. Read-only columns are skipped whole. An
        /// intAmount between 0 and the rectangle height keeps every read and write inside the
        /// rectangle.
        /// </summary>
        public static void RangeShiftDown(  this IReportSource      rsTarget,
                                            CellRect                crRange,
                                            bool                    bRotate,
                                            int                     intAmount) {
            int             r;
            int             i;
            int             c;
            object[]        aobjValues = null;
            
            if(bRotate) {
                // The rotation buffer holds the intAmount values that fall off the bottom edge; it
                // is refilled for each column before any of them is overwritten.
                aobjValues = new object[intAmount];
            }
            for(c = crRange.LeftColumn; c <= crRange.RightColumn; c++) {
                if(rsTarget.Columns[c].ReadOnly.GetValueOrDefault(false)) { continue; }
                if(aobjValues != null) {
                    for(i = 0; i < intAmount; i++) {
                        // aobjValues[i] holds the value i rows above the bottom, so index 0 is the
                        // bottom cell.
                        aobjValues[i]   = rsTarget[(crRange.BottomRow - i), c];
                    }
                }
                // The walk is bottom-up so each source row r - intAmount is read before the shift
                // overwrites it.
                for(r = crRange.BottomRow; r >= (crRange.TopRow + intAmount); r--) {
                    rsTarget[r, c]      = rsTarget[(r - intAmount), c];
                }
                // Fills the top intAmount cells: aobjValues[i] goes to row TopRow + intAmount - i
                // - 1. Example: with A B C D E in rows 0-4, intAmount 2 and rotation, D and E are
                // captured, A B C move to rows 2-4, then D lands in row 0 and E in row 1, giving D
                // E A B C.
                for(i = intAmount - 1; i >= 0; i--) {
                    rsTarget[(crRange.TopRow + (intAmount - i - 1)), c] = 
                        aobjValues == null ? null : aobjValues[i];
                }
            }
        }
        
        /// <summary>
        /// Mirror of RangeShiftDown: values move up by intAmount. The top intAmount values are
        /// buffered when rotating and written back, in order, into the bottom cells; otherwise
        /// those cells become null.
        /// </summary>
        public static void RangeShiftUp(    this IReportSource      rsTarget,
                                            CellRect                crRange,
                                            bool                    bRotate,
                                            int                     intAmount) {
            int             r;
            int             i;
            int             c;
            object[]        aobjValues = null;
            
            if(bRotate) {
                aobjValues = new object[intAmount];
            }
            for(c = crRange.LeftColumn; c <= crRange.RightColumn; c++) {
                if(rsTarget.Columns[c].ReadOnly.GetValueOrDefault(false)) { continue; }
                if(aobjValues != null) {
                    for(i = 0; i < intAmount; i++) {
                        // aobjValues[i] holds the value i rows below the top of the rectangle.
                        aobjValues[i]   = rsTarget[(crRange.TopRow + i), c];
                    }
                }
                // The walk is top-down so each row r + intAmount is read before it is overwritten.
                for(r = crRange.TopRow; r <= (crRange.BottomRow - intAmount); r++) {
                    rsTarget[r, c]      = rsTarget[(r + intAmount), c];
                }
                // aobjValues[i] goes to row BottomRow - intAmount + 1 + i. Example: A B C D E with
                // intAmount 2 and rotation captures A and B, moves C D E to rows 0-2, then fills
                // rows 3 and 4 with A and B, giving C D E A B.
                for(i = 0; i < intAmount; i++) {
                    rsTarget[(crRange.BottomRow - (intAmount - i - 1)), c] = 
                        aobjValues == null ? null : aobjValues[i];
                }
            }
        }
        
        /// <summary>
        /// Shifts each rectangle row right by intAmount columns, optionally wrapping the values
        /// that fall off the right edge into the leftmost columns. The read-only test is per
        /// destination cell, so a read-only column keeps its value while the other columns still
        /// shift.
        /// </summary>
        public static void RangeShiftRight( this IReportSource      rsTarget,
                                            CellRect                crRange,
                                            bool                    bRotate,
                                            int                     intAmount) {
            int             r;
            int             i;
            int             c;
            object[]        aobjValues = null;
            
            if(bRotate) {
                aobjValues = new object[intAmount];
            }
            for(r = crRange.TopRow; r <= crRange.BottomRow; r++) {
                if(aobjValues != null) {
                    for(i = 0; i < intAmount; i++) {
                        // The values are captured for every row before the shift, including values
                        // in read-only columns.
                        aobjValues[i]   = rsTarget[r, (crRange.RightColumn - i)];
                    }
                }
                // The walk is right-to-left so each source column c - intAmount is read before it
                // is overwritten.
                for(c = crRange.RightColumn; c >= (crRange.LeftColumn + intAmount); c--) {
                    if(rsTarget.Columns[c].ReadOnly.GetValueOrDefault(false)) { continue; }
                    rsTarget[r, c]      = rsTarget[r, (c - intAmount)];
                }
                // Column LeftColumn + intAmount - i - 1 receives aobjValues[i]. Example: W X Y Z
                // in columns 0-3 with intAmount 1 and rotation captures Z, shifts to _ W X Y, then
                // puts Z in column 0, giving Z W X Y.
                for(i = 0; i < intAmount; i++) {
                    c   = crRange.LeftColumn + (intAmount - i - 1);
                    if(rsTarget.Columns[c].ReadOnly.GetValueOrDefault(false)) { continue; }
                    rsTarget[r, c]                      =
                        aobjValues == null ? null : aobjValues[i];
                }
            }
        }
        
        /// <summary>
        /// Mirror of RangeShiftRight: values move left by intAmount columns. The leftmost intAmount
        /// values wrap to the right end when rotating; otherwise those cells are set to null.
        /// </summary>
        public static void RangeShiftLeft(  this IReportSource      rsTarget,
                                            CellRect                crRange,
                                            bool                    bRotate,
                                            int                     intAmount) {
            int             r;
            int             i;
            int             c;
            object[]        aobjValues = null;
            
            if(bRotate) {
                aobjValues = new object[intAmount];
            }
            for(r = crRange.TopRow; r <= crRange.BottomRow; r++) {
                if(aobjValues != null) {
                    for(i = 0; i < intAmount; i++) {
                        aobjValues[i]   = rsTarget[r, (crRange.LeftColumn + i)];
                    }
                }
                for(c = crRange.LeftColumn; c <= crRange.RightColumn - intAmount; c++) {
                    if(rsTarget.Columns[c].ReadOnly.GetValueOrDefault(false)) { continue; }
                    rsTarget[r, c]      = rsTarget[r, (c + intAmount)];
                }
                for(i = 0; i < intAmount; i++) {
                    // aobjValues[i] lands in column RightColumn - intAmount + 1 + i, so the
                    // wrapped values keep their order. Example: W X Y Z in columns 0-3 with
                    // intAmount 1 and rotation gives X Y Z W.
                    c   = crRange.RightColumn - (intAmount - i - 1);
                    if(rsTarget.Columns[c].ReadOnly.GetValueOrDefault(false)) { continue; }
                    rsTarget[r, c]                      =
                        aobjValues == null ? null : aobjValues[i];
                }
            }
        }
        #endregion
        
        /// <summary>
        /// True only for a non-null source and 0 &lt;= intRow &lt; Rows.Count. Because this is an
        /// extension method, calling it on a null target returns false instead of throwing.
        /// </summary>
        public static bool RowInRange(  this IReportSource      rsTarget,
                                        int                     intRow) {
            if(rsTarget == null) { return false; }
            return  intRow >= 0
                    && intRow < rsTarget.Rows.Count;
        }
        
        /// <summary>
        /// Turns one row's displayed values into column names and then removes that row from the
        /// view. An index that fails the IsValidIndex check makes the call do nothing.
        /// </summary>
        public static void MakeRowHeader(   this View           rsTarget,
                                            int                 intRow) {
            if(!rsTarget.Source
                        .Rows.IsValidIndex(intRow)) { return; }
            Column              colColumn;
            String              strCaption;
            ColumnCollection    ccColumns   =
                rsTarget.Source.Columns;
                
            try{
                ccColumns.BeginEdit();

                for(int i = 0; i < ccColumns.Count; i++) {
                    // Every column first gets a placeholder name built from its index, e.g. index
                    // 3 gives "_#TMP:0003#_". When the second loop runs, no column still carries
                    // an old name that a new caption could match.
                    ccColumns[i].Name           = string.Format("_#TMP:{0:0000}#_", i);
                }                           
                for(int i = 0; i < ccColumns.Count; i++) {
                    colColumn       = ccColumns[i];
                    
                    // The caption is the cell's display text for this column, passed through
                    // Column.CleanName before it becomes the name.
                    strCaption      =
                        colColumn.FormatValueForDisplay(
                            rsTarget.Rows[intRow][colColumn]);
                    strCaption      =
                        Column.CleanName(
                            strCaption, 0);
                    colColumn.Name     = strCaption;
                    
                }
            }finally{
                ccColumns.EndEdit();
            }
            // The row is removed only after EndEdit; if the renaming throws, the exception skips
            // this line and the row stays.
            rsTarget.Rows.RemoveAt(intRow);
        }
        
        /// <summary>
        /// Works the other way from MakeRowHeader: it copies each column's current name into a new
        /// row, renames the columns to numbered defaults, and inserts that row at the top of the
        /// view.
        /// </summary>
        public static void MakeHeaderRow(  this View   rsTarget) {
            Column              colColumn;
            
            Row                 rsRow   =
                rsTarget.Source.CreateRow();

            try{
                rsTarget.Source.Columns
                        .BeginEdit();
            
                for(int i = 0; i < rsTarget.Source.Columns.Count; i++) {
                    colColumn       = rsTarget.Source.Columns[i];
                    // The old name is stored before the rename, so the new row holds the names as
                    // they were on entry.
                    rsRow[colColumn]    = colColumn.Name;
                    // Two-digit numbering from 1: index 0 gives "Column 01", index 11 gives
                    // "Column 12", and index 99 gives "Column 100".
                    colColumn.Name       =
                        string.Format("Column {0:00}", i + 1);
                }
            }finally{
                rsTarget.Source.Columns
                        .EndEdit();
            }
            // The header row is inserted after EndEdit, at position 0 of the view.
            rsTarget.Rows.Insert(0, rsRow);
        }
        #region CAB
        /// <summary>
        /// Removes one view row; an index that fails IsValidIndex is ignored.
        /// </summary>
        public static void RowDelete(   this View               rsTarget,
                                        int                     intRow) {
            if(!rsTarget.Source
                        .Rows.IsValidIndex(intRow)) { return; }
            rsTarget.Rows.RemoveAt(intRow);
        }
        
        /// <summary>
        /// The covered rows are gathered into a list, so the range's enumeration finishes before
        /// RemoveBlock removes any of them in one call.
        /// </summary>
        public static void RowsDelete(  this View               rsTarget,
                                        IStoreEnumerator        crRange) {
            List<Row>       lstRows =
                new List<Row>(crRange.CellRows());
            rsTarget.Rows.RemoveBlock(lstRows);
        }
        
        /// <summary>
        /// Inserts a copy of every CellBlock row into the view from intRowOffset, in source order.
        /// Each new row comes from Source.CreateRow and receives the source row's values by
        /// position. No read-only check is made here.
        /// </summary>
        public static void RowsInsert(  this View               rsTarget,
                                        int                     intRowOffset,
                                        CellBlock               dcSource) {
            Row         rsSource;
            Row         rowTarget;
            // One buffer sized to the block's column count is passed to every GetValues call.
            object[]    aobjValues  = new object[dcSource.Columns.Count];
            for(int intRowSource = 0;
                    intRowSource < dcSource.Rows.Count;
                    intRowSource++) {
                rsSource            = dcSource.Rows[intRowSource];
                rowTarget           = rsTarget.Source.CreateRow();
                rowTarget.SetValues(rsSource.GetValues(aobjValues));
                // The offset advances after each insert, so the rows land one after another in
                // source order rather than reversed.
                rsTarget.Rows.Insert(intRowOffset++, rowTarget);
            }
        }
        
        /// <summary>
        /// Appends intCount empty rows created by the Source; a count of zero or less adds nothing.
        /// </summary>
        public static void RowsInsertBlank( this View           rsTarget,
                                            int                 intCount) {
            Row         rowTarget;

            for(int i = 0; i < intCount; i++) {
                rowTarget           = rsTarget.Source.CreateRow();
                rsTarget.Rows.Add(rowTarget);
            }
        }
        
        /// <summary>
        /// Inserts intCount empty rows at the same index each time, so earlier blanks are pushed
        /// down and all of them end up together starting at intPosition.
        /// </summary>
        public static void RowsInsertBlank( this View           rsTarget,
                                            int                 intPosition,
                                            int                 intCount) {
            Row         rowTarget;

            for(int i = 0; i < intCount; i++) {
                rowTarget           = rsTarget.Source.CreateRow();
                rsTarget.Rows.Insert(intPosition, rowTarget);
            }
        }

        /// <summary>
        /// Appends intCount rows and fills every view column of each with Column.RandomValue. Each
        /// row is added to the view before its cells are set.
        /// </summary>
        public static void RowsInsertRandom(   
                                            this View           rsTarget,
                                            int                 intCount) {
            Row                 rowTarget;
            Column              colTarget;
            // One generator serves every cell of every row, seeded from the clock ticks cast to
            // int.
            Random              rndSource   = new Random((int)DateTime.Now.Ticks);
            
            
            for(int r = 0; r < intCount; r++) {
                rowTarget           = rsTarget.Source.CreateRow();
                rsTarget.Rows.Add(rowTarget);
                for(int c = 0; c < rsTarget.Columns.Count; c++) {
                    colTarget                       = rsTarget.Columns[c];
                    rsTarget[rowTarget, colTarget]  = colTarget.RandomValue(rndSource);
                }
            }
        }
        
        /// <summary>
        /// With intIndex -1 the column is appended through AddNextName; otherwise it is inserted at
        /// intIndex through InsertNextName, both based on "New Column". The finally block runs
        /// EndEdit before the new column reaches the caller.
        /// </summary>
        public static Column ColumnAdd( this View               rsTarget,
                                        int                     intIndex) {
            try{
                rsTarget.Source.Columns.BeginEdit();
                if(intIndex == -1) {
                    return 
                        rsTarget.Source
                                .Columns.AddNextName("New Column");
                } else {
                    return 
                        rsTarget.Source
                                .Columns.InsertNextName(intIndex, "New Column");
                }
            }finally{
                rsTarget.Source.Columns.EndEdit();
            }
        }
        
        /// <summary>
        /// Inserts each CellBlock column at consecutive positions from intColumnOffset and copies
        /// that column's values down the rows. InsertNextName receives the source column's name and
        /// the column itself, and the same new column is also inserted into the View's own column
        /// list at that offset.
        /// </summary>
        public static void ColumnsInsert(   this View               rsTarget,
                                            int                     intColumnOffset,
                                            CellBlock               dcSource) {
            Column      colSource;
            Column      colTarget;
            try{
                rsTarget.Source.Columns.BeginEdit();
                for(int intColumnTmp = 0;
                        intColumnTmp < dcSource.Columns.Count;
                        intColumnTmp++) {
                    colSource               = dcSource.Columns[intColumnTmp];
                    colTarget               = rsTarget.Source
                                                      .Columns.InsertNextName(intColumnOffset,
                                                                              colSource.Name,
                                                                              colSource);
                    rsTarget.Columns.Insert(intColumnOffset, colTarget);
                    // The offset moves one place per copied column, so the block's columns keep
                    // their order.
                    intColumnOffset++;
                    for(int intRowTmp = 0;
                            intRowTmp < dcSource.Rows.Count;
                            intRowTmp++) {
                        // Rows are appended while the block is taller than the view, so every
                        // source row has a target row.
                        if(intRowTmp > rsTarget.Rows.Count - 1) {
                            rsTarget.Rows.AddNew();
                        }
                        rsTarget[intRowTmp, colTarget]
                                                    = dcSource[intRowTmp, colSource];
                    }
                }
            }finally{
                rsTarget.Source.Columns.EndEdit();
            }
        }
        
        /// <summary>
        /// Removes each non-read-only column the range covers, first its cells for all Source rows
        /// and then the column itself. Read-only columns in the range stay.
        /// </summary>
        public static void ColumnsDelete(   this View               rsTarget,
                                            IStoreEnumerator        crRange) {
            try{
                rsTarget.Source.Columns.BeginEdit();
                foreach(Column column in crRange.CellColumns()) {
                    if(!column.ReadOnly.GetValueOrDefault(false)) {
                        rsTarget.Source.Cells
                                .Remove(column, rsTarget.Source.Rows);
                        rsTarget.Source.Columns.Remove(column);
                    }
                }
            }finally{
                rsTarget.Source.Columns.EndEdit();
            }
            // Once the edit closes, a source left with zero columns also has all its rows cleared.
            if(rsTarget.Source.Columns.Count == 0) {
                rsTarget.Source.Rows.Clear();
            }
        }

        /// <summary>
        /// Single-column form of ColumnsDelete, looking the column up by view index. A read-only
        /// column is left in place, but the zero-column row clearing below still runs.
        /// </summary>
        public static void ColumnDelete(    this View               rsTarget,
                                            int                     intIndex) {
            Column          colTarget   = rsTarget.Columns[intIndex];
            if(!colTarget.ReadOnly.GetValueOrDefault(false)) {
                try{
                    rsTarget.Source.Columns.BeginEdit();
                    rsTarget.Source.Cells
                            .Remove(colTarget, rsTarget.Source.Rows);
                    rsTarget.Source.Columns.Remove(colTarget);
                }finally{
                    rsTarget.Source.Columns.EndEdit();
                }
            }
            if(rsTarget.Source.Columns.Count == 0) {
                rsTarget.Source.Rows.Clear();
            }
        }
        
        /// <summary>
        /// Splits colSplit's display text in each row on strSeparator and writes the trimmed pieces
        /// as text into acolTarget in order. Null entries in acolTarget are first replaced by new
        /// columns placed after colSplit. The last target collects any leftover pieces, joined
        /// again with the separator. With bSkipEmpty, empty pieces neither take a target nor appear
        /// in the leftover text.
        /// </summary>
        public static void ColumnSplit( this View               rsTarget,
                                        Column                  colSplit,
                                        string                  strSeparator,
                                        bool                    bSkipEmpty,
                                        Column[]                acolTarget) {
            int             intColStart,
                            intCol,
                            intMax;
            // intMax is the index of the last target, reserved for the leftover text; the piece
            // loop fills only indexes 0 to intMax - 1.
            intMax                  = acolTarget.Length - 1;
            StringBuilder   sbRest  = new StringBuilder();
            string[]        astrFields  =
                new string[] { strSeparator };
            string[]        astrValues;
            string          strValue;
            char[]          achrTrim    =
                new char[] { ' ', '\t' };
            try{
                rsTarget.Source.Columns.BeginEdit();
                // intColStart is the insert position: each created column goes one place further
                // right, so new columns appear after colSplit in array order.
                intColStart             = rsTarget.Source.Columns.IndexOf(colSplit);
                for(int i = 0; i < acolTarget.Length; i++) {
                    if(acolTarget[i] == null) {
                        intColStart++;
                        acolTarget[i]   =
                            rsTarget.Source
                                    .Columns.InsertNextName(intColStart,
                                                            "New Split Column");
                    }
                }
            }finally{
                rsTarget.Source.Columns.EndEdit();
            }
            for(int intRowTmp = 0;
                    intRowTmp < rsTarget.Rows.Count;
                    intRowTmp++) {
                // StringSplitOptions.None keeps empty pieces, so bSkipEmpty alone decides whether
                // they count.
                astrValues          = 
                    rsTarget.GetFormatedValue(intRowTmp, colSplit).Split(
                                        astrFields, StringSplitOptions.None);
                // intColStart is reused here as the next target index. Example with three targets
                // and the text "a, b, c, d" split on ",": intMax is 2, so "a" and "b" go to
                // targets 0 and 1, the loop stops at piece 2, and "c,d" is written to target 2.
                for(intCol = 0, intColStart = 0;
                        intCol < astrValues.Length
                            && intColStart < intMax;
                        intCol++) {
                    strValue            = astrValues[intCol].Trim(achrTrim);
                    if(string.IsNullOrEmpty(strValue) && bSkipEmpty) { continue; }
                    rsTarget.SetTextValue(intRowTmp, acolTarget[intColStart], strValue);
                    intColStart++;
                }
                // The leftover text is built only when pieces remain. A row with too few pieces
                // leaves the last target unwritten, and so does one whose pieces run out exactly.
                if(intCol < astrValues.Length) {
                    // The shared builder is cleared for each row.
                    sbRest.Length       = 0;
                    for(;intCol < astrValues.Length;
                            intCol++) {
                        strValue    = astrValues[intCol].Trim(achrTrim);
                        if(string.IsNullOrEmpty(strValue) && bSkipEmpty) { continue; }
                        if(sbRest.Length > 0) {
                            sbRest.Append(strSeparator);
                        }
                        sbRest.Append(strValue);
                    }
                    rsTarget.SetTextValue(intRowTmp, acolTarget[intMax], sbRest.ToString());
                }
            }
        }
        
        /// <summary>
        /// Joins, row by row, the trimmed display text of each non-empty source column into
        /// colTarget, with strSeparator between the pieces. A null colTarget creates a new column
        /// based on "New Merge Column"; a read-only colTarget makes the call return with no change.
        /// With bDeleteSource set, each source cell is cleared after it is read, and the source
        /// columns are removed at the end.
        /// </summary>
        public static void ColumnsMerge(    this View               rsTarget,
                                            Column[]                acolSource,
                                            bool                    bDeleteSource,
                                            string                  strSeparator,
                                            Column                  colTarget) {
            int             intCol;
            StringBuilder   sbBuild = new StringBuilder();
            string          strValue;
            char[]          achrTrim    = new char[] { ' ', '\t' };
            if(colTarget == null) {
                try{
                    rsTarget.Source.Columns.BeginEdit();
                    colTarget           =
                        rsTarget.Source.Columns.AddNextName("New Merge Column");
                }finally{
                    rsTarget.Source.Columns.EndEdit();
                }
            }else{
                if(colTarget.ReadOnly.GetValueOrDefault(false)) { return; }
            }
            for(int intRowTmp = 0;
                    intRowTmp < rsTarget.Rows.Count;
                    intRowTmp++) {
                // Clearing the builder in the loop initialiser gives each row a fresh string.
                // Example: sources holding "x ", an empty cell and "y" with separator "-" give
                // "x-y".
                for(intCol = 0, sbBuild.Length = 0;
                        intCol < acolSource.Length;
                        intCol++) {
                    if(!rsTarget.IsValueEmpty(intRowTmp, acolSource[intCol])) {
                        strValue    =
                            rsTarget.GetFormatedValue(intRowTmp, acolSource[intCol]).Trim(achrTrim);
                        if(sbBuild.Length > 0) {
                            sbBuild.Append(strSeparator);
                        }
                        sbBuild.Append(strValue);
                    }
                    // The source value is deleted only after it has been appended, so a column
                    // merged into itself is still read first.
                    if(bDeleteSource) {
                        rsTarget.DeleteValue(intRowTmp, acolSource[intCol]);
                    }
                }
                // A row whose sources are all empty receives an empty string.
                rsTarget.SetTextValue(intRowTmp, colTarget, sbBuild.ToString());
            }
            if(bDeleteSource) {
                try{
                    rsTarget.Source.Columns.BeginEdit();
                    for(intCol = 0, sbBuild.Length = 0;
                            intCol < acolSource.Length;
                            intCol++) {
                        // A source that is also the target is kept as a column and holds the
                        // merged text.
                        if(!object.Equals(acolSource[intCol], colTarget)) {
                            rsTarget.Source.Columns
                                            .Remove(acolSource[intCol]);
                        }
                    }
                }finally{
                    rsTarget.Source.Columns.EndEdit();
                }
            }
        }

        /// <summary>
        /// Collects the rows that the RowAccessor over acolSource reports as empty, removes them in
        /// one RemoveBlock call after the scan, and returns how many were collected.
        /// </summary>
        public static int RowsDeleteEmpty(  this View           rsTarget,
                                            Column[]            acolSource) {
            int                     intRowsDeleted  = 0;
            int                     intRow;
            RowAccessor             raAccessor      = new RowAccessor(acolSource, false);
            List<Row>               lstRowsDel      = new List<Row>();
            for(intRow = 0; intRow < rsTarget.Rows.Count; intRow++) {
                Row                 rsRow           = rsTarget.Rows[intRow];
                if(raAccessor.IsRowEmpty(rsRow)) {
                    lstRowsDel.Add(rsRow);
                    intRowsDeleted++;
                }
            }
            rsTarget.Rows.RemoveBlock(lstRowsDel);
            return intRowsDeleted;
        }
        
        /// <summary>
        /// Keeps the first row of each group that RowCompRef treats as equal over the accessor's
        /// columns and deletes the later ones. Example: if rows 0, 2 and 3 compare equal, row 0
        /// stays, rows 2 and 3 are removed, and 2 is returned.
        /// </summary>
        public static int RowsDeleteDuplicate(  this View           rsTarget,
                                                Column[]            acolSource) {
            int                     intRowsDeleted  = 0;
            int                     intRow;
            RowAccessor             raAccessor      = new RowAccessor(acolSource, false);
            HashSet<RowCompRef>     hashRows        = new HashSet<RowCompRef>();
            RowCompRef              rwCompRef;
            List<Row>               lstRowsDel      = new List<Row>();
            for(intRow = 0; intRow < rsTarget.Rows.Count; intRow++) {
                Row                 rsRow           = rsTarget.Rows[intRow];
                rwCompRef                           = new RowCompRef(raAccessor, rsRow);
                // A row whose comparison entry is already in the set is marked for removal; the
                // first occurrence is added to the set instead, so the earliest row always wins.
                if(hashRows.Contains(rwCompRef)) {
                    lstRowsDel.Add(rsRow);
                    intRowsDeleted++;
                }else{
                    hashRows.Add(rwCompRef);
                }
            }
            // The removal waits until the scan ends, so the row indexes used by the loop stay
            // stable.
            rsTarget.Rows.RemoveBlock(lstRowsDel);
            return intRowsDeleted;
        }
        
        /// <summary>
        /// Renders the view as text, one line per row with line breaks added only between rows,
        /// each cell's formatted value separated by "|". Example: two rows holding 1,2 and 3,4 give
        /// "1|2", a line break, then "3|4" with no trailing line break. A view with no rows returns
        /// an empty string.
        /// </summary>
        public static string CompileToString(   this View          rsTarget) {
            StringBuilder   sbBuild     = new StringBuilder();
            string          strValue;
            for(int intRowTmp = 0; intRowTmp < rsTarget.Rows.Count; intRowTmp++) {
                if(intRowTmp > 0) {
                    sbBuild.AppendLine();
                }
                for(int intColTmp = 0; intColTmp < rsTarget.Columns.Count; intColTmp++) {
                    strValue            = rsTarget.GetFormatedValue(intRowTmp, intColTmp);
                    if(intColTmp > 0) {
                        sbBuild.Append("|");
                    }
                    sbBuild.Append(strValue);
                }
            }
            return sbBuild.ToString();
        }
        #endregion
    }
}
