/*
 * Signature for handlers receiving a task event from a Background sender.
 */
namespace WelmeLio.Core.Architecture.Events
{
    public delegate void TaskEventDelegate(Background sender, TaskEventEventArgs args);
}
