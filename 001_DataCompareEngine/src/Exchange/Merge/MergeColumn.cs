/*
 * Extends the shared storage data column with a merge output action that defaults to Source. The
 * action is carried alongside the column through each of the three construction paths: empty,
 * copied from another column, or read from a binary stream.
 */
using System.Data;
using System.IO;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;

namespace DataCompare.Engine.Exchange.Merge
{
    public class MergeColumn : WelmeLio.Core.TextTable.Storage.Shared.Storage.DataColumn
    {
        /// <summary>
        /// The values are fixed explicitly as 0, 1 and 2, so reordering the members keeps each
        /// name's number.
        /// </summary>
        public enum MergeType
        {
            Source = 0,
            PlusNew = 1,
            PlusOverlay = 2
        }

        private MergeType _outputAction = MergeType.Source;
        public MergeType OutputAction
        {
            get => _outputAction;
            set => _outputAction = value;
        }

        public MergeColumn(IDataColumnCollection columnsOwner)
            : base(columnsOwner)
        {
        }

        /// <summary>
        /// This copy constructor leaves OutputAction at Source; the MergeColumnCollection factory
        /// sets it afterwards from the copied column.
        /// </summary>
        public MergeColumn(IDataColumnCollection columnsOwner,
            IColumnEx                         colCopy,
            bool                              newID)
            : base(columnsOwner, colCopy, newID)
        {
        }

        public MergeColumn(IDataColumnCollection columnsOwner,
            BinaryReader               binaryReader)
            : base(columnsOwner, binaryReader)
        {
        }
    }
}
