/*
 * Indexes the lines of a text file that may keep growing, using a background thread, and loads
 * line text only when a line is asked for. The monitor thread (ThreadMain) checks the file size
 * and waits on a FileSystemWatcher. Through _FileState it reads newly appended lines as character
 * offsets and lengths, appends them under _syncLock and raises Changed with a TextSourceChange. A
 * shrink, deletion, rename or switch to another file clears the index and raises Reset. The
 * indexer takes the same lock and calls CheckLoaded, which slides a window of loaded text around
 * the requested line and reopens the file to read any missing text.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;

namespace WelmeLio.Core.Text.TextFile
{

    /// <summary>
    /// Describes one change to the line list: what happened, plus a half-open line range where
    /// FirstLine is included and LastLine is not.
    /// </summary>
    public class TextSourceChange : EventArgs
    {

        #region Fields

        readonly Action actChange;
        #endregion Fields


        readonly int nFirstLine;
        readonly int nLastLine;

        /// <summary>
        /// Reset means every earlier line is gone, Added means lines were appended at the end, and
        /// Deleted is not raised anywhere in this file.
        /// </summary>
        public enum Action
        {
            Reset,
            Added,
            Deleted
        }

        public TextSourceChange(Action actChange, int nFirstLine, int nLastLine)
        {
            this.actChange = actChange;
            this.nFirstLine = nFirstLine;
            this.nLastLine = nLastLine;
        }
        public Action Change
        {
            get { return actChange; }
        }
        public int FirstLine
        {
            get { return nFirstLine; }
        }
        public int LastLine
        {
            get { return nLastLine; }
        }
        /// <summary>
        /// Because LastLine is exclusive, the range 10 to 15 gives 5 lines.
        /// </summary>
        public int NumberLines
        {
            get { return nLastLine - nFirstLine; }
        }
    }

    public class TextFileMonitor : ITextSource, IDisposable
    {

        #region Structs

        /// <summary>
        /// A half-open range of line indexes, from Top up to but not including Bottom; its setters
        /// keep Top no greater than Bottom.
        /// </summary>
        struct _Block
        {

            #region Fields

            int _nTop;
            int _nBottom;

            #endregion Fields

            public _Block(int nTop, int nBottom)
            {
                this._nTop = nTop;
                this._nBottom = nBottom;
            }

            /// <summary>
            /// Starts at zero, so lnSize becomes both Bottom and Size.
            /// </summary>
            public _Block(int lnSize)
            {
                this._nTop = 0;
                this._nBottom = lnSize;
            }

            public int Top
            {
                get
                {
                    return this._nTop;
                }
                set
                {
                    this._nTop = value;

                    // Automatically correct errors.
                    if (this._nTop > this._nBottom)
                        this._nBottom = this._nTop;
                }
            }

            public int Bottom
            {
                get
                {
                    return this._nBottom;
                }
                set
                {
                    this._nBottom = value;

                    // Automatically correct errors.
                    if (this._nBottom < this._nTop)
                        this._nTop = this._nBottom;
                }
            }

            public int Size
            {
                get
                {
                    return this._nBottom - this._nTop;
                }
            }

            public void Shift(int nOffset)
            {
                this._nTop += nOffset;
                this._nBottom += nOffset;
            }

            /// <summary>
            /// Slides the block without resizing it until it fits inside blkFit, checking the top
            /// edge first. For example, [-300,700) fitted to [0,5000) shifts by +300 to [0,1000).
            /// If the block is bigger than blkFit, the bottom shift wins.
            /// </summary>
            public void FitTo(_Block blkFit)
            {
                if (this._nTop < blkFit._nTop)
                    this.Shift(blkFit._nTop - this._nTop);
                if (this._nBottom > blkFit._nBottom)
                    this.Shift(blkFit._nBottom - this._nBottom);
            }

            // Adjusts the boundaries of the block so that the overhang is returned.
            // There must be no overlap.
            public _Block Overhang(_Block blkCompare)
            {
                // With this = [0,300) and blkCompare = [0,400), the first branch gives [300,400),
                // the part of blkCompare below this. With this = [500,1500) and blkCompare =
                // [0,1000), the third branch gives [0,500), the part above this.
                if (this._nTop <= blkCompare._nTop)
                    if (this._nBottom <= blkCompare._nBottom)
                        return new _Block(this._nBottom, blkCompare._nBottom);
                    else
                        return this;
                else
                    if (this._nBottom >= blkCompare._nBottom)
                        return new _Block(blkCompare._nTop, this._nTop);
                    else
                        return blkCompare;
            }

            public void Reset()
            {
                this._nTop = 0;
                this._nBottom = 0;
            }

            public bool Contains(int nTest)
            {
                // Bottom is exclusive, so an empty block contains nothing.
                return nTest >= this._nTop && nTest < this._nBottom;
            }

            public bool Overlaps(_Block blkCompare)
            {
                // Checks only whether this block holds the first or the last index of blkCompare,
                // so a blkCompare that encloses this block on both sides reports false.
                return (this.Contains(blkCompare._nTop) ||
                        this.Contains(blkCompare._nBottom - 1));
            }

            public bool IsEmpty()
            {
                return this._nTop == this._nBottom;
            }

            public override string ToString()
            {
                return "Top: " + this._nTop.ToString() + " , Bottom: " + this._nBottom.ToString();
            }
        }
        #endregion Structs

        #region Classes

        /// <summary>
        /// One indexed line: where its text starts in the decoded character stream, and how many
        /// characters it has. _strData stays null until CheckLoaded reads the line, and goes back
        /// to null when the line leaves the loaded window.
        /// </summary>
        class _Line
        {
            // The offset of the line in the file.
            public readonly long _lnOffset;

            public readonly int _nLength;

            public string _strData;

            public _Line(long lnOffset, int nLength)
            {
                this._lnOffset = lnOffset;
                this._nLength = nLength;
            }
        }
        #endregion Classes

        #region Events

        /// <summary>
        /// Raised on the monitor thread, outside _syncLock, whenever lines are appended or cleared.
        /// </summary>
        public event TextSourceEvent Changed;
        #endregion Events

        #region Fields

        // Synchronise access to _Lines.
        readonly object _syncLock = new object();

        /// <summary>
        /// Set by Start and Stop, and also by the monitor thread when the watched file is renamed;
        /// ThreadMain rereads it on every pass to notice a switch.
        /// </summary>
        string strFileName_;

        List<_Line> _lstLines;
        /// <summary>
        /// _blkLinesTotal covers all indexed lines, _blkLinesLoaded covers the lines whose text may
        /// be in memory, and _blkSafeZone is the inner part of the loaded block where a request
        /// does not move the window.
        /// </summary>
        _Block _blkLinesTotal;
        _Block _blkLinesLoaded;
        _Block _blkSafeZone;
        /// <summary>
        /// Upper limit on the loaded window once the file has this many lines or more; it also sets
        /// the safe-zone margin.
        /// </summary>
        readonly int _nMaxLinesLoaded = 1000;

        Thread _thrMonitor;
        #endregion Fields

        /// <summary>
        /// Character buffer size shared by _FileState reads and SkipChars.
        /// </summary>
        const int _nBufferSize = 4096;

        #region Constructors

        public TextFileMonitor()
        {
            _lstLines = new List<_Line>();

            _blkLinesTotal = new _Block();
            _blkLinesLoaded = new _Block();
            _blkSafeZone = new _Block();
        }


        /// <summary>
        /// Cleans up all resources associated with this object.
        /// </summary>
        public void Dispose()
        {
            // The monitor thread takes the lock while ending, so it is stopped before locking.
            StopThread();
            lock (_syncLock)
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }


        /// <summary>
        /// Cleans up all resources associated with this object.
        /// </summary>
        virtual protected void Dispose(bool bDisposing)
        {
            // A finalizer call passes false and only drops the list reference; a call from Dispose
            // also stops monitoring and empties the list.
            if (_lstLines != null)
            {
                if (bDisposing)
                {
                    // The thread was already stopped by Dispose(), so the StopThread inside Stop
                    // finds no thread here and only clears the file name.
                    Stop();
                    if (_lstLines != null)
                        _lstLines.Clear();
                    _lstLines = null;
                }
            }

            _lstLines = null;
        }


        ~TextFileMonitor()
        {
            lock (_syncLock)
            {
                this.Dispose(false);
            }
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Returns true without doing anything when the name is unchanged. With a new name, a
        /// running thread notices the name change itself through the compare in ThreadMain, so
        /// CheckThread only starts a thread when none exists.
        /// </summary>
        public bool Start(string strFileName)
        {
            bool fStarted = false;

            if (strFileName != strFileName_)
            {
                strFileName_ = strFileName;
                fStarted = CheckThread();
            }
            else
                fStarted = true;

            return fStarted;
        }

        /// <summary>
        /// Clearing the name after the thread has ended means the next Start with any name counts
        /// as a change.
        /// </summary>
        public void Stop()
        {
            StopThread();
            strFileName_ = null;
        }

        public string FileName
        {
            get { return strFileName_; }
            set
            {
                if (string.IsNullOrEmpty(value))
                    Stop();
                else
                    Start(value);
            }
        }

        public int Count
        {
            get
            {
                // Counts every indexed line, including lines whose text is not loaded; it throws
                // once Dispose has set the list to null.
                lock (_syncLock)
                    return _lstLines.Count;
            }
        }

        public string this[int nIndex]
        {
            get
            {
                string strData;

                lock (_syncLock)
                {
                    // May reopen and read the file while the lock is held, so the monitor thread's
                    // appends wait until the read is finished.
                    CheckLoaded(nIndex);
                    strData = _lstLines[nIndex]._strData;
                }

                // A line that CheckLoaded left unread is returned as this marker text and never as
                // null.
                if (strData == null)
                    return "## Error - line not loaded ##";

                return strData;
            }
        }

        protected virtual void OnChanged(TextSourceChange.Action actChange, int nFirstLine, int nLastLine)
        {

            // Copying the delegate first means a handler removed after the null check does not
            // leave a null to invoke.
            TextSourceEvent updateEvent = Changed;

            if (updateEvent != null)
            {
                updateEvent(this, new TextSourceChange(actChange, nFirstLine, nLastLine));
            }
        }

        /// <summary>
        /// Must be called with _syncLock held. It works out which lines to read (blkLoad) and which
        /// to drop (blkUnload), moves _blkLinesLoaded and _blkSafeZone, and then reads each
        /// unloaded line in blkLoad from a fresh FileStream.
        /// </summary>
        void CheckLoaded(int nIndex)
        {
            _Block blkLoad;

            blkLoad = new _Block();
            // Below the limit, the window is the whole file and only the lines past the old loaded
            // bottom are read.
            if (_blkLinesTotal.Size < _nMaxLinesLoaded)
            {
                // Load entire file.
                blkLoad = _blkLinesLoaded.Overhang(_blkLinesTotal);
                _blkLinesLoaded = _blkLinesTotal;
            }
            else if (!_blkSafeZone.Contains(nIndex))
            {
                // The change has caused the loaded block to stray outside the safe zone,
                // so we shift it back in.
                _Block blkNew = new _Block(_nMaxLinesLoaded);
                _Block blkUnload;
                blkUnload = new _Block();
                // Centres the window on the request, then clamps it to the file. For example,
                // nIndex 200 gives [-300,700), which FitTo turns into [0,1000).
                blkNew.Shift(nIndex - _nMaxLinesLoaded / 2);
                blkNew.FitTo(_blkLinesTotal);

                if (blkNew.Top <= _blkLinesLoaded.Top && blkNew.Bottom >= _blkLinesLoaded.Bottom)
                {
                    // The new window covers everything loaded, so only its missing lines are read.
                    blkLoad = blkNew;
                }
                else if (blkNew.Overlaps(_blkLinesLoaded))
                {
                    // There it overlap, so we compute the load block.
                    blkUnload = blkNew.Overhang(_blkLinesLoaded);
                    blkLoad = _blkLinesLoaded.Overhang(blkNew);
                }
                else
                {
                    blkUnload = _blkLinesLoaded;
                    blkLoad = blkNew;
                }
                _blkLinesLoaded = blkNew;

                // Compute new safe loaded zone
                int lnSafeZoneSize = _nMaxLinesLoaded / 3;
                // With the default limit, lnSafeZoneSize is 333 and a 1000-line window gives a
                // margin of min(500,333)/2 = 166. So window [500,1500) in a 3000-line file has
                // safe zone [666,1334), and a request outside it moves the window again.
                int nSafeZoneSpace = Math.Min(_blkLinesLoaded.Size / 2, lnSafeZoneSize) / 2;

                // No margin is kept at the start or end of the file, because the window cannot
                // move past either edge.
                if (_blkLinesLoaded.Top > 0)
                    _blkSafeZone.Top = _blkLinesLoaded.Top + nSafeZoneSpace;
                else
                    _blkSafeZone.Top = _blkLinesLoaded.Top;

                if (_blkLinesLoaded.Bottom < _blkLinesTotal.Bottom)
                    _blkSafeZone.Bottom = _blkLinesLoaded.Bottom - nSafeZoneSpace;
                else
                    _blkSafeZone.Bottom = _blkLinesLoaded.Bottom;

                // Unload
                if (!blkUnload.IsEmpty())
                {
                    // Lines are difficult to unload - because they may be referenced elsewhere. (GC)
                    for (int i = blkUnload.Top; i < blkUnload.Bottom; i++)
                        _lstLines[i]._strData = null;
                }
            }

            // Load
            if (!blkLoad.IsEmpty())
            {
                FileStream fsInput = new FileStream(strFileName_, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                StreamReader srTextFile = new StreamReader(fsInput);
                // Character position the reader has reached; lines are read in ascending index
                // order, so each skip is forward from the previous line's end.
                long lnCharPos = 0L;

                for (int i = blkLoad.Top; i < blkLoad.Bottom; i++)
                {
                    _Line lin = _lstLines[i];
                    if (lin._strData == null)
                    {
                        // Line offsets count decoded characters, so the text is read in order.
                        SkipChars(srTextFile, lin._lnOffset - lnCharPos);
                        char[] acLine = new char[lin._nLength];
                        int nRead = srTextFile.ReadBlock(acLine, 0, lin._nLength);
                        lin._strData = new string(acLine, 0, nRead);
                        lnCharPos = lin._lnOffset + nRead;
                    }
                }
                fsInput.Close();
            }
        }

        /// <summary>
        /// Moves the reader forward by lnCount decoded characters in chunks of up to _nBufferSize,
        /// and stops early at end of stream. A count of zero or less skips nothing.
        /// </summary>
        static void SkipChars(StreamReader srText, long lnCount)
        {
            char[] acSkip = new char[_nBufferSize];
            while (lnCount > 0)
            {
                int nRead = srText.Read(acSkip, 0, (int)Math.Min(lnCount, acSkip.Length));
                if (nRead == 0)
                    break;
                lnCount -= nRead;
            }
        }

        /// <summary>
        /// Any earlier thread is stopped before a new one starts. If creating or starting the
        /// thread throws, the field is cleared and false is returned.
        /// </summary>
        bool StartThread()
        {
            bool success = true;
            StopThread();

            try
            {
                _thrMonitor = new Thread(new ThreadStart(ThreadMain));
                _thrMonitor.Start();
            }
            catch
            {
                _thrMonitor = null;
                success = false;
            }

            return success;
        }

        void StopThread()
        {
            if (_thrMonitor != null)
            {
                // Abort is requested only once. Join then waits until the thread has run its
                // finally block, which takes _syncLock and clears the lines.
                if ((_thrMonitor.ThreadState & (ThreadState.AbortRequested | ThreadState.Aborted)) == 0)
                {
                    _thrMonitor.Abort();
                }
                _thrMonitor.Join();
            }
            _thrMonitor = null;
        }

        bool CheckThread()
        {
            return (_thrMonitor != null) || StartThread();
        }

        /// <summary>
        /// Runs until aborted. Each pass refreshes the file info and compares the current size with
        /// the size last read: growth reads new lines, shrinking rebuilds, and no change waits up
        /// to a second for a watcher event. fRebuild, fTryWait and fTryMore carry the decision from
        /// one stage of a pass to the next.
        /// </summary>
        void ThreadMain()
        {
            try
            {
                FileInfo fiFile = null;
                string strFullName = string.Empty;

                FileSystemWatcher fsw = new FileSystemWatcher();

                _FileState fssLine = new _FileState();  // Read state for line reading thread.
                bool fRebuild = true;

                bool fTryWait = false;
                bool fTryMore = false;
                long nLastSize = -1;

                // Whenever Thread.Abort is called the thread enters this loop, handles
                // the exception and exits.
                for (; ; )
                {
                    try
                    {
                        // The watcher filter is the file's own name in its directory, so only
                        // events for that file end a wait.
                        if (fiFile == null)
                        {
                            fiFile = new FileInfo(strFileName_);
                            strFullName = strFileName_;
                            fsw.Path = fiFile.DirectoryName;
                            fsw.Filter = fiFile.Name;
                            fRebuild = true;
                        }

                        // Old lines have been invalidated.
                        if (fRebuild)
                        {
                            // Clearing the lines, closing the reader and setting the size to -1
                            // make the next pass see any existing file as grown and reread it from
                            // the first character.
                            ResetLines();
                            fssLine.Close();
                            nLastSize = -1;
                            fRebuild = false;
                        }

                        fiFile.Refresh();

                        // The name is compared ignoring case. When Start or a rename has changed
                        // strFileName_, the next pass rebuilds everything for the new file.
                        if (string.Compare(strFullName, strFileName_, true) != 0)
                        {
                            fiFile = null;
                            continue;
                        }

                        if (fiFile.Exists)
                        {
                            // A size of -1 after a rebuild makes any existing file, even an empty
                            // one, count as grown.
                            if (fiFile.Length > nLastSize)
                            {
                                fTryMore = true;
                            }
                            else if (fiFile.Length < nLastSize)
                            {
                                fRebuild = true;
                            }
                            else
                                fTryWait = true;
                        }
                        else
                        {
                            if (nLastSize != -1)
                            {
                                // File has been deleted.
                                fRebuild = true;
                            }
                            else
                                // File doesnt exist yet, wait longer.
                                fTryWait = true;
                        }

                        // Wait till something changes.
                        if (fTryWait)
                        {
                            // After the one-second timeout, ChangeType holds no flags, so the pass
                            // simply loops and checks the size again.
                            WaitForChangedResult wcr = fsw.WaitForChanged(
                              WatcherChangeTypes.All, 1000);

                            if ((wcr.ChangeType & WatcherChangeTypes.Deleted) > 0)
                                fRebuild = true;

                            if ((wcr.ChangeType & WatcherChangeTypes.Changed) > 0)
                            {
                                // They may be no more to read, but we don't know.
                            }

                            if ((wcr.ChangeType & WatcherChangeTypes.Renamed) > 0)
                            {
                                // Lets try to find it.
                                strFileName_ = fsw.Path + "\\" + wcr.Name;
                                fiFile = new FileInfo(strFileName_);
                            }

                            fTryWait = false;
                        }

                        // Read file
                        if (fTryMore)
                        {
                            fssLine.Open(fiFile.FullName);
                            // Reads in batches of five lines, raising one Added event per batch,
                            // until a read returns no complete line. The recorded length then
                            // covers everything read so far.
                            _Line[] alNewLines = fssLine.ReadNewLines(5);
                            while (alNewLines.Length > 0)
                            {
                                AppendLines(alNewLines);
                                alNewLines = fssLine.ReadNewLines(5);
                            }

                            fiFile.Refresh();
                            nLastSize = fiFile.Length;

                            fTryMore = false;
                        }
                    }
                    catch (ArgumentException)
                    {
                        // Raised, for example, when FileInfo gets a null or invalid name; the
                        // state is rebuilt on the next pass.
                        fRebuild = true;
                    }
                    catch (IOException ex)
                    {
                        // A FileLoadException only repeats the pass, while any other IOException
                        // also clears the lines.
                        if (ex is FileLoadException)
                        {
                            // Try again.
                        }
                        else
                            fRebuild = true;
                    }
                }
            }
            finally
            {
                // Runs when the thread ends through Abort, so the list is empty and a Reset has
                // been raised before StopThread's Join returns.
                ResetLines();
            }
        }

        void AppendLines(_Line[] alNewLines)
        {
            int nFirstLine;
            int nLastLine;

            lock (_syncLock)
            {
                // The Added range runs from the old count to the new count. For example, 10 lines
                // plus 5 gives 10 to 15.
                nFirstLine = _lstLines.Count;
                _lstLines.AddRange(alNewLines);
                // Setting Bottom after AddRange keeps _blkLinesTotal the same size as the list,
                // which CheckLoaded relies on.
                _blkLinesTotal.Bottom = _lstLines.Count;
                nLastLine = _lstLines.Count;
            }

            OnChanged(TextSourceChange.Action.Added, nFirstLine, nLastLine);
        }

        void ResetLines()
        {
            int nClearLines;

            lock (_syncLock)
            {
                nClearLines = _lstLines.Count;
                _lstLines.Clear();
                _blkLinesTotal.Reset();
                _blkLinesLoaded.Reset();
                _blkSafeZone.Reset();
            }

            // No event is raised when there was nothing to clear.
            if (nClearLines > 0)
                OnChanged(TextSourceChange.Action.Reset, 0, nClearLines);
        }

        #endregion Methods


        /// <summary>
        /// Keeps an open reader and a character buffer so that each ReadNewLines call continues
        /// from where the last one stopped. All positions are in characters decoded by
        /// StreamReader, not in bytes.
        /// </summary>
        class _FileState
        {

            #region Fields

            FileStream _fsInput;
            StreamReader _stmTextFile;
            /// <summary>
            /// Absolute character position where the next line starts. It can lie in an earlier
            /// buffer, so a line may span a refill.
            /// </summary>
            long _lnLineStart;

            readonly char[] _acBuffer;
            /// <summary>
            /// Absolute character position of _acBuffer[0]; adding _nBufferPos gives the file
            /// position.
            /// </summary>
            long _lnBufferOffset;
            int _nBufferSize;
            int _nBufferPos;

            readonly List<_Line> _lstNewLines;

            #endregion Fields

            public _FileState()
            {
                _acBuffer = new char[TextFileMonitor._nBufferSize];
                _lstNewLines = new List<_Line>();
                Reset();
            }

            /// <summary>
            /// An existing reader on the same file (compared ignoring case) is kept, so reading
            /// continues from its current position; a different file closes it and starts again
            /// from the beginning.
            /// </summary>
            public void Open(string strFileName)
            {
                if (_fsInput != null && String.Compare(_fsInput.Name, strFileName, true) != 0)
                    Close();

                if (_fsInput == null)
                {
                    _fsInput = new FileStream(strFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    _stmTextFile = new StreamReader(_fsInput);
                }
            }

            public void Close()
            {
                if (_stmTextFile != null)
                    _stmTextFile.Close();
                if (_fsInput != null)
                    _fsInput.Close();

                _fsInput = null;
                _stmTextFile = null;
                // Reset zeroes every position, so the next Open reads from the first character.
                this.Reset();
            }

            /// <summary>
            /// Only a CR ends a line, and the next line is taken to start two characters later,
            /// past a CR LF pair. A final line without a CR is held back until its CR is read.
            /// Returns up to nMaxLines lines, or an empty array when the stream has no more
            /// complete lines.
            /// </summary>
            public _Line[] ReadNewLines(int nMaxLines)
            {
                int nLinesRead = 0;

                // Using a buffer and reading characters from it is a lot
                // faster than using streams. (nearly 10 times faster)
                CheckBuffer();

                // The loop also ends when a refill returns 0 characters, since both the size and
                // the position are then 0.
                while (nLinesRead < nMaxLines && _nBufferPos < _nBufferSize)
                {
                    // Find CR.
                    _nBufferPos = Array.IndexOf<char>(_acBuffer, '\r', _nBufferPos, _nBufferSize - _nBufferPos);

                    if (_nBufferPos != -1)
                    {
                        // CR found.

                        // Save line.
                        if (AppendLine(_lnLineStart, _lnBufferOffset + _nBufferPos))
                            nLinesRead++;

                        // Skip CRLF.
                        _lnLineStart = _lnBufferOffset + _nBufferPos + 2;
                        // Searching resumes one character after the CR, so an LF is passed over as
                        // ordinary text.
                        _nBufferPos++;
                    }
                    else
                    {
                        // No CR in the rest of the buffer, so the buffer is used up and refilled.
                        // _lnLineStart keeps pointing at the unfinished line.
                        _nBufferPos = _nBufferSize;
                        CheckBuffer();
                    }
                }

                _Line[] alNewLines = _lstNewLines.ToArray();
                _lstNewLines.Clear();

                return alNewLines;
            }

            void Reset()
            {
                _lnBufferOffset = 0L;
                _nBufferSize = 0;
                _lnLineStart = 0L;
                _nBufferPos = 0;
            }

            void CheckBuffer()
            {
                if (_nBufferPos >= _nBufferSize)
                {
                    // Adding the old size before refilling keeps _lnBufferOffset absolute. For
                    // example, after two full 4096-character reads it is 8192.
                    _lnBufferOffset += _nBufferSize;
                    _nBufferSize = _stmTextFile.Read(_acBuffer, 0, TextFileMonitor._nBufferSize);
                    _nBufferPos = 0;
                }
            }

            bool AppendLine(long lnStart, long lnEnd)
            {
                // Empty lines are not recorded. For example, "ab\r\n\r\ncd\r\n" gives lines (0,2)
                // and (6,2), and the empty line at 4 is not counted.
                if (lnStart < lnEnd)
                {
                    // The length is narrowed to ushort, so values above 65535 wrap around when
                    // stored.
                    _lstNewLines.Add(new _Line(lnStart, (ushort)(lnEnd - lnStart)));

                    return true;
                }
                return false;
            }

        }

    }

}  // End namespace.
