/*
 * Defines what a task manager needs from an executor: capacity and priority, finding or abandoning
 * tasks that match a predicate, and, internally, checking for a free slot, running a task and
 * abandoning all activity.
 */
using System;
using System.Threading;

namespace WelmeLio.Core.Threading.Executor
{
  public abstract class Executor<TRun> where TRun : class, ITask
  {
    public abstract int AvailableThreads { get; }

    public abstract ThreadPriority ThreadPriority { get; set; }

    public abstract Boolean HasTask(Predicate<TRun> predTest);

    public abstract Boolean AbandonTask(Predicate<TRun> predTest);

    internal abstract Boolean CheckAvailable(int intTasksQueued);

    internal abstract Boolean ExecuteTask(TRun trNewTask);

    internal abstract void AbandonActivity();
  }
}
