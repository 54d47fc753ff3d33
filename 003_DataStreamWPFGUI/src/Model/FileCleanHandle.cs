/*
 * Wraps one source/target descriptor pair as a list row for a data-clean job, with a stable 64-bit
 * ID, a display status and message, and a command that opens the output file or its folder. A
 * handle is built from a descriptor pair, a tracker or a pair with a known conflict state.
 * QueueTask hands the pair to the job manager and keeps the returned tracker. The caller then
 * polls CheckChanged, which copies the tracker's last-change time and raises change notices for
 * Duration, Status and Message. ShouldPurge uses the age since that last change to decide when a
 * finished row can be dropped.
 */
using DataApp.Shared.Engine.AsyncOperations.JobExecution;
using DataApp.Shared.Engine.AsyncOperations.JobExecution.Shared;
using DataApp.Shared.Engine.DataClean;
using DataApp.Shared.Engine.Exchange.Constant;
using DataApp.Shared.Engine.Exchange.Model;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Collections.List.Record.Interface;
using WelmeLio.Core.Common;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.WPFGUI.Messages;
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Input;
using WelmeLio.Core.Encrypt.Hash.FNV;

namespace DataStream.WPFGUI.Model
{
    public class FileCleanHandle : NotificationObject, IListItem<long>
    {
        private readonly ISourceDescriptor _sourceDescriptor;
        private readonly ITargetDescriptor _targetDescriptor;
        private readonly ConflictState _conflictState;
        private readonly long _combinedID;
        private readonly DateTime _dateTimeCreated;
        private string _outputLocation;
        private bool _outputFile;
        private DateTime? _trackerFirstChange;
        private DateTime? _trackerLastChange;
        private DataCleanTracker _trackerTask;

        private RelayCommand _cmdOpenLocation;

        /// <summary>
        /// Backs Clone. The copy shares the original's descriptors, conflict state, ID and creation
        /// time; other fields start at their defaults.
        /// </summary>
        private FileCleanHandle(FileCleanHandle objCopy)
        {
            _sourceDescriptor = objCopy._sourceDescriptor;
            _targetDescriptor = objCopy._targetDescriptor;
            _conflictState = objCopy._conflictState;

            _combinedID = objCopy._combinedID;
            _dateTimeCreated = objCopy._dateTimeCreated;
            _conflictState = objCopy._conflictState;
        }

        public FileCleanHandle(ISourceDescriptor sourceDescriptor, ITargetDescriptor targetDescriptor)
        {
            _sourceDescriptor = sourceDescriptor;
            _targetDescriptor = targetDescriptor;
            _conflictState = ConflictState.Unaffected;
            // CreateHash reads both descriptor fields, so they must be assigned before this call.
            _combinedID = this.CreateHash();
            _dateTimeCreated = DateTime.Now;
        }
        public FileCleanHandle(DataCleanTracker tracker)
        {
            _sourceDescriptor = tracker.Source;
            _targetDescriptor = tracker.Target;
            _conflictState = ConflictState.Unaffected;
            _combinedID = this.CreateHash();
            _dateTimeCreated = DateTime.Now;
            _trackerTask = tracker;
        }
        public FileCleanHandle(DescriptorPair descriptorPair)
        {
            _sourceDescriptor = descriptorPair.Source;
            _targetDescriptor = descriptorPair.Target;
            _conflictState = descriptorPair.StateConflict;
            _combinedID = this.CreateHash();
            _dateTimeCreated = DateTime.Now;
        }

        #region " Properties "
        public long ID
        {
            get { return _combinedID; }
        }
        public DateTime Created
        {
            get { return _dateTimeCreated; }
        }

        public ISourceDescriptor Source
        {
            get { return _sourceDescriptor; }
        }
        public ITargetDescriptor Target
        {
            get { return _targetDescriptor; }
        }
        public ConflictState StateConflict
        {
            get { return _conflictState; }
        }
        /// <summary>
        /// Prefers the target name and falls back to the source name when there is no target.
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (_targetDescriptor != null)
                {
                    return (_targetDescriptor.Name);
                }
                return _sourceDescriptor.Name;
            }
        }

        public bool HaveTarget
        {
            get { return (_targetDescriptor != null); }
        }
        public string SourceName
        {
            get { return _sourceDescriptor.Name; }
        }
        public string SourceLocation
        {
            get { return _sourceDescriptor.Location; }
        }

        public string TargetName
        {
            get
            {
                if (_targetDescriptor != null)
                {
                    return _targetDescriptor.Name;
                }
                return "[No Target]";
            }
        }
        public string TargetLocation
        {
            get
            {
                if (_targetDescriptor != null)
                {
                    return _targetDescriptor.LocationName;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Conflict states Byepass and DuplicateTarget always report Error, whatever the tracker
        /// says. With no tracker the row is Pending. A finished tracker with row errors is shown as
        /// Error, so Complete with ErrorCount 3 becomes Error.
        /// </summary>
        public ActionState.Status Status
        {
            get
            {
                switch (this.StateConflict)
                {
                    case ConflictState.Byepass:
                    case ConflictState.DuplicateTarget:
                        return ActionState.Status.Error;
                    default:
                        // Fall and use task state
                        break;
                }
                if (_trackerTask == null)
                {
                    return ActionState.Status.Pending;
                }
                switch (_trackerTask.Status)
                {
                    case ActionState.Status.Complete:
                    case ActionState.Status.Canceled:
                    case ActionState.Status.Error:
                        if (_trackerTask.ErrorCount > 0)
                        {
                            return ActionState.Status.Error;
                        }
                        return _trackerTask.Status;

                    default:
                        return _trackerTask.Status;
                }
            }
        }
        /// <summary>
        /// Null until CheckChanged has recorded both a first and a last change. The span runs from
        /// the first change seen after queueing to the latest one.
        /// </summary>
        public TimeSpan? Duration
        {

            get
            {
                if ((_trackerFirstChange == null || _trackerLastChange == null))
                {
                    return null;
                }
                return (_trackerLastChange.Value - _trackerFirstChange.Value);
            }
        }

        /// <summary>
        /// Milliseconds since the last tracker change, or since the handle was created if no change
        /// has been seen. ShouldPurge compares this against its age limits.
        /// </summary>
        public int AgeMillSeconds
        {
            get
            {
                DateTime dtNow = DateTime.Now;

                TimeSpan tsLast = dtNow - (_trackerLastChange ?? _dateTimeCreated);

                return (int)tsLast.TotalMilliseconds;
            }
        }
        public string Message
        {
            get { return (this.MakeStatusMessage()); }
        }
        #endregion

        #region " Methods "

        /// <summary>
        /// Only an Unaffected pair is queued. Otherwise the existing tracker, possibly null, is
        /// returned unchanged. Clearing both change times restarts Duration for the new task.
        /// </summary>
        public DataCleanTracker QueueTask(JobExecuteManager jobExecuteManager, DataCleanExecutor cleanerExecutor)
        {
            if (StateConflict == ConflictState.Unaffected)
            {
                _trackerTask = jobExecuteManager.QueueCleanTask(this.Source, this.Target, cleanerExecutor);
                _trackerLastChange = null;
                _trackerFirstChange = null;
            }
            return _trackerTask;
        }
        /// <summary>
        /// Returns false when there is nothing to stop: no tracker, or a tracker that has already
        /// completed. Otherwise it marks the tracker canceled, then asks the manager to stop the
        /// task.
        /// </summary>
        public bool Cancel(JobExecuteManager jobExecuteManager)
        {
            if (_trackerTask == null)
            {
                return false;
            }
            if (_trackerTask.IsCompleted())
            {
                return false;
            }
            _trackerTask.Cancel();
            jobExecuteManager.KillCleanTask(_trackerTask);
            return true;
        }

        /// <summary>
        /// Returns true only when it raised change notices. The first change time is set once, on
        /// the first detected change, and stays fixed after that.
        /// </summary>
        public bool CheckChanged(bool forceUpdate)
        {
            if (_trackerTask == null)
            {
                return false;
            }

            // Note: Using refresh to identify any additional action added that should be tracked against this handle 
            //   - May be able to resolve this in another class using the job/action hooks into actions, but a manual refresh provides same results
            if ((forceUpdate) || (_trackerLastChange != _trackerTask.LastChange))
            {
                if (_trackerFirstChange == null)
                {
                    _trackerFirstChange = _trackerTask.LastChange;
                }
                _trackerLastChange = _trackerTask.LastChange;

                RaisePropertyChanged("Duration");
                RaisePropertyChanged("Status");
                RaisePropertyChanged("Message");
                return true;
            }
            return false;
        }
        /// <summary>
        /// Only finished rows are purged. Complete and Canceled use normalAge, and Error uses
        /// warningAge. For example, with normalAge 5000, a Complete row last changed 6000 ms ago
        /// returns true. Pending and Executing rows always return false.
        /// </summary>
        public bool ShouldPurge(int normalAge, int warningAge)
        {
            switch (this.Status)
            {
                case ActionState.Status.Complete:
                case ActionState.Status.Canceled:
                    // Age based on accepted status
                    return (this.AgeMillSeconds >= normalAge);

                case ActionState.Status.Error:
                    // Age based on error status
                    return (this.AgeMillSeconds >= warningAge);

                default:
                    return false;
            }
        }
        public FileCleanHandle Clone()
        {
            return (new FileCleanHandle(this));
        }
        #endregion

        #region " Commands "
        /// <summary>
        /// Created once on first access; the WPF binding asks CanOpenLocation to enable it.
        /// </summary>
        public ICommand CommandOpenLocation
        {
            get { return _cmdOpenLocation ?? (_cmdOpenLocation = new RelayCommand(this.ActionOpenLocation, this.CanOpenLocation)); }
        }

        //
        // Action
        //
        private void ActionOpenLocation(object objParams)
        {
            string strLocation = this.CheckOutputLocation();
            if (string.IsNullOrEmpty(strLocation))
            {
                return;
            }
            if (_outputFile)
            {
                ZoneApplication.Current.Mediator.SendOne(this, new MsgShowFile(strLocation));
            }
            else
            {
                ZoneApplication.Current.Mediator.SendOne(this, new MsgOpenFolder(strLocation));
            }
        }

        //
        // Validation
        //
        private bool CanOpenLocation(object objParams)
        {
            if (this.Status != ActionState.Status.Complete)
            {
                return false;
            }

            string strPath = this.CheckOutputLocation();
            return (!string.IsNullOrEmpty(strPath));
        }
        #endregion
        #region " Tools "

        /// <summary>
        /// Builds the key from profile ID, location and name of the source, plus those of the
        /// target when present. Null parts format as empty, so a source-only key is never empty and
        /// the hash is always computed.
        /// </summary>
        private long CreateHash()
        {
            if (_targetDescriptor == null)
            {
                return GetInt64HashCode(string.Format("{0}/{1}/{2}", _sourceDescriptor?.Instance?.ProfileID, _sourceDescriptor?.Location, _sourceDescriptor?.Name));
            }

            return GetInt64HashCode(string.Format("{0}/{1}/{2}:{3}/{4}/{5}", _sourceDescriptor?.Instance?.ProfileID, _sourceDescriptor?.Location, _sourceDescriptor?.Name, _targetDescriptor?.Profile?.ProfileID, _targetDescriptor?.Location, _targetDescriptor?.Name));
        }
        /// <summary>
        /// Hashes the UTF-16 bytes of the text with 64-bit FNV-1a and reads the first 8 bytes as a
        /// long. Null or empty text gives 0.
        /// </summary>
        private long GetInt64HashCode(string strText)
        {
            long intReturn = 0;

            if (!string.IsNullOrEmpty(strText))
            {
                FNV1a hashFNV = new FNV1a(64);
                byte[] aryText = Encoding.Unicode.GetBytes(strText);
                byte[] aryHashText = hashFNV.ComputeHash(aryText);

                intReturn = BitConverter.ToInt64(aryHashText, 0);
            }
            return intReturn;
        }

        /// <summary>
        /// Resolves once and caches the result, including an empty result, so later calls never
        /// touch the file system again. Target Location is tried first, then LocationName. An
        /// existing file is used as it is. Otherwise its parent directory is used if that directory
        /// exists. For example, a missing C:\out\a.csv with an existing C:\out resolves to folder
        /// C:\out.
        /// </summary>
        private string CheckOutputLocation()
        {
            if (_outputLocation != null)
            {
                return _outputLocation;
            }
            if (_targetDescriptor != null)
            {
                _outputLocation = _targetDescriptor.Location;
                if (String.IsNullOrEmpty(_outputLocation))
                {
                    _outputLocation = _targetDescriptor.LocationName;
                }
                if (!String.IsNullOrEmpty(_outputLocation) && File.Exists(_outputLocation))
                {
                    _outputFile = true;
                    return _outputLocation;
                }
                if (!String.IsNullOrEmpty(_outputLocation))
                {
                    // GetDirectoryName returns null for a root path, and Directory.Exists(null) is
                    // false, so that case falls through to the empty result.
                    _outputLocation = Path.GetDirectoryName(_outputLocation);
                    if (Directory.Exists(_outputLocation))
                    {
                        _outputFile = false;
                        return _outputLocation;
                    }
                }
            }

            _outputLocation = string.Empty;
            _outputFile = false;
            return _outputLocation;
        }
        /// <summary>
        /// Conflict messages take priority over tracker state. The tracker branch uses the raw
        /// tracker status, so a completed task with errors reads like "Complete at 1200, 3 row
        /// errors" while Status shows Error.
        /// </summary>
        private string MakeStatusMessage()
        {
            switch (this.StateConflict)
            {
                case ConflictState.Unaffected:      // Fall and use task state
                    break;

                case ConflictState.Byepass:
                    return "The source and target are the same";

                case ConflictState.DuplicateTarget:
                    return "'" + this.Target.Name + "' is used by more than one source";
            }
            if (_trackerTask == null)
            {
                return string.Empty;
            }
            StringBuilder sbText = new StringBuilder();
            bool blnRows = false;

            switch (_trackerTask.Status)
            {
                case ActionState.Status.Executing:
                    {
                        sbText.Append("Processing row ");
                        blnRows = true;
                        break;
                    }
                case ActionState.Status.Canceled:
                    {
                        sbText.Append("Canceled at ");
                        blnRows = true;
                        break;
                    }
                case ActionState.Status.Complete:
                    {
                        sbText.Append("Complete at ");
                        blnRows = true;
                        break;
                    }
                case ActionState.Status.Error:
                    {
                        sbText.Append("Error: ");
                        sbText.Append(_trackerTask.Message);
                        break;
                    }
                case ActionState.Status.Pending:
                default:
                    {
                        sbText.Append("Pending");
                        break;
                    }
            }
            // The row count completes "Processing row", "Canceled at" or "Complete at".
            if (blnRows)
            {
                sbText.Append(_trackerTask.RowCount);
            }
            if (_trackerTask.ErrorCount > 0)
            {
                if (sbText.Length > 0)
                {
                    sbText.Append(", ");
                }
                sbText.Append(_trackerTask.ErrorCount);
                sbText.Append(" row errors");
            }

            return sbText.ToString();
        }
        #endregion
    }
}
