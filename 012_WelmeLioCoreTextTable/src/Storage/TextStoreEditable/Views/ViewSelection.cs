/*
 * Builds a view that shares another view's source and takes its rows from the supplied sequence in
 * the constructor.
 */
namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views
{
    using Interfaces;
    using System.Collections.Generic;
    public class ViewSelection
        : View
    {
        public ViewSelection( View viewSource, IEnumerable<Row> enumRows )
            : base( viewSource.Source, true )
        {
            // Each row is passed to _Add in the order the sequence yields it.
            foreach ( Row row in enumRows )
                Rows._Add( row );
        }

        protected override void Dispose( bool bDisposing ) { base.Dispose( bDisposing ); }
        protected override bool FilterRow( Row rowFilter ) { return false; }
    }
}
