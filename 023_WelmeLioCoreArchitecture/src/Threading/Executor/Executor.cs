using System;
using System.Threading;

namespace WelmeLio.Core.Architecture.Threading.Executor
{
	/// <summary>
	/// Defines an abstract executor, which devices way of executing tasks in seperate threads.
	/// </summary>
	/// <typeparam name="TRun">The type of task handled by this executor.</typeparam>
	/// <seealso cref="ExecutorPool{TRun}" />
	/// <seealso cref="ExecutorThread{TRun}" />
	public abstract class Executor<TRun> where TRun : class, ITask
	{
		/// <summary>
		/// Gets a value indicating the number threads available in pool.
		/// </summary>
		public abstract int AvailableThreads { get; }

		// --------------------------------------------------------------------------------
		/// <summary>
		/// Gets or sets the thread priority associated with threads in pool.
		/// </summary>
		public abstract ThreadPriority ThreadPriority { get; set; }

		// --------------------------------------------------------------------------------
		/// <summary>
		/// Determines whether non-aborted task in this executor pool contains a task which passes given test.
		/// </summary>
		/// <param name="predTest">The function to test tasks.</param>
		public abstract bool HasTask(Predicate<TRun> predTest);

		/// <summary>
		/// Abandon a task which passes a given test.
		/// </summary>
		/// <param name="predTest"></param>
		/// <returns><see langword="true"/> if at least one task passed test and was <see cref="ITask.Abandon">Abandoned</see>, else <see langword="false"/>.</returns>
		public abstract bool AbandonTask(Predicate<TRun> predTest);

		// --------------------------------------------------------------------------------
		/// <summary>
		/// Determine if at least one thread is available to execute given task.
		/// </summary>
		/// <returns><see langword="true"/> if any thread available to take up task, else <see langword="false"/> if all currently in use.</returns>
		internal abstract bool CheckAvailable(int intTasksQueued);

		/// <summary>
		/// Main function of executor. Trigger the given task to begin.
		/// </summary>
		/// <returns><see langword="true"/> if available to execute at least one worker, else <see langword="false"/> if all currently in use.</returns>
		internal abstract bool ExecuteTask(TRun trNewTask);

		/// <summary>
		/// Asks every running task to abandon, as part of shutting down.
		/// </summary>
		internal abstract void AbandonActivity();
	}
}
