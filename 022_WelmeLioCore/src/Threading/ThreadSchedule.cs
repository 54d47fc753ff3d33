using WelmeLio.Core.Threading.Executor;
using WelmeLio.Core.Threading.Model;

namespace WelmeLio.Core.Threading
{
    /// <summary>
    /// Scheduling thread that owns the task agenda and an executor, which runs either on pool
    /// threads or on its own thread.
    /// </summary>
    public class ThreadSchedule< TRun, TExe > : ThreadBase, ITaskManager, ITaskExecutor
		where TRun : class, ITask
        where TExe : Executor< TRun >
	{
		#region Task Info
		
		// List to monitor execution of ONE tasks that should be run periodically
        private AgendaItemCollection<TRun>		m_sicTasks;
		#endregion


		#region Task Execution

		// Threads to execute tasks
        private TExe      m_etExecutor							= null;
		#endregion
		

		#region Constructors

		public ThreadSchedule()
		{
			// Setup our schedule
            m_sicTasks = new AgendaItemCollection< TRun >( this );


			// Create our executor - this is either a direct thread executor, or a pool thread executor.
            if ( typeof( ExecutorPool<TRun> ).IsAssignableFrom( typeof( TExe ) ) )
            {
                m_etExecutor = ( TExe ) ( object ) ExecutorPool<TRun>.Create(this);
                return;
            }

            m_etExecutor = (TExe)( object)ExecutorThread<TRun>.Create(this);
		}
		
		#endregion


		#region Shutdown/Dispose

		protected override void DisposeObject( bool bDisposing )
		{
			base.DisposeObject( bDisposing );
		}

		/// <summary>
		/// The finalizer takes SyncObject before disposing, so it waits on any thread that holds
		/// that lock.
		/// </summary>
		~ThreadSchedule()
		{	
			lock ( SyncObject )
			{
				this.DisposeObject( false );
			}
		}

		#endregion


		#region Public Properties

		public TExe Executor
		{
			get { return m_etExecutor; }
		}

		public virtual string Name
		{
			get
			{
				return this.GetThreadName();
			}
		}

		public ThreadState.Status Status
		{
			get
			{
				return Thread_Status;
			}
		}

		public bool Stable
		{
			get
			{
				return this.Thread_Stable;
			}
		}
		
		#endregion
		

		#region Public Methods
		
		public void  Start()
		{
			base.Thread_Start();
		}

		public bool IsRunning()
		{
			return base.Thread_Running;
		}

		public void  Stop()
		{
			base.Thread_Stop();
		}
		#endregion
		

		#region Protected/Private Methods
		protected virtual void OnTaskStarting( TRun task )
		{}

		protected virtual void OnTaskComplete( TRun task )
		{}

		/// <summary>
		/// Tasks still queued are discarded when the thread stops, so a restart begins with an
		/// empty agenda.
		/// </summary>
		protected override void OnThreadStopped( bool bIntended )
		{
			// Empty out any work items we were going to do
			this.m_sicTasks.Clear();

			// Move back down the Thread_Tree
			base.OnThreadStopped( bIntended );
		}

		/// <summary>
		/// Outstanding executor work is abandoned before the base class continues stopping.
		/// </summary>
		protected override void OnCallerStopping( )
		{
			// Abandon any async activity
			this.m_etExecutor.AbandonActivity();

			base.OnCallerStopping();
		}



		protected override string GetThreadName()
		{
			return this.GetType().Name + "-Man";
		}
		#endregion



		//
		// Internal (maybe) properties and methods
		//
		#region Protected/Private Properties	
		protected AgendaItemCollection<TRun> Task_List
		{
			get { return m_sicTasks; }
		}
		#endregion

		void ITaskManager.WakeManager()
		{
			this.Thread_Wake();
		}

		/// <summary>
		/// The cast holds only while every task given to this manager is a TRun; any other type
		/// throws InvalidCastException.
		/// </summary>
		void ITaskManager.TaskStarting( ITask task )
		{
			OnTaskStarting( ( TRun ) task );
		}

		void ITaskManager.ReportError( System.Exception expError )
		{
			OnThreadError( expError );
		}

		void ITaskManager.TaskComplete( ITask task )
		{
			OnTaskComplete( ( TRun ) task );
		}
    }
}
