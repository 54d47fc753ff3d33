/*
 * Internal task that also exposes its tracker and the object it executes.
 */
using WelmeLio.Core.Architecture.Threading;

namespace WelmeLio.Core.Architecture.Interface
{
    internal interface ITaskDispatch : ITask
    {
        ITracker Tracker { get; }
        object ExecutionObject { get; }
    }
}
