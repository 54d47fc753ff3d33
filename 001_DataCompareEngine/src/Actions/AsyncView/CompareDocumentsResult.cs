/*
 * Holds the output of a document compare: the resulting DocumentCompare plus, for each side, an
 * optional row sort and sort index that stay null until set.
 */
using WelmeLio.Core.Collections.IDCollection;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.RowManipulation;
using DataCompare.Engine.Document.Compare;

namespace DataCompare.Engine.Actions.AsyncView
{
    public class CompareDocumentsResult
    {
        public RowSort? RowSortLeft { get; set; }

        public IDIndexStatic64<Row>? SortIndexLeft { get; set; }

        public RowSort? RowSortRight { get; set; }

        public IDIndexStatic64<Row>? SortIndexRight { get; set; }

        public DocumentCompare Result { get; set; }
    }
}
