/*
 * Turns an input/output delegate into a monitored task. The input and output values are fixed at
 * construction, and the same values are passed to the delegate with the monitor on every run. When
 * the output is a reference type, each run therefore works on the same object.
 */
namespace WelmeLio.Core.Threading.Background
{
    class TaskMonitoredCallbackIO<TInput, TOutput> : TaskMonitored
    {
        readonly BackgroundTaskDelegate<TInput, TOutput>    _taskDelegate = null;
        readonly TInput                                     _input = default(TInput);
        readonly TOutput                                    _output = default(TOutput);

        
        internal TaskMonitoredCallbackIO( BackgroundTaskDelegate<TInput, TOutput> taskDelegate,TInput input, TOutput output)
            : base( taskDelegate )
        {
            _taskDelegate   = taskDelegate;
            _input          = input;
            _output         = output;
        }

        protected override void ExecuteTask(IMonitor monitor)
        {
            _taskDelegate(monitor, _input, _output );
        }
    }
}
