using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataApp.Shared.Engine.Exchange.Target.Interface
{
    public static class TargetDescriptorExtensions
    {
        /// <summary>
        /// Writes a whole table through a target of the descriptor; the target is closed as
        /// unsuccessful when a row fails.
        /// </summary>
        public static void WriteTable(this ITargetDescriptor targetDescriptor, RecordTable table)
        {
            ITarget target = targetDescriptor.CreateTarget(targetDescriptor.Name, null, null);
            bool successful = false;
            target.Open(table.Columns);
            try
            {
                for (int intRow = 0; intRow < table.Rows.Count; intRow++)
                {
                    target.WriteRow(table.Columns, table.Rows[intRow]);
                }
                successful = true;
            }
            finally
            {
                target.Close(table.Columns, successful);
            }
        }
    }
}
