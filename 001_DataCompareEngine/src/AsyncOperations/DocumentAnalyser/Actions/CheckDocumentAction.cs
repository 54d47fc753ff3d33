/*
 * Builds a summary of one view's cells: how many there are, how many are empty, and how many
 * contain any of the configured delimiter characters. It walks the view column by column, treating
 * column headers as cells whose value is the column name, and stops early when the running check
 * turns false.
 */
using System;

using DataCompare.Engine.AsyncOperations.DocumentAnalyser.Actions.Model;
using DataCompare.Engine.AsyncOperations.DocumentAnalyser.Actions.Shared;
using DataCompare.Engine.AsyncOperations.DocumentAnalyser.Interface;

using WelmeLio.Core.TextTable.Shared;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;

namespace DataCompare.Engine.AsyncOperations.DocumentAnalyser.Actions
{
    public class CheckDocumentAction : CellIterationAction, IAnalysisAction<DocumentSummary>
    {
        private readonly View _cellSource;

        private readonly DelimeterSet _delimiters;
        private readonly char[] _delimiterChars;


        public CheckDocumentAction(View cellSource, DelimeterSet delimiters)
            : base(new CellColumnIterator(new CellRect(cellSource)))
        {
            _cellSource = cellSource;
            _delimiters = delimiters;
            _delimiterChars = _delimiters?.Delimeters;
        }

        public DocumentSummary Execute(Func<bool> funcRunning)
        {
            DocumentSummary documentSummary = new DocumentSummary();

            // Returns null rather than a partial summary whenever the run is cancelled, whether
            // before the walk or during it, as checked again after the loop.
            if (!funcRunning.Invoke())
                return null;

            documentSummary.CellCount = 0;

            documentSummary.CellCountEmpty = 0;
            documentSummary.CellCountDelimiters = 0;

            Iterator.MoveFirst();
            while (funcRunning.Invoke() && Iterator.IsValid())
            {
                string strValue = GetValue(Iterator.Position);

                documentSummary.CellCount++;

                // Empty cells are never checked for delimiters, and with no delimiter set none are
                // counted; for example cells "", "a,b" and "c" with a comma delimiter give 3
                // cells, 1 empty, 1 delimited.
                if (string.IsNullOrEmpty(strValue))
                    documentSummary.CellCountEmpty++;
                else if (_delimiters != null && strValue.IndexOfAny(_delimiterChars) != -1)
                    documentSummary.CellCountDelimiters++;

                Iterator.MoveNext();
            }

            if (!funcRunning.Invoke())
                return null;

            return documentSummary;
        }


        private string GetValue(ICell cell)
        {
            if (cell.IsColumnHead)
                return _cellSource.Columns[cell.Column].Name;
            else
                return _cellSource[cell.Row, cell.Column];
        }
    }
}
