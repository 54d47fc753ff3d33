/*
 * Consumer view of a task covering progress, timing, status checks, cancellation and waiting with
 * a timeout. The generic form hides the untyped Result with a typed one. Tracker implements both,
 * so reading either throws the task's recorded error.
 */
using System;
using WelmeLio.Core.Architecture.AsyncWorker;

namespace WelmeLio.Core.Architecture.Interface
{
    public interface ITracker : IDisposable
    {
        string Name { get; }
        ActionState.Status Status { get; }
        int TaskPosition { get; }
        int TaskSize { get; }
        int Age { get; }
        int? Duration { get; }
        DateTime? LastChange { get; }
        object Tag { get; set; }
        object Result { get; }

        string GetStatusMessage();
        void Cancel();
        bool WaitComplete(int intTimeOut);
        bool IsActive();
        bool IsCancelled();
        bool IsCompleted();
        bool IsSucessful();
    }
    
    public interface ITracker<TResult> : ITracker, IDisposable
    {
        new TResult Result { get; }
    }
}
