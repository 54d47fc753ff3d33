using System;
using System.IO;
using System.Threading;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Capture.Constant;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Capture.Helper
{
    /// <summary>
    /// A process that write a sequence of UndoRecord under a file system directory.
    /// </summary>
    internal sealed class CaptureWriter : IDisposable
    {
        /// <summary>
        /// Once set, stays set even when a dispose step fails, so a second Dispose or the finalizer
        /// does nothing.
        /// </summary>
        private bool _bDisposed;
        private readonly string _outputPath;
        private System.IO.BinaryWriter _writerCells;
        private System.IO.BinaryWriter _writerRowsAdded;
        private System.IO.BinaryWriter _writerRowsDeleted;
        /// <summary>
        /// Counts every IO or access failure instead of throwing, so capture never interrupts the
        /// edit being recorded.
        /// </summary>
        private int _errorCount;

        /// <summary>
        /// Creates a new writer to update
        /// </summary>
        /// <param name="outputPath">The directory the capture files are written to.</param>
        internal CaptureWriter(string outputPath)
        {
            _outputPath = outputPath;
        }

        /// <summary>
        /// Release objects
        /// </summary>
        public void Dispose()
        {
            // Each writer is disposed on its own, so a failure closing one file still lets the
            // other two be flushed and closed.
            this.DisposeObject(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the object
        /// </summary>
        public void DisposeObject(bool bDisposing)
        {
            if (!_bDisposed)
            {
                if (bDisposing)
                {
                    if (_writerCells != null)
                    {
                        try
                        {
                            _writerCells.Dispose();
                        }
                        catch (Exception ex) when (ex is System.IO.IOException || ex is UnauthorizedAccessException)
                        {
                            _errorCount++;
                        }
                        _writerCells = null;
                    }
                    if (_writerRowsAdded != null)
                    {
                        try
                        {
                            _writerRowsAdded.Dispose();
                        }
                        catch (Exception ex) when (ex is System.IO.IOException || ex is UnauthorizedAccessException)
                        {
                            _errorCount++;
                        }
                        _writerRowsAdded = null;
                    }
                    if (_writerRowsDeleted != null)
                    {
                        try
                        {
                            _writerRowsDeleted.Dispose();
                        }
                        catch (Exception ex) when (ex is System.IO.IOException || ex is UnauthorizedAccessException)
                        {
                            _errorCount++;
                        }
                        _writerRowsDeleted = null;
                    }
                }
            }
            // Set outside the disposing branch, so a finalizer run also marks the object disposed.
            _bDisposed = true;
        }

        /// <summary>
        /// Determines if object has been disposed.
        /// </summary>
        public bool Disposed
        {
            get { return _bDisposed; }
        }

        /// <summary>
        /// Throws if the object has been disposed.
        /// </summary>
        private void _CheckDisposed()
        {
            if ( _bDisposed )
                throw new System.ObjectDisposedException( this.GetType().FullName );
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~CaptureWriter()
        {
            // Call DisposeObject with false.  Since we're in the
            // destructor call, the managed resources will be
            // disposed of anyways.
            this.DisposeObject(false);
        }

        public int ErrorCount
        {
            get { return _errorCount; }
        }

        /// <summary>
        /// An added cell is written as its id with an empty string, the same layout as a change, so
        /// a reader sees an add as a change to empty.
        /// </summary>
        public void WriteCellAdded(ulong cellID)
        {
            // Opens the file lazily on first use; if opening keeps failing the writer sits on a
            // null stream and later writes are silently dropped.
            this.CheckCellOutput();
            try
            {

                _writerCells.Write(cellID);
                _writerCells.Write(string.Empty);
            }
            catch (Exception ex) when (ex is System.IO.IOException || ex is UnauthorizedAccessException)
            {
                _errorCount++;
            }
        }

        public void WriteCellChanged(ulong cellID, string value)
        {
            this.CheckCellOutput();
            try
            {
                // BinaryWriter.Write(string) throws on null, so null is stored as empty; a null
                // value and an empty value cannot be told apart on reading.
                value = value ?? string.Empty;
                _writerCells.Write(cellID);
                _writerCells.Write(value);
            }
            catch (Exception ex) when (ex is System.IO.IOException || ex is UnauthorizedAccessException)
            {
                _errorCount++;
            }
        }

        /// <summary>
        /// Each record is a 4-byte index followed by an 8-byte row id; the reader must use the same
        /// order and widths.
        /// </summary>
        public void WriteRowAdded(int index, ulong rowID)
        {
            this.CheckRowsAddedOutput();
            try
            {
                _writerRowsAdded.Write(index);
                _writerRowsAdded.Write(rowID);
            }
            catch (Exception ex) when (ex is System.IO.IOException || ex is UnauthorizedAccessException)
            {
                _errorCount++;
            }
        }

        public void WriteRowDeleted(int index, ulong rowID)
        {
            this.CheckRowsDeletedOutput();
            try
            {
                _writerRowsDeleted.Write(index);
                _writerRowsDeleted.Write(rowID);
            }
            catch (Exception ex) when (ex is System.IO.IOException || ex is UnauthorizedAccessException)
            {
                _errorCount++;
            }
        }
        /// <summary>
        /// FileMode.Create means the first write in a writer's life truncates any earlier
        /// CellChange.dat in the directory.
        /// </summary>
        private void CheckCellOutput()
        {
            if (_writerCells != null)
                return;
            // create file
            _writerCells = new BinaryWriter( this._OpenOutput("CellChange.dat", 5) );
        }

        private void CheckRowsAddedOutput()
        {
            if (_writerRowsAdded != null)
                return;
            // create file
            _writerRowsAdded = new BinaryWriter( this._OpenOutput("RowAdd.dat", 5) );
        }


        private void CheckRowsDeletedOutput()
        {
            if (_writerRowsDeleted != null)
                return;
            // create file
            _writerRowsDeleted = new BinaryWriter( this._OpenOutput("RowDelete.dat", 5) );
        }

        /// <summary>
        /// Create an output stream by trying to create the output directory and the file
        /// within the given retry count.
        /// </summary>
        /// <remarks>
        /// Some issues that can cause this operation to retry is simultaneous access to the files
        /// and the folder. Should the directory or file not be created once the number
        /// of retries given is exhausted, then a null-stream is returned.
        /// 
        /// Note that we add an increasing amount of delay to successive retries.
        /// </remarks>
        /// <param name="dataName">The data name</param>
        /// <param name="retryCount">The maximum number of retries before we end up at a
        /// null-stream.</param>
        /// <returns>The opened file stream, or a null-stream.</returns>
        private Stream _OpenOutput(string dataName, int retryCount)
        {
            // Each capture file has a fixed name under the output directory, so two writers on the
            // same directory contend for the same files.
            string pathName = System.IO.Path.Combine(this._outputPath, dataName);
            int retryIter = 0;
            Random random = new Random();
            // With retryCount 5 the open is tried six times: once, then after five retries, before
            // giving up.
            while (true)
            {
                try
                {
                    // The directory is recreated on every attempt, so a directory removed between
                    // attempts is restored.
                    Directory.CreateDirectory(this._outputPath);
                    // FileShare.None makes a second open of the same file fail with IOException,
                    // which lands in the retry path; WriteThrough pushes each flushed buffer past
                    // the system cache.
                    return new System.IO.FileStream(pathName,
                                                    System.IO.FileMode.Create,
                                                    FileAccess.Write,
                                                    FileShare.None,
                                                    FileConstants.BUFFER_SIZE_WRITE,
                                                    FileOptions.WriteThrough);
                }
                catch (Exception ex) when (ex is System.IO.IOException || ex is UnauthorizedAccessException)
                {
                    // Opps, just exit with a null output
                    if (retryIter >= retryCount)
                    {
                        // Counted once per failed open, not once per attempt.
                        this._errorCount++;
                        return System.IO.Stream.Null;
                    }
                }
                retryIter ++;
                // Delay grows with the attempt and is randomised so that competing writers do not
                // retry in step; attempt 3 waits between 9 and 30 ms.
                Thread.Sleep(retryIter * random.Next(3,11));
            }
        }
        
    }
}
