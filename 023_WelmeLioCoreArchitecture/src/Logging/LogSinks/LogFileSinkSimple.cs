/*
 * Appends formatted log messages to a named file. The file is opened on the first write and kept
 * open until the sink is disposed. Each write runs under a lock and is retried up to five times,
 * with 50 ms pauses, when opening or writing throws; exceptions never reach the caller. A counter
 * kept across calls tracks writes that failed every attempt. Once it passes 20, a failing write
 * gives up after a single attempt.
 */
using System;
using System.Linq;
using System.IO;
using System.Threading;
using WelmeLio.Core.Architecture.Logging.Components;
using WelmeLio.Core.Architecture.Logging.Formater;

namespace WelmeLio.Core.Architecture.Logging.LogSinks
{
    public class LogFileSinkSimple : LogSink
    {
        private readonly TextFormaterHorizontal _tfhFormatter;
        private readonly object _syncLock = new object();
        private readonly string _fileName;
        private FileStream _fsLog;
        private StreamWriter _swOutput;
        /// <summary>
        /// Counts consecutive writes that failed every attempt; any successful write resets it to
        /// 0.
        /// </summary>
        private int _intRetryLoad;

        /// <summary>
        /// This constructor accepts every message type.
        /// </summary>
        public LogFileSinkSimple(string fileName)
        : base(MessageType.All)
        {
            _tfhFormatter = new TextFormaterHorizontal(this.ExtraInfoProcessor);
            this._fileName = fileName;
        }

        public LogFileSinkSimple(MessageType mtFilter, string fileName)
        : base(mtFilter)
        {
            _tfhFormatter = new TextFormaterHorizontal(this.ExtraInfoProcessor);
            this._fileName = fileName;
        }

        public LogFileSinkSimple(MessageType mtFilter, AdditionalInfo aiExtraInfo, string fileName)
        : base(mtFilter, aiExtraInfo)
        {
            _tfhFormatter = new TextFormaterHorizontal(this.ExtraInfoProcessor);
            this._fileName = fileName;
        }

        protected override void DisposeObject(bool bDisposing)
        {
            // Releases the writer and the file before base disposal.
            Output_Close();
            base.DisposeObject(bDisposing);
        }

        #region ILogSink Members
        public override void WriteMessage(LogMessage lmMessage, MessageType mtOut)
        {
            lock (_syncLock)
            {
                // Each failure costs a 50 ms sleep, so a write that fails all five attempts blocks
                // other writers for about 250 ms while the lock is held.
                int intRetry = 5;

                while (intRetry > 0)
                {
                    try
                    {
                        if (Output_Open())
                        {
                            _tfhFormatter.OpenMessage(lmMessage, this.MakeExtraInfo(AdditionalInfo.None));
                            _tfhFormatter.WriteLine(lmMessage);
                            _tfhFormatter.CloseMessage(true);

                            _tfhFormatter.OutputBuffer(_swOutput);
                            _swOutput.WriteLine();

                            _swOutput.Flush();
                        }
                        // Reached after a successful write, or when no writer exists; both count
                        // as success below.
                        break;
                    }
                    catch (Exception) // severe eat error here;
                    {
                        // After more than 20 fully failed writes in a row, a failure ends the loop
                        // at once, so each write then costs one attempt and no sleeps.
                        if (_intRetryLoad > 20)
                        {
                            intRetry = 0;
                        }
                        else
                        {
                            Thread.Sleep(50);
                            intRetry--;
                        }
                    }
                }

                // intRetry is still positive only when the loop ended through break.
                if (intRetry > 0)
                {
                    _intRetryLoad = 0;
                    return;
                }
                _intRetryLoad++;
            }
        }
        #endregion ILogSink Members

        private bool Output_Open()
        {
            if (_fsLog == null)
            {
                try
                {
                    // Append mode creates the file if it is missing and writes at its end;
                    // FileShare.Read lets others read the file while this sink keeps it open.
                    _fsLog = new FileStream(_fileName, FileMode.Append, FileAccess.Write, FileShare.Read);

                    _swOutput = new StreamWriter(_fsLog);
                }
                catch
                {
                    // A partial open is undone so the next attempt starts from scratch, and the
                    // exception is rethrown to drive the retry loop.
                    Output_Close();
                    throw;
                }
            }

            return (_swOutput != null);
        }

        private void Output_Close()
        {
            // Each close is guarded on its own, so a failure disposing the writer still lets the
            // stream close; both fields are then nulled so the next write reopens the file.
            try
            {
                if (_swOutput != null) { _swOutput.Dispose(); }
            }
            catch (Exception) // severe eat any close errors
            { }

            try
            {
                if (_fsLog != null) { _fsLog.Close(); }
            }
            catch (Exception) // severe eat any close errors
            { }

            _swOutput = null;
            _fsLog = null;
        }
    }
}
