/*
 * A view that shows every table row: FilterRow accepts all rows, and a full row load runs on the
 * first read of Rows.
 */
namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views {
    public class ViewTable : View {
        protected internal ViewTable(Table tblOwner)
            : base(tblOwner, true) {
        }

        protected override void Dispose(bool bDisposing) {
            base.Dispose(bDisposing);
        }

        protected override bool FilterRow(Row rowFilter) {
            return true;
        }
    }
}
