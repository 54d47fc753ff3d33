/*
 * Unit of work that is given its monitor to initialise and to execute, and that can be abandoned;
 * TaskEmbedded calls Execute and Abandon.
 */
using WelmeLio.Core.Architecture.AsyncWorker;

namespace WelmeLio.Core.Architecture.Interface
{
    public interface IAsynAction<TParameter, TResult>
    {
        void Initialise(Monitor<TParameter, TResult> monitor);
        void Execute(Monitor<TParameter, TResult> monitor);
        void Abandon();
    }
}
