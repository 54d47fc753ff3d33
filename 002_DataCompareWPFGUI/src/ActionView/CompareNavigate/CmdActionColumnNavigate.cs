/*
 * Moves the active side's selection to the nearest column that holds a difference, searching from
 * the current selection or from one end of the column list. Execute checks CanExecute, reads the
 * direction from the parameter object, and picks a start index and a step of +1 or -1. It then
 * scans the columns one by one without wrapping, and the first match is selected on its own and
 * scrolled into view. If no column matches it sets ResultMessage, and every path returns null.
 */
using DataCompare.Engine.Document.Compare;
using DataCompare.Engine.Actions.Constant;
using DataCompare.Engine.Actions.Helper;
using DataCompare.Engine.Actions.Shared;
using DataCompare.Engine.Actions.Shared.Model;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions;
using DataCompare.Engine.Document.Compare.Extensions;

namespace DataCompare.WPFGUI.ActionView.CompareNavigate
{
    public class CmdActionColumnNavigate : CmdActionBase
    {
        public CmdActionColumnNavigate() { }

        public override ActionCapture Execute(ActionContext context, object objParams)
        {
            if (!CanExecute(context, objParams)) return null;

            NavigationType navType = objParams.GetParameter(NavigationType.None);
            var presenter = context?.ResolveSide()?.Presenter;
            var document = context?.CompareDocument;
            if (presenter == null) return null;
            if (document == null) return null;

            // Columns come from the side that LeftActive names, so the scan follows whichever side
            // is active.
            ColumnCompareCollection columns = document.ResolveColumns(context.LeftActive);
            var selection = presenter.Selection;
            int nStart = 0, nStep = 0;
            int nMatched = -1;

            switch (navType)
            {
                case NavigationType.First:
                    // Start sits one step before the first candidate because the step is added
                    // before the loop tests anything, so First gives -1 + 1 = 0.
                    nStart = -1;
                    nStep = 1;
                    break;

                case NavigationType.Previous:
                    if (selection.HasBounds())
                    {
                        // Previous begins at the selection's left edge, so the first column tested
                        // is LeftColumn - 1 and the selected column itself is skipped.
                        nStart = selection.Bounds.LeftColumn;
                    }
                    else
                    {
                        nStart = columns.Count;
                    }
                    nStep = -1;
                    break;

                case NavigationType.Next:
                    if (selection.HasBounds())
                    {
                        // Next begins at the right edge, so a selection over columns 2..3 tests
                        // column 4 first.
                        nStart = selection.Bounds.RightColumn; 
                    }
                    else
                    {
                        nStart = -1;
                    }
                    nStep = 1;
                    break;

                case NavigationType.Last:
                    // With 5 columns, Last tests 5 - 1 = 4 first.
                    nStart = columns.Count;
                    nStep = -1;
                    break;
            }

            nStart += nStep;
            // The scan stops at either end without wrapping, and the selection stays unchanged
            // when nothing matches.
            while(nStart >= 0 && nStart < columns.Count)
            {
                var column = columns[nStart];
                if (column.HasDifference())
                {
                    presenter.SelectColumns(nStart, 1);
                    presenter.GotoColumn(nStart);
                    nMatched = nStart;
                    break;
                }

                nStart += nStep;
            }

            if (nMatched == -1) ResultMessage = "No column found.";
            return null;
        }

        /// <summary>
        /// Returns true only with read access, a compare document and a direction other than None.
        /// </summary>
        public static bool  CanExecute(ActionContext context, object objParams)
        {
            if (!ActionHelper.CanReadAll(context)) return false;
            if (!ActionHelper.HasCompareDocument(context)) return false;
            NavigationType navType = objParams.GetParameter(NavigationType.None);
            if (navType == NavigationType.None) return false;

            return true;
        }
    }

}
