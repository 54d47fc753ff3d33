/*
 * Extension methods that report which data view columns the presenter's selection covers, as
 * column IDs or names. Every method treats a null presenter as having nothing selected. Column
 * lookups go through presenter.DocumentView.DataView, indexing its columns by the selection's left
 * and right bounds.
 */
using System.Collections.Generic;
using DataCompare.Engine.Actions.Interface;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;

namespace DataCompare.Engine.Helper
{
    public static class PresenterHelper
    {
        /// <summary>
        /// Falls back to the first column when the selection's left bound is out of range; for
        /// example, left column 7 in a 5-column view returns column 0's ID. It returns null only
        /// for a null presenter or a view with no columns.
        /// </summary>
        public static uint? FirstSelectedColumnID(this IDataPresenter presenter)
        {
            if (presenter == null)
            {
                return null;
            }

            View view = presenter.DocumentView.DataView;
            if (view.Columns.Count > 0)
            {
                int leftColumn = presenter.Selection.Bounds.LeftColumn;
                if (view.Columns.IsIndexInRange(leftColumn))
                {
                    return view.Columns[leftColumn].ID;
                }

                return view.Columns[0].ID;
            }

            return null;
        }

        public static HashSet<uint> SelectedColumnsIDs(this IDataPresenter presenter)
        {
            // Collects IDs into a set, so a repeated ID is held once.
            HashSet<uint> toReturn = [];
            if (presenter == null)
            {
                return toReturn;
            }

            View view = presenter.DocumentView.DataView;
            // Both bounds are inclusive, so left 2 and right 4 give the IDs of columns 2, 3 and 4.
            for (int col = presenter.Selection.Bounds.LeftColumn; col <= presenter.Selection.Bounds.RightColumn; col++)
            {
                toReturn.Add(view.Columns[col].ID);
            }

            return toReturn;
        }

        public static List<string> SelectedColumnsNames(this IDataPresenter presenter)
        {
            List<string> toReturn = [];
            if (presenter == null)
            {
                return toReturn;
            }

            View view = presenter.DocumentView.DataView;
            // Names are kept in a list in left-to-right order, so duplicate names each appear.
            for (int col = presenter.Selection.Bounds.LeftColumn; col <= presenter.Selection.Bounds.RightColumn; col++)
            {
                toReturn.Add(view.Columns[col].Name);
            }

            return toReturn;
        }

        public static bool HaveSelectedColumns(this IDataPresenter presenter)
        {
            if (presenter == null)
            {
                return false;
            }

            // A zero-width selection counts as no selected columns.
            return presenter.Selection.Bounds.Width > 0;
        }

        /// <summary>
        /// Reports true for any non-null presenter without looking at its columns.
        /// </summary>
        public static bool HaveAvailableColumns(this IDataPresenter presenter)
        {
            if (presenter == null)
            {
                return false;
            }

            return true;
        }
    }
}
