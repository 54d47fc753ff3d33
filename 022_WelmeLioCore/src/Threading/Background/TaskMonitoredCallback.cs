/*
 * Turns a plain BackgroundTaskDelegate into a monitored task that calls the delegate with its
 * monitor.
 */
namespace WelmeLio.Core.Threading.Background
{
    class TaskMonitoredCallback : TaskMonitored
    {
        private readonly BackgroundTaskDelegate _taskDelegate = null;
        

        internal TaskMonitoredCallback( BackgroundTaskDelegate taskDelegate )
            : base( taskDelegate )
        {
            _taskDelegate   = taskDelegate;
        }

        protected override void ExecuteTask(IMonitor monitor)
        {
            _taskDelegate(monitor);
        }
    }
}
