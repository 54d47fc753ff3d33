/*
 * Callback signature that receives a TaskMonitorNotify value.
 */
namespace WelmeLio.Core.Architecture.Threading.Specialised
{
    public delegate void TaskStatusCallback(TaskMonitorNotify tskComplete);
}
