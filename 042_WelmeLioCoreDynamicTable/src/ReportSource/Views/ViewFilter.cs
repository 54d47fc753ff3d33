/*
 * Shows only the table rows its FilterGroup accepts through IsMatch. Added table rows are not
 * pulled in on their own. Instead, any FilterChanged event marks the rows stale, so the next Rows
 * read rebuilds them against the current filter.
 */
using System;
using WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.ReportSource.Views
{
    public class ViewFilter : View
    {
        #region Members

        private FilterGroup _fgFilter;

        #endregion

        #region Construction Destruction

        /// <summary>
        /// Built on the other view's table only; that view's rows, column order and filter are not
        /// taken over.
        /// </summary>
        public ViewFilter(View viewSource)
            : this(viewSource.Source)
        {
        }

        public ViewFilter(Table tblOwner)
            : base(tblOwner, false)
        {
            _fgFilter = new FilterGroup();
            _fgFilter.FilterChanged += _fgFilter_FilterChanged;
        }

        protected override void Dispose(bool bDisposing)
        {
            if (bDisposing && _fgFilter != null)
            {
                _fgFilter.FilterChanged -= _fgFilter_FilterChanged;
                _fgFilter = null;
            }
            base.Dispose(bDisposing);
        }

        #endregion

        #region Accessors

        public FilterGroup Filter
        {
            get
            {
                _CheckDisposed();

                return (_fgFilter);
            }
        }

        #endregion

        #region Abstract Overrides

        protected override bool AutoSyncRowChanges()
        {
            return false;
        }
        protected override bool FilterRow(Row rowFilter)
        {
            return (_fgFilter.IsMatch(rowFilter));
        }
        /// <summary>
        /// Brings the filter's columns in line with the visible columns, with HoldEvents set during
        /// the sync. It reports whether SyncColumns made a change.
        /// </summary>
        protected override bool OnSchemaChanged()
        {
            _fgFilter.HoldEvents = true;

            bool bChange = _fgFilter.SyncColumns(Columns);

            _fgFilter.HoldEvents = false;

            return (bChange);
        }

        #endregion

        #region Event Handlers

        private void _fgFilter_FilterChanged(object sender, EventArgs e)
        {
            MarkRefreshRows();
        }

        #endregion
    }
}
