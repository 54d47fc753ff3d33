/*
 * Holds the inputs of one queued clean and runs them as a pool action. Initialise names the
 * monitor after the source. Execute reads the whole table, passes it to the executor, and writes
 * it out only while the monitor is still running, no cancel has been requested and a target
 * exists. The manager's start and completion events bracket the run, and completion is raised even
 * when reading, cleaning or writing throws.
 */
using DataApp.Shared.Engine.DataClean;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataApp.Shared.Engine.AsyncOperations.JobExecution.Shared
{
    public class DataCleanTaskParams
    {
        public ISourceDescriptor Source { get; set; }
        public ITargetDescriptor Target { get; set; }
        public DataCleanExecutor Executor { get; set; }
        public DataCleanTracker Tracker { get; set; }
        public JobExecuteManager Manager { get; set; }
    }

    /// <summary>
    /// Reads the source, cleans its rows and writes them to the target (split by its shaper). A
    /// cancelled task writes nothing; without a target the rows are cleaned only.
    /// </summary>
    public class DataCleanTask : IAsynAction<DataCleanTaskParams, DataCleanTracker>
    {
        public void Initialise(Monitor<DataCleanTaskParams, DataCleanTracker> monitor)
        {
            monitor.Initialise(monitor.Parameter.Source.Name);
            monitor.SetMessageTemplate("Queued");
        }

        public void Execute(Monitor<DataCleanTaskParams, DataCleanTracker> monitor)
        {
            DataCleanTaskParams taskParams = monitor.Parameter;
            // The monitor's result is the same tracker object that QueueCleanTask handed to the
            // caller.
            monitor.Result = taskParams.Tracker;
            taskParams.Manager?.OnTaskStarting(taskParams.Tracker);
            try
            {
                monitor.SetMessageTemplate("Reading");
                RecordTable table = taskParams.Source.ReadTable();

                monitor.SetMessageTemplate("Cleaning row <%TaskPosition%> of <%TaskSize%>");
                // With no executor, the table is read and then written unchanged, and no row count
                // is set.
                taskParams.Executor?.ProcessTable(table, taskParams.Tracker, monitor);

                if (monitor.Running && !taskParams.Tracker.CancelRequested && taskParams.Target != null)
                {
                    monitor.SetMessageTemplate("Writing");
                    // When there is no executor, the writer receives null cleaners.
                    taskParams.Target.WriteTable(table, taskParams.Executor?.Cleaners);
                }
                // The message is cleared only on a normal finish; after an exception, the message
                // of the last stage stays.
                monitor.SetMessageTemplate(string.Empty);
            }
            finally
            {
                taskParams.Manager?.OnTaskComplete(taskParams.Tracker);
            }
        }

        public void Abandon()
        {
        }
    }
}
