using System;

namespace WelmeLio.Core.Threading.Extras
{
    /// <summary>
    /// A thread that can be started and stopped. Running has a setter here, in addition to the
    /// read-only status view.
    /// </summary>
    public interface IStartable : IStartableStatus
    {
        bool                                            Running { get; set; }

        /// <summary>
        /// Start the thread running. If its running already no action is taken, just return true.
        /// </summary>
        bool                                            Start();

        /// <summary>
        /// Stop the thread from running.
        /// </summary>
        void                                            Stop();

        /// <summary>
        /// Restart the thread.
        /// </summary>
        bool                                            Restart();
    }

    /// <summary>
    /// Raises events when the thread starts or stops, and is disposable so the thread can be
    /// released.
    /// </summary>
    public interface IStartableStatus : IDisposable
    {
        event EventHandler                              ThreadStarted;
        event EventHandler                              ThreadStopped;
        ThreadState.Status                              Status              { get; }
        bool                                            Running             { get; }
    }
}
