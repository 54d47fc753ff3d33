/*
 * Reads a local text file into one string in chunks of 16384 chars, reports progress through the
 * monitor, and stores the path and text in a new FetchContentResult. Execute creates the
 * StreamReader under _objLock, and Abandon uses the same lock. Each of them disposes the reader
 * and sets the field back to null, so whichever runs second finds null and skips the dispose. If
 * monitor.Running turns false, the loop stops early and the text read so far still becomes the
 * result.
 */
using System.Text;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using System.IO;

namespace WelmeLio.Core.Actions
{

    //=============================================================================
    /// <summary>
    ///     Defines the <see cref="FecthContentActionFile" />
    /// </summary>
    public class FecthContentActionFile : IAsynAction<FetchContentParams, FetchContentResult>
    {
        #region Fields

        /// <summary>
        ///     Defines the _objLock
        /// </summary>
        private readonly object _objLock = new object();

        /// <summary>
        ///     Defines the BUFFER_SIZE
        /// </summary>
        private const int BUFFER_SIZE = 16384;

        /// <summary>
        ///     Defines the _streamReader
        /// </summary>
        private StreamReader _streamReader = null;

        #endregion

        #region Methods

        /// <summary>
        /// The Initialise
        /// </summary>
        /// <param name="monitor">The monitor<see cref="AsyncWorker.Monitor{FetchContentParams, FetchContentResult}"/></param>
        public void Initialise(Monitor<FetchContentParams, FetchContentResult> monitor)
        {
        }

        /// <summary>
        /// The Execute
        /// </summary>
        /// <param name="monitor">The monitor<see cref="AsyncWorker.Monitor{FetchContentParams, FetchContentResult}"/></param>
        public void Execute(Monitor<FetchContentParams, FetchContentResult> monitor)
        {
            monitor.SetMessageTemplate("Opening '" + monitor.Parameter.SourcePath + "'");
            monitor.Result = new FetchContentResult();
            try
            {
                StringBuilder builder = new StringBuilder();
                char[] buffer = new char[BUFFER_SIZE];

                lock (_objLock) { _streamReader = new StreamReader(monitor.Parameter.SourcePath); }
                // The progress range is the file's length in bytes, and the updates use the base
                // stream's byte position. Because StreamReader buffers from the stream, that
                // position can run ahead of the chars appended so far.
                monitor.Initialise((int)_streamReader.BaseStream.Length);

                // Read returns 0 only at end of stream, so an empty file skips the loop and gives
                // an empty SourceText.
                int cch = _streamReader.Read(buffer, 0, BUFFER_SIZE);

                while (cch > 0)
                {
                    // Only cch chars are appended, because the last read usually fills the buffer
                    // only in part; a file of 20000 chars gives reads of 16384 and then 3616.
                    builder.Append(buffer, 0, cch);
                    cch = _streamReader.Read(buffer, 0, BUFFER_SIZE);
                    monitor.UpdateProgress((int)_streamReader.BaseStream.Position);
                    // Breaking here still lets the following lines copy the partial text into the
                    // result.
                    if (!monitor.Running) break;
                }

                monitor.Result.SourcePath = monitor.Parameter.SourcePath;
                monitor.Result.SourceText = builder.ToString();
            }
            finally
            {
                // This runs after success, an exception or an early stop; the null check covers a
                // reader that Abandon has already disposed.
                lock (_objLock)
                {
                    if (_streamReader != null)
                    {
                        _streamReader.Dispose();
                        _streamReader = null;
                    }
                }
            }
            // This is set only when no exception escaped, since an exception leaves after the
            // finally block.
            monitor.SetMessageTemplate("Done");
        }

        /// <summary>
        /// The Abandon
        /// </summary>
        public void Abandon()
        {
            lock (_objLock)
            {
                if (_streamReader != null)
                {
                    _streamReader.Dispose();
                    _streamReader = null;
                }
            }
        }

        #endregion
    }

}
