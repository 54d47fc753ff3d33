/*
 * Read-only status of a startable thread: started and stopped events, a status value, and a
 * running flag.
 */
using System;

namespace WelmeLio.Core.Architecture.Threading.Extras
{
    public interface IStartableStatus : IDisposable
    {
        event EventHandler ThreadStarted;
        event EventHandler ThreadStopped;

        ThreadState.Status Status { get; }
        bool Running { get; }
    }
}
