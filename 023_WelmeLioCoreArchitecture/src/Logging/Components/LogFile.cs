/*
 * Appends log text to a file whose name and directory come from PeriodicFileName, and starts a new
 * file when the period changes. Every public member takes the same lock and checks for disposal.
 * Output_Check then closes the open file if its recorded period stamp no longer matches the
 * current one. Output_Open lazily creates the directory, opens the file for appending and writes
 * an opening banner. Each write flushes at once, RemoveOldLogFiles deletes dated files older than
 * a window of periods, and Dispose closes the file with a closing banner.
 */
using System;
using System.IO;
using WelmeLio.Core.Architecture.Logging.Formater;

namespace WelmeLio.Core.Architecture.Logging.Components {
    public class LogFile : IDisposable {
        private bool _bDisposed;
        private readonly PeriodicFileName _periodicFileName;
        private readonly object _objLock = new object();
        private FileStream _fsLog;
        private StreamWriter _swOutput;
        /// <summary>
        /// A value of -1 means no file is open; Output_Open sets it to the stamp of the period it
        /// opened, and Output_Close resets it.
        /// </summary>
        private long _lngRotationStamp = -1;
        public LogFile(string strDirectory, string strStub) {
            _periodicFileName = new PeriodicFileName(strDirectory, strStub);
            }
        public LogFile(string strDirectory) {
            _periodicFileName = new PeriodicFileName(strDirectory);
            }
        public LogFile() {
            _periodicFileName = new PeriodicFileName();
            }
        ~LogFile() {
            Dispose(false);
            }
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
            }
        /// <summary>
        /// Only an explicit Dispose closes the writer and stream; when called from the finalizer,
        /// those managed objects are left alone and only the flag is set.
        /// </summary>
        protected void Dispose(bool bUserCalled) {
            if(bUserCalled) {
                lock(_objLock) {
                    Output_Close();
                    }
                }
            _bDisposed = true;
            }
        public void Close() {
            Dispose();
            }
        protected void _DisposedCheck() {
            if(_bDisposed) {
                throw new ObjectDisposedException(GetType().Name, "The object has been disposed.");
                }
            }
        public PeriodicFileName PeriodicFileName {
            get {
                lock(_objLock) {
                    _DisposedCheck();
                    return _periodicFileName;
                    }
                }
            }
        public string DirectoryPath {
            get {
                lock(_objLock) {
                    _DisposedCheck();
                    return _periodicFileName.MakeDirectoryName(true);
                    }
                }
            }
        public void Write(string message) {
            lock(_objLock) {
                _DisposedCheck();
                if(Output_Check()) {
                    _swOutput.Write(message);
                    _swOutput.Flush();
                    }
                }
            }
        public void WriteLine(string message) {
            lock(_objLock) {
                _DisposedCheck();
                if(Output_Check()) {
                    _swOutput.WriteLine(message);
                    _swOutput.Flush();
                    }
                }
            }
        /// <summary>
        /// The buffer writes straight into the writer, and the following WriteLine ends the entry
        /// so the next one starts on a new line.
        /// </summary>
        public void Write(IMessageBuffer ofmSource) {
            lock(_objLock) {
                _DisposedCheck();
                if(Output_Check()) {
                    ofmSource.OutputBuffer(_swOutput);
                    _swOutput.WriteLine();
                    _swOutput.Flush();
                    }
                }
            }
        /// <summary>
        /// Returns the number of files actually deleted. It does not check for disposal and works
        /// on the same directory that Output_Open writes to.
        /// </summary>
        public int RemoveOldLogFiles(int intPeriodCount) {
            int intRemoved = 0;
            lock(_objLock) {
                string[] agstrFiles;
                int i;
                string strFile;
                TimeSpan ts = _periodicFileName.GetWindow(intPeriodCount);
                DateTime dtNow = DateTime.Now;
                DateTime dtDate;

                agstrFiles = Directory.GetFiles(_periodicFileName.MakeDirectoryName(true));
                for(i = 0; i < agstrFiles.Length; i++) {
                    strFile = agstrFiles[i];
                    // Names that do not parse to a date come back as DateTime.MinValue, so the
                    // following check skips files that are not dated logs.
                    dtDate = _periodicFileName.ParseFileNameDate(Path.GetFileName(strFile));
                    if(dtDate > DateTime.MinValue) {
                        // For example, with a seven-day window, a file dated eight days ago is
                        // deleted while one dated six days ago is kept. A failed delete is ignored
                        // and not counted.
                        if((dtNow - dtDate) > ts) {
                            try {
                                File.Delete(strFile);
                                intRemoved++;
                                }
                            catch {
                                }
                            }
                        }
                    }
                }
            return intRemoved;
            }
        private bool Output_Check() {
            if(_fsLog != null) {
                // A differing stamp means the period rolled over, so the old file is closed and
                // Output_Open opens the file for the new period.
                if(_lngRotationStamp != _periodicFileName.GetStamp()) {
                    Output_Close();
                    }
                }
            // A false result makes the callers skip the write, so a failure to open drops the
            // message instead of throwing.
            return Output_Open();
            }
        private bool Output_Open() {
            if(_fsLog == null) {
                try {
                    string strFile, strPath;

                    strFile = _periodicFileName.MakeFileName();
                    strPath = _periodicFileName.MakeDirectoryName(true);
                    Directory.CreateDirectory(strPath);
                    strPath = strPath + '\\' + strFile;
                    _lngRotationStamp = _periodicFileName.GetStamp();
                    // Append keeps earlier entries when the same period's file is reopened, and
                    // FileShare.Read lets other processes read the file while it is held.
                    _fsLog = new FileStream(strPath, FileMode.Append, FileAccess.Write, FileShare.Read);
                    _swOutput = new StreamWriter(_fsLog);
                    Output_WriteMessage(true);
                    }
                catch {
                    // Clears any partly opened state so the next write tries to open the file
                    // again.
                    Output_Close();
                    }
                }
            return (_swOutput != null);
            }
        /// <summary>
        /// Each step has its own try, so a failure in one still lets the later ones run, and the
        /// fields always end reset.
        /// </summary>
        private void Output_Close() {
            try {
                if(_swOutput != null && _fsLog != null) {				//Don't Write a closure message if the stream is not open.
                    Output_WriteMessage(false);
                    }
                }
            catch(Exception) {
                }
            try {
                if(_swOutput != null) {
                    _swOutput.Dispose();
                    }
                }
            catch(Exception) {
                }

            try {
                if(_fsLog != null) {
                    _fsLog.Close();
                    }
                }
            catch(Exception) {
                }

            _swOutput = null;
            _fsLog = null;
            _lngRotationStamp = -1;
            }
        /// <summary>
        /// Writes a dated banner between two 80-character lines of hashes, marking where a session
        /// opened or closed in the file.
        /// </summary>
        private void Output_WriteMessage(bool bOpening) {
            _swOutput.WriteLine(new string('#', 80));
            _swOutput.Write("# ");
            _swOutput.Write(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            if(bOpening) {
                _swOutput.WriteLine(" - Log file opened.");
                }
            else {
                _swOutput.WriteLine(" - Log file closed.");
                }
            _swOutput.WriteLine(new string('#', 80));
            _swOutput.Flush();
            }
        }
    }
