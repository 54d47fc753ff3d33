/*
 * Holds a fixed list of rows handed in at construction from another view's table. FilterRow
 * rejects every row and auto-sync is off, so added table rows never enter it.
 */
using System.Collections.Generic;
using WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.ReportSource.Views
{
    public class ViewSelection : View
    {
        #region Construction Destruction

        /// <summary>
        /// The first Rows read runs the pending rebuild, which adds nothing because FilterRow
        /// rejects every row; then each given row is added.
        /// </summary>
        public ViewSelection(View viewSource, IEnumerable<Row> enumRows)
            : base(viewSource.Source, true)
        {
            foreach (Row rowAdd in enumRows)
            {
                Rows._Add(rowAdd);
            }
        }

        protected override void Dispose(bool bDisposing)
        {
            base.Dispose(bDisposing);
        }

        #endregion

        #region Abstract Overrides

        protected override bool AutoSyncRowChanges()
        {
            return false;
        }
        protected override bool FilterRow(Row rowFilter)
        {
            return (false);
        }

        #endregion
    }
}
