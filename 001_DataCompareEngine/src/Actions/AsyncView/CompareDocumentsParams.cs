/*
 * Carries the inputs for comparing two documents: the left and right views, the column pairing, a
 * culture, and flags for case matching and ignoring symbols.
 */
using System.Globalization;
using DataCompare.Engine.Document.Compare.Model;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;

namespace DataCompare.Engine.Actions.AsyncView
{
    public class CompareDocumentsParams
    {
        public View LeftView { get; set; }

        public View RightView { get; set; }

        public ColumnMap[] ColumnMap { get; set; }

        public CultureInfo Region { get; set; }

        public bool MatchCase { get; set; }

        public bool IgnoreSymbols { get; set; }
    }
}
