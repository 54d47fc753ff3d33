using System.Collections.Generic;
using DataTools.Engine.Operation.Definition.Shared;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataTools.Engine.Operation.Definition.RowSplit
{
    /// <summary>
    /// How the rows of a split are shared out: each part gets a name, added to the output file
    /// name, and its rows in source order.
    /// </summary>
    public abstract class SplitShape_Base : OperationElement
    {
        public abstract bool CanExecute();

        public abstract IList<KeyValuePair<string, List<RecordRow>>> Split(RecordTable table);
    }
}
