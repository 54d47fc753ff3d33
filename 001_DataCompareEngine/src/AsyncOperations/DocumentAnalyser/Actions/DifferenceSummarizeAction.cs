/*
 * Summarises how two compared documents differ. Columns that differ on either side each add a
 * whole column of cells, one per compared row, while columns that match are collected as
 * left-to-right pairs. Rows that differ then add one cell per pair, and in rows that match each
 * pair is compared value by value to count single differing cells. Every stage checks the running
 * flag and returns null when cancelled.
 */
using System;
using System.Collections.Generic;

using DataCompare.Engine.AsyncOperations.DocumentAnalyser.Actions.Model;
using DataCompare.Engine.AsyncOperations.DocumentAnalyser.Interface;
using DataCompare.Engine.Document.Compare;

namespace DataCompare.Engine.AsyncOperations.DocumentAnalyser.Actions
{
    public class DifferenceSummarizeAction : IAnalysisAction<DifferenceSummary>
    {
        private readonly DocumentCompare _documentCompare;


        public DifferenceSummarizeAction(DocumentCompare documentCompare)
        {
            _documentCompare = documentCompare;
        }


        public DifferenceSummary Execute(Func<bool> funcRunning)
        {
            DifferenceSummary differenceSummary = new DifferenceSummary();
            // Maps a left column ID to its matching right column ID; only columns without
            // differences enter it.
            Dictionary<uint, uint> columnPairs = new Dictionary<uint, uint>();

            if (!funcRunning.Invoke())
                return null;

            // Set up
            differenceSummary.ColumnCount = 0;
            differenceSummary.ColumnCellCount = 0;
            differenceSummary.RowCount = 0;
            differenceSummary.RowCellCount = 0;
            differenceSummary.CellCount = 0;

            // Columns
            foreach (ColumnCompare columnCompare in _documentCompare.ColumnsLeft)
            {
                if (columnCompare.HasDifference())
                {
                    differenceSummary.ColumnCount++;
                    differenceSummary.ColumnCellCount += _documentCompare.RowsCompare.Count;
                }
                else
                {
                    // Keyed by the left ID in both loops, so a pair found from the left and again
                    // from the right is stored once, and RowCellCount below counts it once.
                    columnPairs[columnCompare.ColumnViewID] = columnCompare.ColumnMappedID;
                }
            }

            if (!funcRunning.Invoke())
                return null;

            foreach (ColumnCompare columnCompare in _documentCompare.ColumnsRight)
            {
                if (columnCompare.HasDifference())
                {
                    differenceSummary.ColumnCount++;
                    differenceSummary.ColumnCellCount += _documentCompare.RowsCompare.Count;
                }
                else
                {
                    columnPairs[columnCompare.ColumnMappedID] = columnCompare.ColumnViewID;
                }
            }

            if (!funcRunning.Invoke())
                return null;

            // Rows
            foreach (RowCompare rowCompare in _documentCompare.RowsCompare)
            {
                if (rowCompare.HasDifference())
                {
                    differenceSummary.RowCount++;
                    // A differing row counts only the matched columns, since cells in differing
                    // columns were already counted once per row above; with 2 matched pairs, 3
                    // differing rows add 6.
                    differenceSummary.RowCellCount += columnPairs.Count;
                }
                else
                {
                    foreach (KeyValuePair<uint, uint> columnPair in columnPairs)
                    {
                        if (IsDifferent(rowCompare, columnPair))
                            differenceSummary.CellCount++;
                    }
                }

                if (!funcRunning.Invoke())
                    return null;
            }

            if (!funcRunning.Invoke())
                return null;

            return differenceSummary;
        }


        /// <summary>
        /// Reads the left value with the pair's key and the right value with its value, and treats
        /// any non-zero result from the document's comparer as a difference.
        /// </summary>
        private bool IsDifferent(RowCompare rowCompare, KeyValuePair<uint, uint> valuePair)
        {
            string left;
            string right;

            left = _documentCompare.GetValue(true, rowCompare, valuePair.Key);
            right = _documentCompare.GetValue(false, rowCompare, valuePair.Value);

            return _documentCompare.Comparer.Compare(left, right) != 0;
        }
    }
}
