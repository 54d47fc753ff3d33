/*
 * Base for analysis actions that walk cells, storing the iterator given at construction for
 * subclasses to reset and advance.
 */
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;

namespace DataCompare.Engine.AsyncOperations.DocumentAnalyser.Actions.Shared
{
    public abstract class CellIterationAction
    {
        private readonly ICellIterator _cellIterator;


        public CellIterationAction(ICellIterator cellIterator)
        {
            _cellIterator = cellIterator;
        }


        protected ICellIterator Iterator => _cellIterator;
    }
}
