/*
 * Lets an IBackgroundTask run as a monitored task by forwarding ExecuteTask to it with the
 * monitor.
 */
namespace WelmeLio.Core.Threading.Background
{
    class TaskMonitoredEmbedded : TaskMonitored
    {
        private readonly IBackgroundTask _background = null;
        

        internal TaskMonitoredEmbedded( IBackgroundTask background )
            : base( background )
        {
            _background = background;
        }

        protected override void ExecuteTask(IMonitor monitor)
        {
            _background.ExecuteTask( monitor );
        }
    }
}
