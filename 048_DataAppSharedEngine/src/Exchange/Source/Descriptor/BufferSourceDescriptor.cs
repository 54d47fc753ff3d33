/*
 * Serves the table held in a buffer container as a source: each ReadTable builds a new table with
 * the same column names and row values, so cleaning the result leaves the buffer untouched.
 */
using DataApp.Shared.Engine.Exchange.Source.Instance.Container;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.FormatList;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataApp.Shared.Engine.Exchange.Source.Descriptor
{
    /// <summary>
    /// A table held in memory, read as a copy so the original stays as it is.
    /// </summary>
    public class BufferSourceDescriptor : ISourceDescriptor
    {
        private readonly BufferTableSourceContainer _container;

        public BufferSourceDescriptor(BufferTableSourceContainer container, ISourceInstanceDescriptor instance)
        {
            _container = container;
            Instance = instance;
        }

        public string Name => "Buffer";

        public string Location => string.Empty;

        public DataProfile Profile => null;

        public ISourceInstanceDescriptor Instance { get; }

        public RecordTable ReadTable()
        {
            // The buffer is read when ReadTable is called, not when the descriptor is made, so it
            // picks up the buffer's current content.
            RecordTable source = _container.BufferTable;
            RecordTable copy = new RecordTable();
            // An empty buffer gives a table with no columns and no rows rather than an error.
            if (source == null)
                return copy;
            for (int intColumn = 0; intColumn < source.Columns.Count; intColumn++)
                copy.Columns.Add(source.Columns[intColumn].Name);
            foreach (RecordRow row in source.Rows)
            {
                // Only column names and cell values are copied into the new table.
                RecordRow rowCopy = copy.CreateRow();
                copy.Rows.Add(rowCopy);
                rowCopy.SetValues(row.GetValues());
            }
            return copy;
        }
    }
}
