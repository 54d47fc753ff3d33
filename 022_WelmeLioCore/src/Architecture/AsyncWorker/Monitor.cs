/*
 * Keeps the shared state of one background task: its name, progress position and size, message
 * template, timestamps, the first error and the result. The task's own code writes to the monitor
 * through Initialise, UpdateProgress and Result. The task wrappers drive its lifecycle:
 * TaskStarted first, then TaskComplete or TaskAbandoned. A Tracker reads the same monitor from
 * other threads. Plain fields are guarded by _objLock, while the lifecycle status lives in an
 * ActionState that can be tested or waited on. TaskDispatch pairs each monitor with its tracker
 * and runs an optional completion callback once execution has finished.
 */
using System;

using System.Threading;

using WelmeLio.Core.Architecture.Interface;

using WelmeLio.Core.Threading;

using WelmeLio.Core.Text.Serialisation.Scripting;
using WelmeLio.Core.Text.Serialisation.Scripting.Specialised;

namespace WelmeLio.Core.Architecture.AsyncWorker
{
   public class Monitor<TParameter, TResult>: IMonitor<TParameter, TResult>
      where TParameter: IParameter where TResult : IResult
   {
      /// <summary>
      /// Exposed through SyncObject so task code can lock on the same object that guards every
      /// field below.
      /// </summary>
      private readonly object _objLock = new object();

      /// <summary>
      /// Cleared to null when the task completes or is abandoned, so a later Cancel marks the
      /// monitor abandoned itself instead of calling back into the host.
      /// </summary>
      private ITask _taskHost;
      private string _strName = string.Empty;
      private string _strMessageTemplate = string.Empty;
      private TokenProcessor _tpMessage = null;

      /// <summary>
      /// Read without _objLock by Status, WaitCompleted and the test methods; the lifecycle methods
      /// change it after releasing the lock.
      /// </summary>
      private readonly ActionState _stStatus = new ActionState();

      private bool _bRunning;

      /// <summary>
      /// Position and size both start at -1 until the task sets them.
      /// </summary>
      private int _intTaskPosition = -1;
      private int _intTaskSize = -1;

      private readonly DateTime _dtCreated = DateTime.Now;
      /// <summary>
      /// _dtStarted is set by TaskStarted and _dtComplete only by the parameterless TaskComplete;
      /// Duration needs both.
      /// </summary>
      private DateTime? _dtStarted = null;
      private DateTime? _dtComplete = null;
      private DateTime? _dtLastChange = null;

      /// <summary>
      /// Only the first non-null error reported is kept; later errors are dropped.
      /// </summary>
      private Exception _expError = null;

      private readonly TParameter _parameterIn;
      private TResult _resultOut = default(TResult);

      internal Monitor(ITask taskHost, TParameter parameterIn)
      {
         _taskHost = taskHost;
         _parameterIn = parameterIn;
      }

      #region --- IDisposable Interface Members ---
      public void Dispose()
      {
      }
      #endregion --- IDisposable Interface Members ---

      #region --- ITaskMonitor Members ---
      #region ---- Public Members ----
      public object SyncObject
      {
         get { return _objLock; }
      }

      public bool Running
      {
         get
         {
            lock (_objLock)
            {
               return _bRunning;
            }
         }
      }

      public TParameter Parameter
      {
         get { return _parameterIn; }
      }

      public TResult Result
      {
         get
         {
            lock (_objLock)
            {
               return _resultOut;
            }
         }
         set
         {
            lock (_objLock)
            {
               _resultOut = value;
            }
         }
      }

      /// <summary>
      /// Each Initialise overload, and every other setter here, also stamps _dtLastChange, so
      /// LastChange shows when the task last reported anything.
      /// </summary>
      public void Initialise(string strName, int intTaskSize)
      {
         lock (_objLock)
         {
            _strName = strName;
            _intTaskSize = intTaskSize;
            _dtLastChange = DateTime.Now;
         }
      }

      public void Initialise(string strName)
      {
         lock (_objLock)
         {
            _strName = strName;
            _dtLastChange = DateTime.Now;
         }
      }

      public void Initialise(int intTaskSize)
      {
         lock (_objLock)
         {
            _intTaskSize = intTaskSize;
            _dtLastChange = DateTime.Now;
         }
      }

      public void SetMessageTemplate(string strMessage)
      {
         lock (_objLock)
         {
            _strMessageTemplate = strMessage;
            _dtLastChange = DateTime.Now;
         }
      }

      /// <summary>
      /// No range check is made against TaskSize; for example, position 30 of size 120 is stored as
      /// given.
      /// </summary>
      public void UpdateProgress(int intTaskPosition)
      {
         lock (_objLock)
         {
            _intTaskPosition = intTaskPosition;
            _dtLastChange = DateTime.Now;
         }
      }

      /// <summary>
      /// Ends the task rather than only recording the error: it finalises the monitor with Error
      /// status and clears the host, just as an exception caught by a wrapper does.
      /// </summary>
      public void UpdateError(Exception expError)
      {
         TaskComplete(expError);
      }
      #endregion ---- Public Members ----

      #region ---- Internal Interface ----
      internal void TaskStarted()
      {
         // The status moves to Executing first, then the start time and running flag are set under
         // the lock.
         _stStatus.State = ActionState.Status.Executing;
         lock (_objLock)
         {
            _dtLastChange = DateTime.Now;
            _dtStarted = _dtLastChange;
            _bRunning = true;
         }
      }

      internal void TaskAbandoned()
      {
         lock (_objLock)
         {
            _bRunning = false;
            _taskHost = null;
            _dtLastChange = DateTime.Now;
         }
         // The status change comes after the lock is released, so anything woken by the new state
         // already sees _bRunning false.
         _stStatus.SetStateElevate(ActionState.Status.Abandoned);
      }

      internal void TaskComplete()
      {
         lock (_objLock)
         {
            _bRunning = false;
            _taskHost = null;
            _dtLastChange = DateTime.Now;
            // This is the only place _dtComplete is set, so tasks that end by error or abandonment
            // keep a null Duration.
            _dtComplete = _dtLastChange;
         }
         _stStatus.SetStateElevate(ActionState.Status.Complete);
      }

      internal void TaskComplete(Exception expError)
      {
         // Defaults to Complete, so a null exception finishes the task normally.
         ActionState.Status stFinal = ActionState.Status.Complete;
         lock (_objLock)
         {
            if (expError != null)
            {
               if (_expError == null)
               {
                  _expError = expError;
               }
               stFinal = ActionState.Status.Error;
            }
            _bRunning = false;
            _taskHost = null;
            _dtLastChange = DateTime.Now;
         }
         _stStatus.SetStateElevate(stFinal);
      }

      internal string Name
      {
         get
         {
            lock (_objLock)
            {
               return _strName;
            }
         }
      }

      internal ActionState.Status Status
      {
         get
         {
            return _stStatus.State;
         }
      }

      internal int TaskPosition
      {
         get
         {
            lock (_objLock)
            {
               return _intTaskPosition;
            }
         }
      }

      internal int TaskSize
      {
         get
         {
            lock (_objLock)
            {
               return _intTaskSize;
            }
         }
      }

      internal int Age
      {
         get
         {
            lock (_objLock)
            {
               // Milliseconds since construction, truncated to int; for example, 1.5 s of age
               // gives 1500.
               return (int)(DateTime.Now - _dtCreated).TotalMilliseconds;
            }
         }
      }

      internal int? Duration
      {
         get
         {
            lock (_objLock)
            {
               if (_dtStarted.HasValue && _dtComplete.HasValue)
               {
                  return (int)(_dtComplete.Value - _dtStarted.Value).TotalMilliseconds;
               }
               return null;
            }
         }
      }

      internal DateTime? LastChange
      {
         get
         {
            lock (_objLock)
            {
               return _dtLastChange;
            }
         }
      }

      internal Exception Error
      {
         get
         {
            lock (_objLock)
            {
               return _expError;
            }
         }
      }

      internal string GetStatusMessage()
      {
         lock (_objLock)
         {
            if (_tpMessage == null)
            {
               // The token processor is built on first use and kept, with a resolver over this
               // monitor; the template is resolved while _objLock is held, and C# locks are
               // re-entrant on the same thread.
               _tpMessage = new TokenProcessor(new ObjectTokenResolver(this));
            }
            return _tpMessage.ResolveStringTokens(_strMessageTemplate, "#Missing#");
         }
      }

      /// <summary>
      /// The host is copied under the lock and Abandon is called outside it; for TaskDispatch hosts
      /// Abandon calls back into TaskAbandoned here.
      /// </summary>
      internal void Cancel()
      {
         ITask taskHost = null;
         lock (_objLock)
         {
            taskHost = _taskHost;
         }
         if (taskHost != null)
         {
            taskHost.Abandon();
         }
         else
            TaskAbandoned();
      }

      internal bool WaitCompleted(int intTimeout)
      {
         // A task counts as completed once its status is ordered after Executing, which covers
         // Complete, Error and Abandoned alike.
         return
            _stStatus.WaitForTest
               (
                  state => { return state > ActionState.Status.Executing; }
                  , intTimeout
               );
      }

      internal bool IsCompleted()
      {
         return
            _stStatus.TestState
               (
                  state => { return state > ActionState.Status.Executing; }
               );
      }

      internal bool IsSucessful()
      {
         // Only the Complete status counts as success; Error and Abandoned do not.
         return _stStatus.TestState(ActionState.Status.Complete);
      }
      #endregion ---- Internal Interface ----
      #endregion --- ITaskMonitor Members ---
   }

   /// <summary>
   /// Base for queued tasks: creates the monitor with itself as host and a tracker over that
   /// monitor, then offers CallComplete to subclasses.
   /// </summary>
   internal abstract class TaskDispatch<TParameter, TResult>: ITaskDispatch
      where TParameter: IParameter where TResult : IResult
   {
      private readonly Monitor<TParameter, TResult> _monitorExecute;
      private readonly ITracker<TResult> _trackerExecute;

      private readonly Action<ITracker<TResult>> _actComplete = null;

      protected TaskDispatch(TParameter message, Action<ITracker<TResult>> actComplete)
      {
         // Passing this as host means a Cancel from the tracker reaches this dispatch's Abandon
         // while the task is live.
         _monitorExecute = new Monitor<TParameter, TResult>(this, message);
         _trackerExecute = new Tracker<TParameter, TResult>(_monitorExecute);
         _actComplete = actComplete;
      }

      public Monitor<TParameter, TResult> Monitor
      {
         get { return _monitorExecute; }
      }

      public ITracker<TResult> Tracker
      {
         get { return _trackerExecute; }
      }

      #region ---- ITask Members ---
      public bool IsExecuting()
      {
         return _monitorExecute.Running;
      }

      public abstract object ExecutionObject { get; }

      public abstract void Execute(ITaskManager tmManager, ITaskExecutor teExecutor);

      public abstract void Abandon();
      #endregion ---- ITask Members ---

      /// <summary>
      /// Exceptions from the completion callback are swallowed so they cannot escape into the
      /// thread running Execute.
      /// </summary>
      protected void CallComplete()
      {
         if (_actComplete != null)
         {
            try
            {
               _actComplete.Invoke(_trackerExecute);
            }
            catch (Exception)
            {
               // Do nothing
            }
         }
      }
   }

   internal class TaskCallback<TParameter, TResult>: TaskDispatch<TParameter, TResult>
      where TParameter: IParameter where TResult : IResult
   {
      private readonly Action<Monitor<TParameter, TResult>> _actExecute;

      internal TaskCallback(TParameter message, Action<Monitor<TParameter, TResult>> actExecute, Action<ITracker<TResult>> actComplete)
         : base(message, actComplete)
      {
         _actExecute = actExecute;
      }

      #region ---- ITask Members ---
      public override object ExecutionObject
      {
         get { return _actExecute; }
      }

      /// <summary>
      /// The monitor is finalised on both paths before CallComplete, so the completion callback
      /// always sees the final status, result and error.
      /// </summary>
      public override void Execute(ITaskManager tmManager, ITaskExecutor teExecutor)
      {
         try
         {
            Monitor.TaskStarted();
            _actExecute.Invoke(Monitor);
            Monitor.TaskComplete();
         }
         catch (Exception exp)
         {
            Logging.Logging.WriteError("Executing task '" + _actExecute + "'.", "Callback Task", exp);
            Monitor.TaskComplete(exp);
         }
         CallComplete();
      }

      /// <summary>
      /// Only marks the monitor abandoned; a delegate that is already running is not interrupted.
      /// </summary>
      public override void Abandon()
      {
         Monitor.TaskAbandoned();
      }
      #endregion ---- ITask Members ---
   }

   internal class TaskEmbedded<TParameter, TResult>: TaskDispatch<TParameter, TResult>
      where TParameter: IParameter where TResult : IResult
   {
      private readonly IAsynAction<TParameter, TResult> _asynTask;

      internal TaskEmbedded(TParameter message, IAsynAction<TParameter, TResult> asynTask, Action<ITracker<TResult>> actComplete)
         : base(message, actComplete)
      {
         _asynTask = asynTask;
      }

      #region ---- ITask Members ---
      public override object ExecutionObject
      {
         get { return _asynTask; }
      }

      public override void Execute(ITaskManager tmManager, ITaskExecutor teExecutor)
      {
         try
         {
            Monitor.TaskStarted();
            _asynTask.Execute(Monitor);
            Monitor.TaskComplete();
         }
         catch (Exception exp)
         {
            Logging.Logging.WriteError("Executing task '" + _asynTask + "'.", "Embedded Task", exp);
            Monitor.TaskComplete(exp);
         }
         CallComplete();
      }

      public override void Abandon()
      {
         // The monitor is marked abandoned first, then the embedded action is told to abandon its
         // own work.
         Monitor.TaskAbandoned();
         _asynTask.Abandon();
      }
      #endregion ---- ITask Members ---
   }
}
