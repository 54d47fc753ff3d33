/*
 * Row type for RecordTable, built on TextRow. Its constructors give an empty row, a row built from
 * another ITextRow, or a row read from a BinaryReader, and add nothing else.
 */
using System.IO;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;
using WelmeLio.Core.TextTable.Storage.TextStore.Interface;
using WelmeLio.Core.TextTable.Storage.TextStore.Storage;

namespace WelmeLio.Core.TextTable.Implementation.TableRecord
{
    public class RecordRow : TextRow<DataColumn>
    {
        public RecordRow(ITextStore textStore)
            : base(textStore)
        { }

        public RecordRow(ITextStore textStore, ITextRow row) : base(textStore, row, false)
        { }

        public RecordRow(ITextStore textStore, BinaryReader binaryReader) : base(textStore, binaryReader) { }
    }
}
