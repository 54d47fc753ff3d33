using System;
using System.Linq;
using System.IO;

namespace WelmeLio.Core.Logging.Components
{
    /// <summary>
    /// Every public member takes _objLock, so writes, rotation and cleanup never interleave.
    /// </summary>
    public class LogFile : IDisposable
    {
        private readonly object _objLock = new object();
        private bool _bDisposed = false;
        private readonly PeriodicFileName _periodicFileName;
        /// <summary>
        /// -1 means no file is open.
        /// </summary>
        private long _lngRotationStamp = -1L;
        private FileStream _fsLog = null;
        private StreamWriter _swOutput = null;

        #region Constructors
        public LogFile(string strDirectory, string strStub)
        {
            _periodicFileName = new PeriodicFileName(strDirectory, strStub);
        }

        public LogFile(string strDirectory)
        {
            _periodicFileName = new PeriodicFileName(strDirectory);
        }

        public LogFile()
        {
            _periodicFileName = new PeriodicFileName();
        }

        ~LogFile()
        {
            Dispose(false);
        }
        #endregion

        #region IDisposable implementation
        /// <summary>
        /// Use this to cleanup your object within the same thread.
        /// Optional: If used it'll close the log file.
        /// </summary>
        public void Dispose()
        {
            Dispose(true); // true => user called
            GC.SuppressFinalize(this); // see http://stackoverflow.com/a/2225659
        }

        /// <summary>
        /// User called or GC.
        /// </summary>
        /// <param name="bUserCalled"></param>
        protected void Dispose(bool bUserCalled)
        {
            // The finalizer path leaves the streams alone, since they may already have been
            // finalized. It only marks the object disposed.
            if (bUserCalled)
            {
                lock (_objLock)
                {
                    Output_Close();
                }
            }

            _bDisposed = true;
        }
        #endregion

        #region Public members
        /// <summary>
        /// Called in lieu of a full Dispose.
        /// So the developer is sure that this object cannot be used anymore.
        /// </summary>
        public void Close()
        {
            Dispose();
        }

        /// <summary>
        /// Read-only property to retrieve the file name generator used by this object.
        /// </summary>
        public PeriodicFileName PeriodicFileName
        {
            get
            {
                lock (_objLock)
                {
                    _DisposedCheck();
                    return _periodicFileName;
                }
            }
        }

        /// <summary>
        /// Read-only property to retrieve the actual directory path on disk that this
        /// object uses to record log files.
        /// </summary>
        public string DirectoryPath
        {
            get
            {
                lock (_objLock)
                {
                    _DisposedCheck();
                    return _periodicFileName.MakeDirectoryName(true);
                }
            }
        }

        /// <summary>
        /// Write a raw string to the output (no newline or timestamp).
        /// </summary>
        /// <param name="message"></param>
        public void Write(string message)
        {
            lock (_objLock)
            {
                // The disposed check comes before Output_Check, so a disposed object never reopens
                // a file.
                _DisposedCheck();
                Output_Check();
                // Raw writes are not flushed. The text stays buffered until a later line write,
                // buffer write or close flushes it.
                if (_swOutput != null)
                    _swOutput.Write(message);
            }
        }

        /// <summary>
        /// Write a string (inc new-line) to the output.
        /// Used for messages from clients.
        /// </summary>
        /// <param name="message"></param>
        public void WriteLine(string message)
        {
            lock (_objLock)
            {
                _DisposedCheck();
                Output_Check();
                if (_swOutput != null)
                {
                    _swOutput.WriteLine(message);
                    _swOutput.Flush();
                }
            }
        }

        /// <summary>
        /// Write a message buffer (inc new-line) to the output.
        /// </summary>
        /// <param name="ofmSource"></param>
        public void Write(Logging.Formater.IMessageBuffer ofmSource)
        {
            lock (_objLock)
            {
                _DisposedCheck();
                Output_Check();
                if (_swOutput != null)
                {
                    ofmSource.OutputBuffer(_swOutput);
                    _swOutput.WriteLine();
                    _swOutput.Flush();
                }
            }
        }

        /// <summary>
        /// Call to delete old log files.
        ///
        /// Old is considered to be older than the window covering intPeriodCount periods.
        /// </summary>
        /// <param name="intPeriodCount">How many "days" should be conisdedered old?</param>
        /// <returns>How many log files were deleted.</returns>
        public int RemoveOldLogFiles(int intPeriodCount)
        {
            int intRV = 0;
            string[] strFileNames = null;
            int i = 0;
            string strFileName = null;
            TimeSpan tsWindow;
            DateTime dtNow;
            DateTime dtFile = DateTime.MinValue;
            lock (_objLock)
            {
                tsWindow = _periodicFileName.GetWindow(intPeriodCount);
                // Now is read once, so every file is measured against the same instant.
                dtNow = DateTime.Now;
                strFileNames = Directory.GetFiles(_periodicFileName.MakeDirectoryName(true));
                for (; i < strFileNames.Length; ++i)
                {
                    strFileName = strFileNames[i];
                    dtFile = _periodicFileName.ParseFileNameDate(Path.GetFileName(strFileName));
                    // A name that yields DateTime.MinValue is not taken as a log file and is kept.
                    // A file is deleted only when its age is strictly greater than the window.
                    if ((dtFile > DateTime.MinValue) &&
                        (dtNow - dtFile > tsWindow))
                    {
                        // A file that cannot be deleted is skipped and not counted.
                        try
                        {
                            File.Delete(strFileName);
                            ++intRV;
                        }
                        catch
                        {
                        }
                    }
                }
            }
            return intRV;
        }
        #endregion

        #region Private utility methods
        /// <summary>
        /// Called by all public members to check-for-disposed.
        /// The caller should lock the object first.
        /// </summary>
        protected void _DisposedCheck()
        {
            if (_bDisposed)
                throw new ObjectDisposedException(this.GetType().Name, "The object has been disposed.");
        }

        /// <summary>
        /// Opens the output log files as necessary, rotating to a new file when the period changes.
        /// </summary>
        private void Output_Check()
        {
            // Rotation closes the file only when one is open and its period stamp no longer
            // matches the current one. Output_Open then reopens under the new period's name, and
            // does nothing while a file is still open.
            if (null != _fsLog &&
                _lngRotationStamp != _periodicFileName.GetStamp())
                Output_Close();
            Output_Open();
        }

        /// <summary>
        /// Opens the output log file as necessary.
        /// </summary>
        private bool Output_Open()
        {
            if (null == _fsLog)
            {
                try
                {
                    string strLogFileName = _periodicFileName.MakeFileName();
                    string strLogFilePath = _periodicFileName.MakeDirectoryName(true);
                    Directory.CreateDirectory(strLogFilePath);
                    string strLogFile = strLogFilePath + "\\" + strLogFileName;
                    // The stamp is taken before the stream opens. If opening fails, Output_Close
                    // resets it to -1, and the next write tries again.
                    _lngRotationStamp = _periodicFileName.GetStamp();
                    // Append lets a reopened period continue the same file. FileShare.Read lets
                    // other processes read the log while it is held for writing.
                    _fsLog = new FileStream(strLogFile, FileMode.Append, FileAccess.Write, FileShare.Read);
                    _swOutput = new StreamWriter(_fsLog);
                    Output_WriteMessage(true);
                    return true;
                }
                catch
                {
                    // After a failed open both streams are null, so the write methods skip their
                    // output rather than throw.
                    Output_Close();
                }
            }
            return false;
        }

        /// <summary>
        /// Closes the output file.
        /// </summary>
        private void Output_Close()
        {
            // The closing banner needs both streams. It is written before they are released, so
            // each file ends with its own closed marker.
            if (null != _swOutput &&
                null != _fsLog)
                Output_WriteMessage(false);

            if (null != _swOutput)
            {
                _swOutput.Dispose();
                _swOutput = null;
            }

            if (null != _fsLog)
            {
                // Disposing the writer above already closed this stream, so this Close has no
                // further effect.
                _fsLog.Close();
                _fsLog = null;
            }

            // -1 means no file is open.
            _lngRotationStamp = -1L;
        }

        /// <summary>
        /// Used to open or close a section in the output stream.
        /// </summary>
        /// <param name="bOpening"></param>
        private void Output_WriteMessage(bool bOpening)
        {
            // Each banner is a line of 80 '#', a "# " line with local time as yyyy-MM-dd HH:mm:ss,
            // and another line of 80 '#'.
            _swOutput.WriteLine(new string('#', 80));
            _swOutput.Write("# ");
            _swOutput.Write(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            if (bOpening)
                _swOutput.WriteLine(" - Log file opened.");
            else
                _swOutput.WriteLine(" - Log file closed.");
            _swOutput.WriteLine(new string('#', 80));
            _swOutput.Flush();
        }
        #endregion
    }
}
