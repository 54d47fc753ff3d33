/*
 * Declares callback signatures that receive a TaskCallback or a TaskMonitorNotify.
 */
namespace WelmeLio.Core.Threading.Specialised
{
    public delegate void                TaskCallbackDelegate(TaskCallback tskUpdate);

    public delegate void TaskStatusCallback(TaskMonitorNotify tskComplete);
}
