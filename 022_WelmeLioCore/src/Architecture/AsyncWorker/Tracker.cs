/*
 * Gives callers a read-only view of a task's Monitor, forwarding each member to the monitor's
 * internal counterpart. Result and WaitComplete rethrow the error the task recorded, instead of
 * returning a value or waiting.
 */
using System;

namespace WelmeLio.Core.Architecture.AsyncWorker
{
   public class Tracker<TParameter, TResult>: Architecture.Interface.ITracker<TResult>
      where TParameter: Architecture.Interface.IParameter where TResult: Architecture.Interface.IResult
   {
      private readonly Monitor<TParameter, TResult> _monitorTrack;

      internal Tracker(Monitor<TParameter, TResult> trackerExecute)
      {
         _monitorTrack = trackerExecute;
      }

      #region --- IDisposable Interface Members ---
      public void Dispose()
      {
      }
      #endregion --- IDisposable Interface Members ---

      #region --- ITaskTracker Members ---
      #region ---- Public Members ----
      /// <summary>
      /// Throws the stored exception object when the task failed; throw with an existing exception
      /// resets its stack trace.
      /// </summary>
      public TResult Result
      {
         get
         {
            if (_monitorTrack.Error != null)
               throw _monitorTrack.Error;
            return _monitorTrack.Result;
         }
      }

      public string Name
      {
         get { return _monitorTrack.Name; }
      }

      public ActionState.Status Status
      {
         get { return _monitorTrack.Status; }
      }

      public int TaskPosition
      {
         get { return _monitorTrack.TaskPosition; }
      }

      public int TaskSize
      {
         get { return _monitorTrack.TaskSize; }
      }

      public int Age
      {
         get { return _monitorTrack.Age; }
      }

      public int? Duration
      {
         get { return _monitorTrack.Duration; }
      }

      public DateTime? LastChange
      {
         get { return _monitorTrack.LastChange; }
      }

      public string GetStatusMessage()
      {
         return _monitorTrack.GetStatusMessage();
      }

      /// <summary>
      /// Cancellation goes through the monitor, which asks the task host to abandon or marks itself
      /// abandoned once the host is gone.
      /// </summary>
      public void Cancel()
      {
         _monitorTrack.Cancel();
      }

      /// <summary>
      /// The error is checked only before waiting, and the wait's result is discarded, so a timeout
      /// and an error raised during the wait both return silently.
      /// </summary>
      public void WaitComplete(int intTimeOut)
      {
         if (_monitorTrack.Error != null)
            throw _monitorTrack.Error;
         _monitorTrack.WaitCompleted(intTimeOut);
      }

      public bool IsCompleted()
      {
         return _monitorTrack.IsCompleted();
      }

      public bool IsSucessful()
      {
         return _monitorTrack.IsSucessful();
      }
      #endregion ---- Public Members ----
      #endregion --- ITaskTracker Members ---
   }
}
