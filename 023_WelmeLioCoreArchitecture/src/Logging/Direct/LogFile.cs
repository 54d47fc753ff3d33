using System;
using System.IO;


namespace WelmeLio.Core.Architecture.Logging.Direct
{
	/// <summary>
	///   An output text file that is capable of date-stamping the name
	///   and rotating based on date intervals.
	/// </summary>
	public class LogFile : IDisposable
	{
		#region Private and Protected Fields

		/// <summary>
		///   True if this object has been disposed, false if not.  This is
		///   used to detect accesses to the object after it has been disposed.
		/// </summary>
		private bool _bDisposed;

		/// <summary>
		///   The object responsible for creating the filename and deciding what
		///   the time frame should be.
		/// </summary>
		private readonly PeriodicFileName _periodicFileName;

		/// <summary>
		///   The active file stream.
		///   This is the place all of the output text is written to.
		/// </summary>
		private FileStream _fsLog;

		/// <summary>
		///   The active stream writer used to format and write to the output stream.
		/// </summary>
		private StreamWriter _swOutput;

		/// <summary>
		///   Used to prevent two threads from trying to access us at the same time.
		/// </summary>
		private readonly object _syncLock = new object();

		// Rotation stamp is number of ticks corresponding to the current datetime
		// with hours, mins, seconds and millis = 0.  We use this stompare to see
		// if we need to roll to new output file.
		private long _lngRotationStamp = -1;

		#endregion

		/// <summary>
		///   Create an instance of the LogFile class.
		/// </summary>
		/// <param name="strDirectory">Output file directory.</param>
		/// <param name="strStub">Output file name stub.</param>
		public LogFile(string strDirectory, string strStub)
		{
			// The directory and stub are fixed here; only the dated part of the file name changes
			// between rotations.
			_periodicFileName = new PeriodicFileName(strDirectory, strStub);
		}

		/// <summary>
		///   Create an instance of the LogFile class.
		/// </summary>
		/// <param name="strDirectory">Output file directory.</param>
		public LogFile(string strDirectory)
		{
			_periodicFileName = new PeriodicFileName(strDirectory);
		}

		/// <summary>
		///   Create an instance of the LogFile class.
		/// </summary>
		public LogFile()
		{
			// With no arguments, the log goes beside the entry executable, in a folder named after
			// it.
			_periodicFileName = new PeriodicFileName();
		}

		/// <summary>
		///   Destructor. This code calls the Dispose method. 
		/// </summary>
		~LogFile()
		{
			// Runs only from the finalizer, so it leaves the streams alone, since they may already
			// have been finalized.
			Dispose(false);
		}

		/// <summary>
		///   Dispose of this object, close all resouces.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		///   Dispose of this object if bUserCalled is true.
		///   Do nothing if it is false (just prepare for garbage collection).
		/// </summary>
		protected void Dispose(bool bUserCalled)
		{
			// Only an explicit Dispose takes the lock and closes the file, which writes the
			// closing banner first.
			if (bUserCalled) {
				lock(_syncLock) {
					Output_Close();
				}
			}
			// Set outside the lock, so a later call fails in _DisposedCheck even if this came from
			// the finalizer.
			_bDisposed = true;
		}

		/// <summary>
		///   Close the output listener. (Same as dispose).
		/// </summary>
		public void Close()
		{
			Dispose();
		}

		/// <summary>
		///   Test to see if the object has already been disposed.
		///   Call this method before accessing properties and methods.
		/// </summary>
		protected void _DisposedCheck()
		{
			if (_bDisposed) {
				throw new ObjectDisposedException(GetType().Name, "The object has been disposed.");
			}
		}

		/// <summary>
		///   Access to the file path generator.
		/// </summary>
		public PeriodicFileName PeriodicFileName
		{
			get
			{
				lock(_syncLock) {
					// Every public member checks for disposal inside the lock, so a call racing
					// with Dispose either completes or throws.
					_DisposedCheck();
					return _periodicFileName;
				}
			}
		}

		/// <summary>
		///   Access to the LogFile's target directory path.
		/// </summary>
		public string DirectoryPath
		{
			get
			{
				lock(_syncLock) {
					_DisposedCheck();
					return _periodicFileName.MakeDirectoryName(true);
				}
			}
		}

		/// <summary>
		///   Write text to the log file.
		/// </summary>
		/// <remarks>
		///   Supports TextWriter.Write(string message)
		/// </remarks>
		/// <param name="message">Message text.</param>
		public void Write(string message)
		{
			lock(_syncLock) {
				_DisposedCheck();
				// Output_Check can fail to open the file; then the text is dropped without an
				// error.
				if (Output_Check()) {
					_swOutput.Write(message);
					// Flushed on every write so another process sharing the file for reading sees
					// each message at once.
					_swOutput.Flush();
				}
			}
		}

		/// <summary>
		///   Write the message with a line terminator.
		/// </summary>
		/// <remarks>
		///   Supports TextWriter.WriteLine(string message)
		/// </remarks>
		/// <param name="message">Message text.</param>
		public void WriteLine(string message)
		{
			lock(_syncLock) {
				_DisposedCheck();
				if (Output_Check()) {
					_swOutput.WriteLine(message);
					_swOutput.Flush();
				}
			}
		}

		/// <summary>
		///   Write from the output buffer of a message objects.
		/// </summary>
		/// <param name="ofmSource">Formater object.</param>
		public void Write(Interface.IMessageBuffer ofmSource)
		{
			lock(_syncLock) {
				_DisposedCheck();
				if (Output_Check()) {
					// The buffer empties itself into the writer, so the source is left empty after
					// this call.
					ofmSource.OutputBuffer(_swOutput);
					_swOutput.WriteLine();
					_swOutput.Flush();
				}
			}
		}

		/// <summary>
		///   Search the log directory and remove log files whose date-stamp falls before the specified number
		///   of rotation periods.
		/// </summary>
		/// <param name="intPeriodCount">
		///   Discard log files in the directory which have a date-stamp before this count of rotation periods.
		///   The count always refers to the most recent intervals.  So if the rotation period is Day, a period
		///   count of 30 would remove log files that are more than a month old.
		/// </param>
		/// <returns>Returns the number of deleted files.</returns>
		public int RemoveOldLogFiles(int intPeriodCount)
		{
			int intDeleted = 0;

			lock(_syncLock) {
				string[] astrFileNames = null;
				int intI = 0;
				string strFileName = null;
				// For a count of 30 with daily rotation, the window is 30 days; monthly uses
				// 30.4375 days per period.
				TimeSpan tsWindow = _periodicFileName.GetWindow(intPeriodCount);
				DateTime dtNow = DateTime.Now;

				// Scans only the stub's .Logs folder, the same folder Output_Open writes into.
				astrFileNames = Directory.GetFiles(_periodicFileName.MakeDirectoryName(true));
				for (intI = 0; intI < astrFileNames.Length; intI++) {
					strFileName = astrFileNames[intI];
					DateTime dtStamp = _periodicFileName.ParseFileNameDate(Path.GetFileName(strFileName));
					// MinValue marks a name that did not match the stub pattern, so files that are
					// not logs are never deleted.
					if (dtStamp > DateTime.MinValue) {
						if (dtNow - dtStamp > tsWindow) {
							try {
								// The file for the current period is usually still open; a failed
								// delete is skipped so the rest of the scan goes on.
								File.Delete(strFileName);
								intDeleted++;
							}
							catch {
								// Ignore errors...
							}
						}
					}
				}
			}

			return intDeleted;
		}

		/// <summary>
		///   Test to see if the output stream has been opened.
		///   If not, open it.
		///   If there is an error with the open, return false.
		/// </summary>
		private bool Output_Check()
		{
			if (_fsLog != null) {
				// A changed stamp means a new period has begun (for example, past midnight with
				// daily rotation), so the old file is closed and a new dated one is opened.
				if (_lngRotationStamp != _periodicFileName.GetStamp()) {
					Output_Close();
				}
			}
			// Opening only happens when _fsLog is null, so this also reopens after a rotation or
			// after an earlier failed open.
			return Output_Open();
		}

		/// <summary>
		///   Open an output file stream if one isn't already open.
		/// </summary>
		/// <returns>
		///   Returns true if the output file and streams are open.
		///   Returns false if there is an error.
		/// </returns>
		private bool Output_Open()
		{
			if (_fsLog == null) {
				try {
					string strName = _periodicFileName.MakeFileName();
					string strDir = _periodicFileName.MakeDirectoryName(true);

					Directory.CreateDirectory(strDir);  // Ok if it exists.
					string strPath = strDir + @"\" + strName;
					// The stamp is taken at open time and later compared in Output_Check to decide
					// when to rotate.
					_lngRotationStamp = _periodicFileName.GetStamp();
					// Append continues an existing file for the same period; FileShare.Read lets
					// viewers read the file while it is being written.
					_fsLog = new FileStream(strPath, FileMode.Append, FileAccess.Write, FileShare.Read);
					_swOutput = new StreamWriter(_fsLog);
					Output_WriteChangeMessage(true);
					return true;
				}
				catch {
					// Clears any half-built state, so the next write tries to open the file again.
					Output_Close();
				}
			}

			// Return false if no writer is open...
			return (_swOutput != null);
		}

		/// <summary>
		///   Close any open output stream.
		/// </summary>
		private void Output_Close()
		{
			// Write the closing banner.
			try {
				if (_swOutput != null) {
					if (_fsLog != null) {
						// The closing banner is written only when both streams exist; any error is
						// ignored so that closing always goes on.
						Output_WriteChangeMessage(false);
					}
				}
			}
			catch (Exception) { }

			// Dispose of the stream writer (which closes the file as well);
			try {
				if (_swOutput != null) {
					_swOutput.Dispose();
				}
			}
			catch (Exception) { }

			// Dispose of the file stream (in case that failed to close it)...
			try {
				if (_fsLog != null) {
					_fsLog.Close();
				}
			}
			catch (Exception) { }

			_swOutput = null;
			_fsLog = null;
			// Reset to -1, which never matches a real stamp, so a stale stamp can never suppress a
			// rotation.
			_lngRotationStamp = -1;
		}

		private void Output_WriteChangeMessage(bool bOpening)
		{
			_swOutput.WriteLine(new String('#', 80));
			_swOutput.Write("# ");
			_swOutput.Write(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
			if (bOpening) {
				_swOutput.WriteLine(" - Log file opened.");
			}
			else {
				_swOutput.WriteLine(" - Log file closed.");
			}
			_swOutput.WriteLine(new String('#', 80));
			_swOutput.Flush();
		}
	}
}
