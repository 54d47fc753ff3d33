/*
 * Exposes whether the executor that runs tasks is still running.
 */
namespace WelmeLio.Core.Architecture.Threading
{
    public interface ITaskExecutor
    {
        bool IsRunning();
    }
}
