/*
 * Shows every table row in table order, and because auto-sync is on, rows added to the table
 * appear without a rebuild.
 */
using WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.ReportSource.Views
{
    public class ViewTable : View
    {
        #region Construction Destruction

        /// <summary>
        /// The view is named after the table when it is constructed.
        /// </summary>
        protected internal ViewTable(Table tblOwner)
            : base(tblOwner, true)
        {
            this.Name = tblOwner.Name;
        }

        protected override void Dispose(bool bDisposing)
        {
            base.Dispose(bDisposing);
        }

        #endregion

        #region Abstract Overrides

        protected override bool AutoSyncRowChanges()
        {
            return true;
        }
        protected override bool FilterRow(Row rowFilter)
        {
            return (true);
        }
        #endregion
    }
}
