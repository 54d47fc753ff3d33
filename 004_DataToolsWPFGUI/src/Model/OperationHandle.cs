/*
 * Wraps one operation executor as a bindable list item that follows the clean task queued for it.
 * QueueTask gives the executor to the job manager and keeps the tracker it returns. CheckChanged
 * is then polled, for example by OperationHandleCollection.CheckStatus; it copies the tracker's
 * last-change time and raises Duration, Status and Message. Status and AgeMillSeconds feed
 * ShouldPurge, which tells the list when a finished handle can go. The open-location command works
 * out once whether the target is a file or a folder, then sends a show-file or open-folder message
 * through the application mediator.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Input;
using DataApp.Shared.Engine.AsyncOperations.JobExecution;
using DataApp.Shared.Engine.AsyncOperations.JobExecution.Interface;
using DataApp.Shared.Engine.AsyncOperations.JobExecution.Shared;
using DataApp.Shared.Engine.DataClean;
using DataTools.Engine.Operation.Interface;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Common;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.WPFGUI.Messages;
using WelmeLio.Core.Collections.List.Record.Interface;
using WelmeLio.Core.Encrypt.Hash.FNV;

namespace DataTools.WPFGUI.Model
{
  public class OperationHandle : NotificationObject, IListItem<long>, IIdenifiable<long>
  {
    private readonly IOperationExecutor _operationExecutor;
    /// <summary>
    /// Hash of source location, target location and target name, made once in the constructor. Two
    /// handles for the same paths get the same ID.
    /// </summary>
    private readonly long               _combinedID;
    private readonly DateTime           _dateTimeCreated;
    private          string             _outputLocation;
    private          Boolean            _outputFile;
    /// <summary>
    /// First and last tracker LastChange values seen by CheckChanged. QueueTask clears both, so
    /// Duration and age restart for a new task.
    /// </summary>
    private          DateTime?          _trackerFirstChange;
    private          DateTime?          _trackerLastChange;
    private          DataCleanTracker   _trackerTask;
    private          RelayCommand       _cmdOpenLocation;

    public OperationHandle(IOperationExecutor operationExecutor)
    {
      _operationExecutor = operationExecutor;
      _combinedID        = this.CreateHash();
      _dateTimeCreated   = DateTime.Now;
    }

    /// <summary>
    /// Null until CheckChanged has recorded a change. For example, a first change at 10:00:00 and a
    /// last at 10:00:05 give 5 seconds.
    /// </summary>
    public TimeSpan? Duration
    {
      get
      {
        if (_trackerFirstChange.HasValue && _trackerLastChange.HasValue)
        {
          return _trackerLastChange.Value - _trackerFirstChange.Value;
        }

        return null;
      }
    }

    /// <summary>
    /// Milliseconds since the last recorded change, or since the handle was built if no change has
    /// been seen yet.
    /// </summary>
    public Int32 AgeMillSeconds
    {
      get
      {
        DateTime tmWhen = DateTime.Now;
        return (Int32) (tmWhen - (_trackerLastChange ?? _dateTimeCreated)).TotalMilliseconds;
      }
    }

    public IOperationExecutor Source => _operationExecutor;
    public string DisplayName => _operationExecutor.Name;
    public string SourceLocation => _operationExecutor.SourceLocation;
    public string TargetName => _operationExecutor.TargetName;
    public string TargetLocation => _operationExecutor.TargetLocation;
    /// <summary>
    /// Pending until a task is queued. A finished task (complete, canceled or error) with any row
    /// errors reports Error, so a run that completed with 3 bad rows shows as Error. Other states
    /// pass through unchanged.
    /// </summary>
    public ActionState.Status Status
    {
      get
      {
        if (_trackerTask == null)
          return ActionState.Status.Pending;

        switch (_trackerTask.Status)
        {
          case ActionState.Status.Complete:
          case ActionState.Status.Canceled:
          case ActionState.Status.Error:
            if (_trackerTask.ErrorCount > 0)
            {
              return ActionState.Status.Error;
            }
            break;
        }

        return _trackerTask.Status;
      }
    }

    public String Message => this.MakeStatusMessage();
    /// <summary>
    /// The executor is handed over through an as-cast to IDataCleanTask. The tracker that comes
    /// back replaces any earlier one.
    /// </summary>
    public DataCleanTracker QueueTask(JobExecuteManager jobExecuteManager)
    {
      var queueTask = _operationExecutor as IDataCleanTask;
      _trackerTask        = jobExecuteManager.QueueCleanTask(queueTask);
      _trackerLastChange  = null;
      _trackerFirstChange = null;
      return _trackerTask;
    }

    /// <summary>
    /// Returns false when nothing is queued or the task has already completed. Otherwise it cancels
    /// the tracker, asks the manager to kill the task and returns true.
    /// </summary>
    public Boolean Cancel(JobExecuteManager jobExecuteManager)
    {
      if (_trackerTask == null)
        return false;

      if (_trackerTask.IsCompleted())
        return false;

      _trackerTask.Cancel();
      jobExecuteManager.KillCleanTask(_trackerTask);
      return true;
    }

    /// <summary>
    /// forceUpdate raises the notifications even when LastChange has not moved, so the UI refreshes
    /// straight after a cancel. The first change seen becomes the start point for Duration.
    /// </summary>
    public Boolean CheckChanged(Boolean forceUpdate)
    {
      if (_trackerTask == null)
        return false;

      if (forceUpdate || _trackerLastChange != _trackerTask.LastChange)
      {
        if (_trackerFirstChange == null)
          _trackerFirstChange = _trackerTask.LastChange;
        _trackerLastChange = _trackerTask.LastChange;

        RaisePropertyChanged("Duration");
        RaisePropertyChanged("Status");
        RaisePropertyChanged("Message");
        return true;
      }

      return false;
    }

    /// <summary>
    /// Both ages are in milliseconds and are compared with AgeMillSeconds. Errors use warningAge,
    /// so they can stay longer. For example, with normalAge 1000, a complete handle last changed
    /// 1200 ms ago returns true. Pending, executing and any other status are never purged.
    /// </summary>
    public Boolean ShouldPurge(Int32 normalAge, Int32 warningAge)
    {
      switch (this.Status)
      {
        case ActionState.Status.Pending:
        case ActionState.Status.Executing: return false;
        case ActionState.Status.Complete:
        case ActionState.Status.Canceled: return this.AgeMillSeconds >= normalAge;
        case ActionState.Status.Error:  return this.AgeMillSeconds >= warningAge;
      }

      return false;
    }

    public long ID => _combinedID;
    /// <summary>
    /// The command is built on first access and reused after that.
    /// </summary>
    public ICommand CommandOpenLocation => _cmdOpenLocation ?? (_cmdOpenLocation = new RelayCommand(this.ActionOpenLocation, this.CanOpenLocation));

    public DateTime Created => _dateTimeCreated;
    /// <summary>
    /// An empty location does nothing. An existing file is shown, and any other location is opened
    /// as a folder.
    /// </summary>
    private void ActionOpenLocation(Object objParams)
    {
      var strFile = this.CheckOutputLocation();
      if (String.IsNullOrEmpty(strFile))
        return;

      if (_outputFile)
      {
        ZoneApplication.Current.Mediator.SendOne(this, new MsgShowFile(strFile));
        return;
      }

      ZoneApplication.Current.Mediator.SendOne(this, new MsgOpenFolder(strFile));
    }

    /// <summary>
    /// Enabled only when Status is Complete, which excludes completed runs that had row errors, and
    /// only when a location resolves.
    /// </summary>
    private Boolean CanOpenLocation(Object objParams)
    {
      if (this.Status != ActionState.Status.Complete)
        return false;

      return !String.IsNullOrEmpty(this.CheckOutputLocation());
    }
    
    private Int64 CreateHash()
    {
      // Joins the three executor strings with "/" separators before hashing.
      return GetInt64HashCode(_operationExecutor?.SourceLocation + "/" + _operationExecutor?.TargetLocation + "/" + _operationExecutor?.TargetName);
    }

    /// <summary>
    /// 64-bit FNV-1a over the UTF-16 bytes of the text. The first 8 bytes of the hash are read as
    /// an Int64, and empty or null text gives 0.
    /// </summary>
    private Int64 GetInt64HashCode(string strText)
    {
      var iHashCode = (Int64) 0;
      if (!String.IsNullOrEmpty(strText))
      {
        var fnv  = new FNV1a(64);
        var bytes = Encoding.Unicode.GetBytes(strText);
        iHashCode = BitConverter.ToInt64(fnv.ComputeHash(bytes), 0);
      }

      return iHashCode;
    }

    /// <summary>
    /// The result, including an empty one, is cached in _outputLocation and returned on every later
    /// call, so a file that appears afterwards is not picked up. The checks run in this order: an
    /// existing file, an existing directory, then the parent directory of the target. For example,
    /// a target of C:\out\r.csv that was not written, with C:\out existing, returns C:\out as a
    /// folder.
    /// </summary>
    private String CheckOutputLocation()
    {
      if (_outputLocation != null)
        return _outputLocation;

      _outputLocation = _operationExecutor?.TargetLocation;
      if (!String.IsNullOrEmpty(_outputLocation))
      {
        if (File.Exists(_outputLocation))
        {
          _outputFile = true;
          return _outputLocation;
        }

        if (Directory.Exists(_outputLocation))
        {
          _outputFile = false;
          return _outputLocation;
        }
      }

      if (!String.IsNullOrEmpty(_outputLocation))
      {
        _outputLocation = Path.GetDirectoryName(_outputLocation);
        if (Directory.Exists(_outputLocation))
        {
          _outputFile = false;
          return _outputLocation;
        }
      }

      _outputLocation = String.Empty;
      _outputFile     = false;
      return _outputLocation;
    }

    // Friendly message to use in the UI
    private String MakeStatusMessage()
    {
      if (_trackerTask == null)
        return String.Empty;

      // Builds status text plus a row count where it applies. For example, Executing with RowCount
      // 1200 and ErrorCount 3 gives "Processing row 1200, 3 row errors". Error gives "Error: "
      // followed by the tracker message, with no row count.
      var sb      = new StringBuilder();
      var bSetEnd = false;
      switch (_trackerTask.Status)
      {
        // Process
        case ActionState.Status.Pending:
        default: sb.Append("Pending"); break;
        case ActionState.Status.Executing:
          sb.Append("Processing row ");
          bSetEnd = true;
          break;

        // Complete
        case ActionState.Status.Canceled:
          sb.Append("Canceled at ");
          bSetEnd = true;
          break;
        case ActionState.Status.Complete:
          sb.Append("Complete at ");
          bSetEnd = true;
          break;
        case ActionState.Status.Error:
          sb.Append("Error: ");
          sb.Append(_trackerTask.Message);
          break;
      }

      if (bSetEnd)
      {
        sb.Append(_trackerTask.RowCount);
      }

      // Every branch above appends text, so the separator is always added before the error count.
      if (_trackerTask.ErrorCount > 0)
      {
        if (sb.Length > 0)
          sb.Append(", ");

        sb.Append(_trackerTask.ErrorCount);
        sb.Append(" row errors");
      }

      return sb.ToString();
    }
  }
}
