using WelmeLio.Core.Architecture.Logging.Components;
using WelmeLio.Core.Architecture.Logging.Formater;

using System;
using System.Diagnostics;


namespace WelmeLio.Core.Architecture.Logging.LogSinks
{
    /// <summary>
    /// Sink for direct writing into the native Win NT logging system
    /// </summary>
    public class EventLogSink : LogSink
    {
        #region Other

        private readonly TextFormaterVirtical _tfvFormatter;

        private EventLog _eventLog;

        #endregion

        #region Constructors

        /// <summary>
        /// Initialize log object
        /// </summary>
        public EventLogSink(MessageType mtFilter, string strSourceName) :
            this(mtFilter, AdditionalInfo.All, "Application", strSourceName) { }

        /// <summary>
        /// Initialize log object
        /// </summary>
        public EventLogSink(MessageType mtFilter, AdditionalInfo aiExtraInfo, string strSourceName) :
            this(mtFilter, aiExtraInfo, "Application", strSourceName) { }

        /// <summary>
        /// Initialize log object
        /// </summary>
        public EventLogSink(MessageType mtFilter, string strLogName, string strSourceName) :
            this(mtFilter, AdditionalInfo.All, strLogName, strSourceName) { }

        /// <summary>
        /// Initialize log object
        /// </summary>
        public EventLogSink(MessageType mtFilter, AdditionalInfo aiExtraInfo, string strLogName,
            string strSourceName) : base(mtFilter, aiExtraInfo)
        {
            // The formatter gets ExtraInfoProcessor from the base, so it must be built after the
            // base constructor has run.
            _tfvFormatter = new TextFormaterVirtical(ExtraInfoProcessor);
            // Creating a source needs rights to write the registry; a missing source with too few
            // rights makes this constructor throw.
            if (!EventLog.SourceExists(strSourceName))
            {
                // The source is bound to strLogName only when created here; an existing source
                // keeps whatever log it already belongs to.
                EventLog.CreateEventSource(new EventSourceCreationData(strSourceName, strLogName));
            }

            _eventLog = new EventLog();
            _eventLog.Log = strLogName;
            _eventLog.Source = strSourceName;
            _eventLog.MachineName = Environment.MachineName;
        }

        #endregion

        /// <summary>
        /// Closes the underlying event log
        /// </summary>
        protected override void DisposeObject(bool bDisposing)
        {
            // The null check and reset make a second dispose a no-op.
            if (_eventLog != null)
            {
                _eventLog.Close();
                _eventLog = null;
            }

            base.DisposeObject(bDisposing);
        }

        #region Properties

        /// <summary>
        /// Class supports extra infos and filtering
        /// </summary>
        protected override AdditionalInfo SinkNativeExtraInfo
        {
            get
            {
                // These are left to the event log itself, which records time, user and computer
                // for each entry.
                return AdditionalInfo.TimeStamp |
                       AdditionalInfo.UserName |
                       AdditionalInfo.ComputerName;
            }
        }

        #endregion

        #region Write

        /// <summary>
        /// Let's write with native Win NT mechanism
        /// </summary>
        public override void WriteMessage(LogMessage lmMessage, MessageType mtOut)
        {
            EventLogEntryType eltType = EventLogEntryType.Information;
            // Error is tested last, so a type carrying both Warning and Error flags is written as
            // an error; no flag gives Information.
            if ((mtOut & MessageType.Warning) != 0)
                eltType = EventLogEntryType.Warning;

            if ((mtOut & MessageType.Error) != 0)
                eltType = EventLogEntryType.Error;

            // Yes... in order to *not* use any native formaters
            _tfvFormatter.OpenMessage(lmMessage, MakeExtraInfo(AdditionalInfo.None));
            _tfvFormatter.WriteLine(lmMessage);
            _tfvFormatter.CloseMessage(true);

            _eventLog.WriteEntry(_tfvFormatter.GetBuffer(), eltType);
        }

        #endregion
    }
}
