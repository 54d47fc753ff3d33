using DataApp.Shared.Engine.DataClean;
using DataApp.Shared.Engine.DataClean.Monitor;
using DataApp.Shared.Engine.Exchange.Source.Model;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using WelmeLio.Core.Architecture.Logging.Interface;
using WelmeLio.Core.Text.Serialisation.Collections.ValueBag;
using WelmeLio.Core.TextTable.Implementation.TableRecord;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;

namespace DataApp.Shared.Engine.Exchange.Shaper
{
    /// <summary>
    /// Carries the rows of a source through the cleaners into a target. The rows are gathered
    /// first, since column and row operations work on the whole table, and written at Finalise
    /// through the target's shaper (one target for each group it names).
    /// </summary>
    public class DataBroker
    {
        private readonly DataCleanExecutor _executor;
        private RecordTable _table;
        private ITargetDescriptor _targetDescriptor;
        private NameValueBagObject _valueBag;
        private ILogTarget _logTarget;

        public DataBroker(DataCleanExecutor executor)
        {
            _executor = executor;
        }

        /// <summary>
        /// When set, records which rules changed which cells.
        /// </summary>
        public ChangeMonitorTrack Monitor { get; set; }

        public void Initialise(DataColumnCollection<DataColumn> sourceSchema, ITargetDescriptor targetDescriptor, NameValueBagObject valueBag, ILogTarget logTarget)
        {
            _table = new RecordTable();
            for (int intColumn = 0; intColumn < sourceSchema.Count; intColumn++)
                _table.Columns.Add(sourceSchema[intColumn].Name);
            _targetDescriptor = targetDescriptor;
            _valueBag = valueBag;
            _logTarget = logTarget;
        }

        /// <summary>
        /// The row keeps its ID, so changes can be found by the source row.
        /// </summary>
        public void ProcessRow(DataCleanTracker tracker, SourceData data)
        {
            RecordRow row = new RecordRow(_table, data.Row);
            _table.Rows.Add(row);
            row.SetValues(data.Row.GetValues());
        }

        public void Finalise(DataCleanTracker tracker, bool successful)
        {
            if (_table == null)
                return;
            if (successful)
            {
                _executor?.ProcessTable(_table, tracker, null, Monitor);
                _targetDescriptor?.WriteTable(_table, _executor?.Cleaners, _valueBag, _logTarget);
            }
            else if (_targetDescriptor != null)
            {
                ITarget target = _targetDescriptor.CreateTarget(string.Empty, _valueBag, _logTarget);
                target.Open(_table.Columns);
                target.Close(_table.Columns, false);
            }
            _table = null;
            _targetDescriptor = null;
        }
    }
}
