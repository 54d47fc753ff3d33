/*
 * A view whose rows the caller picks. FilterRow rejects every row and no load is requested, so
 * rows enter only through the append methods. They leave through RemoveView, ResetView or removal
 * from the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views {
    public class ViewManual : View {
        public ViewManual(Table tblOwner)
            : base(tblOwner, false) {
        }

        public ViewManual(View viewSource)
            : base(viewSource.Source, false) {
        }

        protected override void Dispose(bool bDisposing) {
            base.Dispose(bDisposing);
        }

        public void ResetView() {
            Rows._Clear(true);
        }

        /// <summary>
        /// Appends the first count entries of the array without any duplicate check; count must not
        /// exceed the array length.
        /// </summary>
        public void AppendLoadView(Row[] enumRows, int count) {
            for (int x = 0; x < count; ++x) {
                Rows._Add(enumRows[x]);
            }
        }

        /// <summary>
        /// Rows already in the view are skipped; ToList collects the candidates before any are
        /// added.
        /// </summary>
        public void AppendSyncView(IEnumerable<Row> enumRows) {
            foreach (var rowAdd in enumRows.Where(row => !Rows.Contains(row)).ToList()) {
                Rows._Add(rowAdd);
            }
        }

        public void RemoveView(IEnumerable<Row> enumRows) {
            Rows._RemoveBlock(enumRows.Select(rr => rr.ID));
        }

        protected override bool FilterRow(Row rowFilter) {
            return false;
        }
    }
}
