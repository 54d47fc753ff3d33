namespace WelmeLio.Core.Architecture.Threading.Background
{
    /// <summary>
    /// For task implimentations that <b>can</b> be stopped.  But must be stopped by the task that started it.
    /// </summary>
    public interface IStoppableTask : IBackgroundTask
    {
        /// <summary>
        /// Should cause the running method to respond and termiate itself, in a controlled way.
        /// </summary>
        void Stop(IMonitor monitor);
    }
}
