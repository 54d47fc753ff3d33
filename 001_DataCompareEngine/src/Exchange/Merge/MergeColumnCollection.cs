/*
 * Provides a column collection whose columns are built as MergeColumn instances by handing the
 * base collection a factory. The factory covers three cases: an empty column, a copy of an
 * existing column, and a column read from a binary stream. The second constructor builds the
 * collection from existing plain data columns.
 */
using System.IO;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;

namespace DataCompare.Engine.Exchange.Merge
{
    public class MergeColumnCollection : DataColumnCollection<MergeColumn>
    {
        public MergeColumnCollection() : base(new StageFactory())
        {
        }

        public MergeColumnCollection(DataColumnCollection<DataColumn> previewDataColumns) : base(new StageFactory(), previewDataColumns)
        {
        }

        internal class StageFactory: IEntityFactory
        {
            public IDataColumn CreateColumn(IDataColumnCollection columnsOwner)
            {
                return new MergeColumn(columnsOwner);
            }

            public IDataColumn CreateColumn(IDataColumnCollection columnsOwner, IColumnEx column)
            {
                // When the source is a plain column rather than a MergeColumn, the cast yields
                // null and the copy starts with Source.
                MergeColumn mergeColumn = column as MergeColumn;
                return new MergeColumn(columnsOwner, column, false)
                {
                    OutputAction = mergeColumn?.OutputAction ?? MergeColumn.MergeType.Source
                };
            }

            /// <summary>
            /// A column read from a stream keeps the Source default, because the MergeColumn stream
            /// constructor sets no output action.
            /// </summary>
            public IDataColumn CreateColumn(IDataColumnCollection columnsOwner, BinaryReader binaryReader)
            {
                return new MergeColumn(columnsOwner, binaryReader);
            }
        }
    }
}
