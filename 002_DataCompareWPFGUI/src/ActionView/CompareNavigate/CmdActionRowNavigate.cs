/*
 * Finds the nearest row with a difference in the compare document's row list, then selects it and
 * scrolls to it on the active side. For each direction it chooses a start index one step outside
 * the first candidate and a step of +1 or -1, then scans without wrapping. It sets ResultMessage
 * when no row in range differs, and it returns null on every path.
 */
using DataCompare.Engine.Document.Compare;
using DataCompare.Engine.Actions.Constant;
using DataCompare.Engine.Actions.Helper;
using DataCompare.Engine.Actions.Shared;
using DataCompare.Engine.Actions.Shared.Model;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions;

namespace DataCompare.WPFGUI.ActionView.CompareNavigate
{
    public class CmdActionRowNavigate : CmdActionBase
    {
        public CmdActionRowNavigate() { }

        public override ActionCapture Execute(ActionContext context, object objParams)
        {
            if (!CanExecute(context, objParams)) return null;

            NavigationType navType = objParams.GetParameter(NavigationType.None);
            var presenter = context.ResolveSide().Presenter;
            var document = context.CompareDocument;
            var selection = presenter.Selection;

            int nStart = 0, nStep = 0;
            int nMatched = -1;

            switch (navType)
            {
                case NavigationType.First:
                    nStart = -1;
                    nStep = 1;
                    break;

                case NavigationType.Previous:
                    if (selection.HasBounds())
                    {
                        // Previous starts at the selection's top row, so the first row tested is
                        // TopRow - 1.
                        nStart = selection.Bounds.TopRow;
                    }
                    else
                    {
                        // Without a selection, Previous begins just past the last row, so with 10
                        // rows it tests row 9 first.
                        nStart = document.RowsCompare.Count;
                    }
                    nStep = -1;
                    break;

                case NavigationType.Next:
                    if (selection.HasBounds())
                    {
                        // Next tests from BottomRow + 1, so with rows 4..6 selected, row 7 is
                        // checked first.
                        nStart = selection.Bounds.BottomRow; 
                    }
                    else
                    {
                        nStart = -1;
                    }
                    nStep = 1;
                    break;

                case NavigationType.Last:
                    nStart = document.RowsCompare.Count;
                    nStep = -1;
                    break;
            }

            // Adding the step first turns the out-of-range start into the first real candidate.
            nStart += nStep;
            while(nStart >= 0 && nStart < document.RowsCompare.Count)
            {
                RowCompare row = document.RowsCompare[nStart];
                if (row.HasDifference())
                {
                    // Selects only the matching row, then scrolls to it.
                    presenter.SelectRows(nStart, 1);
                    presenter.GotoRow(nStart);
                    nMatched = nStart;
                    break;
                }

                nStart += nStep;
            }

            if (nMatched == -1) ResultMessage = "No row found.";
            return null;
        }

        /// <summary>
        /// Applies the same gate as the column command: read access, a compare document and a
        /// direction other than None.
        /// </summary>
        public static bool CanExecute(ActionContext context, object objParams)
        {
            if (!ActionHelper.CanReadAll(context)) return false;

            if (!ActionHelper.HasCompareDocument(context)) return false;
            NavigationType navType = objParams.GetParameter(NavigationType.None);
            if (navType == NavigationType.None) return false;

            return true;
        }

    }

}
