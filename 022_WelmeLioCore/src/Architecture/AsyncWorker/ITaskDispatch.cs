/*
 * Extends the threading task contract with the object being executed.
 */
using WelmeLio.Core.Architecture.Interface;

namespace WelmeLio.Core.Architecture.AsyncWorker
{
    internal interface ITaskDispatch : Threading.ITask
    {
        object      ExecutionObject { get; }
    }
}
