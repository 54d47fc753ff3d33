/*
 * Searches backwards or forwards from an iterator's current position for the first cell a
 * predicate accepts, and leaves the iterator on the match. Each search caps its moves at the
 * number of cells the iterator covers, so the loop ends after that many steps even if the iterator
 * stays valid.
 */
using System;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;

namespace DataCompare.Engine.Helper
{
    public static class ViewFindHelper
    {
        public static bool FindPrevious(this ICellIterator cellIterator, bool includeCurrent, Func<ICell, bool> funcMatch)
        {
            if (cellIterator == null)
            {
                return false;
            }

            int cellCount = 0;
            int steps = 0;

            if (!includeCurrent)
            {
                cellIterator.MovePrevious();
            }

            // The step budget adds the bounds width when columns are iterated and the bounds size
            // when cells are; for example, a width of 3 and a size of 12 give 15. If neither is
            // included, the budget is 0 and the search returns false at once.
            if (cellIterator.IncludeColumns)
            {
                cellCount += cellIterator.Bounds.Width;
            }

            if (cellIterator.IncludeCells)
            {
                cellCount += cellIterator.Bounds.Size;
            }

            // The predicate is tested before each move, so with includeCurrent true the starting
            // cell is checked first; each miss costs one step.
            while (cellIterator.IsValid() && steps < cellCount)
            {
                if (funcMatch(cellIterator.Position))
                {
                    return true;
                }

                cellIterator.MovePrevious();
                steps++;
            }

            return false;
        }

        public static bool FindNext(this ICellIterator cellIterator, bool includeCurrent, Func<ICell, bool> funcMatch)
        {
            if (cellIterator == null)
            {
                return false;
            }

            int cellCount = 0;
            int steps = 0;

            if (!includeCurrent)
            {
                // With includeCurrent false, the iterator advances once before counting begins, so
                // that move is not charged against the budget.
                cellIterator.MoveNext();
            }

            if (cellIterator.IncludeColumns)
            {
                cellCount += cellIterator.Bounds.Width;
            }

            if (cellIterator.IncludeCells)
            {
                cellCount += cellIterator.Bounds.Size;
            }

            while (cellIterator.IsValid() && steps < cellCount)
            {
                if (funcMatch(cellIterator.Position))
                {
                    return true;
                }

                cellIterator.MoveNext();
                steps++;
            }

            return false;
        }
    }
}
