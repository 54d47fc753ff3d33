/*
 * Counts the cells an iterator yields that satisfy a given predicate, returning null instead of a
 * count when the run is cancelled before the walk finishes.
 */
using System;

using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;

namespace DataCompare.Engine.AsyncOperations.DocumentAnalyser.Actions
{
    public class CountMatchesAction : Shared.CellIterationAction, Interface.IAnalysisAction<long?>
    {
        private readonly Func<ICell, bool> _funcIsCellMatch;
     

        public CountMatchesAction(ICellIterator cellIterator, Func<ICell, bool> funcIsCellMatch) 
            : base(cellIterator)
        {
            _funcIsCellMatch = funcIsCellMatch;
        }


        public long? Execute(Func<bool> funcRunning)
        {
            long count = 0;

            Iterator.MoveFirst();
            while (funcRunning.Invoke() && Iterator.IsValid())
            {
                if (_funcIsCellMatch(Iterator.Position))
                    count++;

                Iterator.MoveNext();
            }

            // A false running check here means the loop may have stopped early, so the partial
            // count is discarded.
            if (!funcRunning.Invoke())
                return null;

            return count;
        }
    }
}
