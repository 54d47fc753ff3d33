/*
 * Binds one parameter at construction and passes it, together with the monitor, to the delegate on
 * each run; the delegate also serves as the monitor's executor.
 */
namespace WelmeLio.Core.Threading.Background
{
    class TaskMonitoredCallbackParam<TParameter> : TaskMonitored
    {
        private readonly BackgroundTaskDelegate<TParameter> _taskDelegate = null;
        private readonly TParameter _parameter = default(TParameter);

        internal TaskMonitoredCallbackParam(BackgroundTaskDelegate<TParameter> taskDelegate, TParameter parameter)
            : base( taskDelegate )
        {
            _taskDelegate   = taskDelegate;
            _parameter      = parameter;
        }

        protected override void ExecuteTask(IMonitor monitor)
        {
            _taskDelegate(monitor, _parameter);
        }
    }
}
