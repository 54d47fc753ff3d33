/*
 * Defines RecordTable as a text store of DataColumn and RecordRow. Each constructor gives the base
 * a new private StageFactory. The base asks that factory for every column and row it creates,
 * copies or reads from binary, so those entities are always DataColumn and RecordRow.
 */
using System.IO;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;
using WelmeLio.Core.TextTable.Storage.TextStore.Interface;
using WelmeLio.Core.TextTable.Storage.TextStore.Storage;

namespace WelmeLio.Core.TextTable.Implementation.TableRecord
{
    public class RecordTable : TextStore<DataColumn, RecordRow>
    {
        #region Constructors

        public RecordTable()
            : base(new StageFactory())
        { }

        public RecordTable(int intColumnCount)
            : base(intColumnCount, new StageFactory())
        { }

        public RecordTable(DataColumnCollection<DataColumn> ccCopy)
            : base(ccCopy, new StageFactory())
        { }
        #endregion Constructors

        #region Stage Factory
        /// <summary>
        /// Implements ITextEntityFactory. Its row methods take and return text-store types
        /// (ITextStore, ITextRow) rather than the IDataStore and IRowEx used by ObjectTable's
        /// factory.
        /// </summary>
        private class StageFactory : ITextEntityFactory
        {
            #region IEntityFactory Members

            public IDataColumn CreateColumn(IDataColumnCollection columnsOwner)
            {
                return new DataColumn(columnsOwner);
            }

            public IDataColumn CreateColumn(IDataColumnCollection columnsOwner, IColumnEx column)
            {
                return new DataColumn(columnsOwner, column, false);
            }

            public IDataColumn CreateColumn(IDataColumnCollection columnsOwner, BinaryReader binaryReader)
            {
                return new DataColumn(columnsOwner, binaryReader);
            }

            #endregion

            #region IRowFactory Members

            public ITextRow CreateRow(ITextStore textStore)
            {
                return new RecordRow(textStore);
            }

            /// <summary>
            /// The copy source can be any ITextRow, and RecordRow's copy constructor passes it on
            /// to TextRow.
            /// </summary>
            public ITextRow CreateRow(ITextStore textStore, ITextRow rowCopy)
            {
                return new RecordRow(textStore, rowCopy);
            }

            public ITextRow CreateRow(ITextStore textStore, BinaryReader binaryReader)
            {
                return new RecordRow(textStore, binaryReader);
            }

            #endregion
        }
        #endregion Stage Factory
    }
}
