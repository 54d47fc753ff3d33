/*
 * Schedulable unit run with its manager and executor; it can report whether it is executing and
 * can be abandoned.
 */
namespace WelmeLio.Core.Architecture.Threading
{
    public interface ITask
    {
        void Execute(ITaskManager tmManager, ITaskExecutor teExecutor);

        bool IsExecuting();

        void Abandon();
    }
}
