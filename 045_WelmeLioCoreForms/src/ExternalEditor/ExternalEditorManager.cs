/*
 * Launches an external program on a file for each registered ID and polls those programs on a
 * background thread, reporting saves and exits through the EditorChanged event. Add stores an
 * EditorInstance in a dictionary keyed by ID and starts or wakes the watcher. On each pass, OnRun
 * launches any editor not yet started and compares each file's size and write time against a
 * recorded baseline. After leaving the dictionary lock, it raises events, refreshes the baseline
 * of changed files and drops closed editors, and it stops itself once the dictionary is empty.
 * SyncObject guards the dictionary and the event, and each instance guards its own process and
 * baseline with a private lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

using WelmeLio.Core.Architecture.Threading;
using API = WelmeLio.Windows.API.API;
namespace WelmeLio.Core.Forms.ExternalEditor
{
	/// <summary>
	///		Manages and watches external editors
	/// </summary>
	public class ExternalEditorManager<T> : ThreadBase
	{
		/// <summary>
		/// Editors keyed by caller ID; read and changed only under SyncObject, by callers and by
		/// the watch loop alike.
		/// </summary>
		private Dictionary<T, EditorInstance> _dictEditors;
        #region --- constructor ---
        public ExternalEditorManager()
        {
            _dictEditors = new Dictionary<T, EditorInstance>();
        }
        #endregion

        #region ThreadBase Overrides
        /// <summary>
        ///		Releases the resources used by the ExternalEditorManager object.
        /// </summary>
        /// <param name="bDisposing">
        ///		True to release both managed and unmanaged resources; False to release only
        ///		unmanaged resources.
        /// </param>
        protected override void DisposeObject(bool bDisposing)
        {
            // Clears the dictionary reference only on the first explicit dispose, so a repeated
            // call does nothing here.
            if (!base.Disposed)
            {
                if (bDisposing)
                {
                    _dictEditors = null;
                }
            }
        }
        #endregion

        #region --- methods ---
        internal void Close()
        {
            Dispose();
        }

        /// <summary>
        ///		Adds an editor instance to be watched
        /// </summary>
        /// <param name="tID">The ID for the editor instance</param>
        /// <param name="strFileName">The file name to edit</param>
        /// <param name="editorCmd">The program and command line</param>
        public EditorInstance Add(T tID, string strFileName, EditorCmd editorCmd)
        {
            lock (SyncObject)
            {
                EditorInstance ei;

                // An ID that is already present returns the existing instance unchanged, so the
                // file name and command of a duplicate Add are ignored.
                if (!_dictEditors.TryGetValue(tID, out ei))
                {
                    ei = new EditorInstance(this, tID, editorCmd, strFileName);
                    _dictEditors.Add(tID, ei);
                    // The editor is not launched here; the next pass of the watch loop sees it has
                    // no process and calls ShowEditor.
                    CheckThread();
                }
                return ei;
            }
        }

        /// <summary>
        ///		Finds the instance with the ID
        /// </summary>
        public EditorInstance Find(T tID)
        {
            lock (SyncObject)
            {
                EditorInstance ei;
                if (_dictEditors.TryGetValue(tID, out ei))
                {
                    return ei;
                }
            }
            return null;
        }

        /// <summary>
        ///		Removes an editor instance from watching
        /// </summary>
        public void Remove(T tID)
        {
            lock (SyncObject)
            {
                _dictEditors.Remove(tID);
            }
        }

        /// <summary>
        ///		Removes editor instances from watching
        /// </summary>
        public void Remove(Predicate<T> predFilter)
        {
            lock (SyncObject)
            {
                // Keys are gathered first and removed after the loop, so the dictionary is not
                // changed while it is being enumerated.
                Stack<T> stkRemove = new Stack<T>();

                foreach (KeyValuePair<T, EditorInstance> kvp in _dictEditors)
                {
                    if (predFilter(kvp.Key))
                    {
                        stkRemove.Push(kvp.Key);
                    }
                }
                while (stkRemove.Count > 0)
                {
                    _dictEditors.Remove(stkRemove.Pop());
                }
            }
        }
        #endregion

        #region --- events ---
        /// <summary>
        ///		Raised when the editor completes a change
        /// </summary>
        public event EventHandler<EditorEventArgs> EditorChanged
        {
            add
            {
                lock (SyncObject)
                {
                    _eventEditorChanged += value;
                }
            }
            remove
            {
                lock (SyncObject)
                {
                    _eventEditorChanged -= value;
                }
            }
        }
        private event EventHandler<EditorEventArgs> _eventEditorChanged;

        /// <summary>
        ///		Event EditorChanged dispatcher.
        /// </summary>
        protected virtual void OnEditorChanged(EditorInstance editorInstance, EditorEventArgs.Edit editChange)
        {
            EventHandler<EditorEventArgs> eventEditorChanged;

            lock (SyncObject)
            {
                // The delegate is copied under the lock and invoked outside it, so handlers run
                // without SyncObject held and may call Add or Remove.
                eventEditorChanged = _eventEditorChanged;
            }
            // Called from OnRun, so subscribers are notified on the watcher thread rather than on
            // the thread that called Add.
            eventEditorChanged?.Invoke(this, new EditorEventArgs(editorInstance, editChange));
        }

        /// <summary>
        /// 	Class for messaging editor changes to the listeners
        /// </summary>
        public class EditorEventArgs : EventArgs
        {
            public EditorEventArgs(EditorInstance editorInstance, Edit editChange)
            {
                _editorInstance = editorInstance;
                _editChange = editChange;
            }

            /// <summary>
            ///		The editor instance that changed
            /// </summary>
            public EditorInstance Editor
            {
                get { return _editorInstance; }
            }

            /// <summary>
            ///		Details of the editor's change
            /// </summary>
            public Edit Change
            {
                get { return _editChange; }
            }
            private readonly EditorInstance _editorInstance;
            private readonly Edit _editChange;

            /// <summary>
            ///		Constants for the different changes
            /// </summary>
            public enum Edit
            {
                FileChanged,
                EditorClosed
            }
        }
        #endregion

        #region --- privates ---
        /// <summary>
        ///		Watches the editors
        /// </summary>
        protected override void OnRun()
        {
            // Changes and closes are collected while the lock is held and dispatched only after it
            // is released.
            Queue<EditorInstance> queFileChanged = new Queue<EditorInstance>();
            Queue<EditorInstance> queEdtiorClosed = new Queue<EditorInstance>();
            EditorInstance ei;
            bool bContinue = true;

            try
            {
                while (Thread_Running)
                {
                    lock (SyncObject)
                    {
                        foreach (KeyValuePair<T, EditorInstance> kvp in _dictEditors)
                        {
                            ei = kvp.Value;
                            try
                            {
                                // An instance without a process is launched on this pass and
                                // checked for changes on later passes.
                                if (ei.HasEditor())
                                {
                                    // Example: baseline 1200 bytes and the editor saves 1350
                                    // bytes; the sizes differ, the read open succeeds, and the
                                    // instance is queued for FileChanged.
                                    if (ei.HasFileChanged(true))
                                    {
                                        queFileChanged.Enqueue(ei);
                                    }
                                    // One instance can land in both queues in a single pass, in
                                    // which case FileChanged is raised before EditorClosed.
                                    if (ei.IsEditComplete())
                                    {
                                        queEdtiorClosed.Enqueue(ei);
                                    }
                                }
                                else
                                {
                                    ei.ShowEditor();
                                }
                            }
                            catch (Exception)
                            {
                                // Any failure to launch or inspect the editor is treated as the
                                // editor closing, so a missing file or bad program ends that
                                // entry.
                                ei.CloseEditor();
                                queEdtiorClosed.Enqueue(ei);
                            }
                        }
                        // Records whether anything is left to watch; entries removed by callers
                        // between passes count here too.
                        bContinue = _dictEditors.Count > 0;
                    }
                    while (queFileChanged.Count > 0)
                    {
                        ei = queFileChanged.Dequeue();
                        OnEditorChanged(ei, EditorEventArgs.Edit.FileChanged);
                        try
                        {
                            // Moving the baseline to the file's current size and time keeps the
                            // same save from being reported again on the next pass.
                            ei.SyncFileData();
                        }
                        catch (Exception)
                        {
                            ei.CloseEditor();
                            queEdtiorClosed.Enqueue(ei);
                        }
                    }
                    while (queEdtiorClosed.Count > 0)
                    {
                        ei = queEdtiorClosed.Dequeue();
                        // Listeners are told before CloseEditor disposes the process, so handlers
                        // still see the instance as editing.
                        OnEditorChanged(ei, EditorEventArgs.Edit.EditorClosed);
                        ei.CloseEditor();
                        lock (SyncObject)
                        {
                            _dictEditors.Remove(ei.ID);
                            // Recomputed after each removal so the loop below can stop the thread
                            // once the last editor has closed.
                            bContinue = _dictEditors.Count > 0;
                        }
                    }
                    if (!bContinue)
                    {
                        Thread_Stop();
                    }
                    if (Thread_Running)
                    {
                        // Pauses between polls, so a save or exit is noticed only on the following
                        // pass.
                        Thread_Wait(100);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception that escapes the per-editor handling ends the watch loop; it is
                // only written to the trace output.
                Trace.Write(ex);
            }
        }

        private void CheckThread()
        {
            // A watcher is started only when there is something to watch, and waking it makes a
            // new entry get handled without waiting out the pause.
            if (_dictEditors.Count > 0)
            {
                Thread_Start();
                Thread_Wake();
            }
        }
        #endregion

        public class EditorInstance
        {
            internal EditorInstance(ExternalEditorManager<T> dcParent, T tID, EditorCmd editorCmd, string strFileName)
            {
                _dcParent = dcParent;
                _tID = tID;
                // The instance keeps its own EditorCmd, built from the one passed in.
                _editorCmd = new EditorCmd(editorCmd);
                _strFilePath = strFileName;
            }
            public T ID { get { return _tID; } }
            public ExternalEditorManager<T> Parent { get { return _dcParent; } }
            public string Name { get { return Path.GetFileName(_strFilePath); } }
            /// <summary>
            /// The last exception recorded by ShowEditor, HasFileChanged or SyncFileData; it is not
            /// cleared by later successful calls.
            /// </summary>
            public Exception Error { get { lock (_objLock) { return _expError; } } }

            public bool IsEditing()
            {
                lock (_objLock) { return _procEditor != null; }
            }

            internal bool HasEditor()
            {
                lock(_objLock) { return _procEditor != null; }
            }

            internal void ShowEditor()
            {
                lock (_objLock)
                {
                    try
                    {
                        if (_procEditor == null)
                        {
                            FileInfo finInfo = new FileInfo(_strFilePath);
                            ProcessStartInfo startInfo;
                            // The baseline is taken before launch, so any write made by the editor
                            // shows up as a difference; a missing file throws here and nothing is
                            // launched.
                            _lnPreEditSize = finInfo.Length;
                            _dtPreEditModified = finInfo.LastWriteTime;
                            // The path is quoted so that a file name containing spaces reaches the
                            // editor as one argument.
                            startInfo = new ProcessStartInfo(_editorCmd.ExePath, "\"" + _strFilePath + "\"");
                            _procEditor = Process.Start(startInfo);
                            try
                            {
                                // This throws InvalidOperationException for a process with no
                                // message loop or one that has already exited; both cases are
                                // ignored and handled by the exit check below.
                                _procEditor.WaitForInputIdle();
                            }
                            catch (InvalidOperationException)
                            {
                            }
                            // A launcher that passes the file to an editor already running exits
                            // at once, so the running process with the same executable path is
                            // adopted instead; if none is found, _procEditor stays null and the
                            // next pass calls ShowEditor again.
                            if (_procEditor.HasExited)
                            {
                                _procEditor = FindProcessInstance(_editorCmd.ExePath);
                            }
                        }
                        else
                        {
                            // Only reached when a process is already held; it restores and shows
                            // the editor's main window.
                            API.User32.ShowWindow(_procEditor.MainWindowHandle, API.User32.CmdShow.SW_SHOWNORMAL);
                        }
                    }
                    catch (Exception ex)
                    {
                        _expError = ex;
                        throw;
                    }
                }
            }

            internal bool IsEditComplete()
            {
                lock (_objLock)
                {
                    bool bEditComplete = false;

                    // A missing process counts as complete, so the watch loop treats an instance
                    // with no editor as closed.
                    if (_procEditor == null)
                    {
                        bEditComplete = true;
                    }
                    else
                    {
                        // Discards cached process information before HasExited is read.
                        _procEditor.Refresh();
                        if (_procEditor.HasExited)
                        {
                            bEditComplete = true;
                        }
                    }
                    return bEditComplete;
                }
            }

            internal bool HasFileChanged(bool bCheckLock)
            {
                lock (_objLock)
                {
                    try
                    {
                        FileInfo fi = new FileInfo(_strFilePath);
                        // A change is any difference in length or last write time; equal values,
                        // or a rewrite that keeps both, report no change.
                        if (_lnPreEditSize != fi.Length || _dtPreEditModified != fi.LastWriteTime)
                        {
                            //  Check FileLock
                            if (bCheckLock)
                            {
                                try
                                {
                                    // Opening for read while allowing only other readers fails if
                                    // another process still has the file open for writing, so a
                                    // save in progress is not reported until the writer lets go.
                                    using (FileStream s = new FileStream(_strFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                                    { }
                                }
                                catch
                                { 
                                    // A locked file returns false without touching the baseline,
                                    // so the same change is tested again on the next pass.
                                    return false;
                                }
                            }
                            return true;
                        }
                    }
                    catch (Exception ex)
                    {
                        _expError = ex;
                        throw;
                    }
                }
                return false;
            }

            internal void SyncFileData()
            {
                lock (_objLock)
                {
                    try
                    {
                        FileInfo fi = new FileInfo(_strFilePath);
                        _lnPreEditSize = fi.Length;
                        _dtPreEditModified = fi.LastWriteTime;
                    }
                    catch(Exception ex)
                    { 
                        _expError = ex;
                        throw;
                    }
                }
            }

            internal void CloseEditor()
            {
                lock (_objLock)
                {
                    // Resetting to the -1 and MinValue sentinels means any later comparison sees a
                    // difference until ShowEditor records a new baseline.
                    _lnPreEditSize = -1;
                    _dtPreEditModified = DateTime.MinValue;
                    if (_procEditor != null)
                    {
                        // Disposing releases only this Process object; it does not terminate the
                        // editor program.
                        _procEditor.Dispose();
                        _procEditor = null;
                    }
                }
            }

            private Process FindProcessInstance(string strExePath)
            {
                Process[] arrProc = Process.GetProcesses();

                foreach (Process proc in arrProc)
                {
                    try
                    {
                        // Processes without a main window are skipped, and the executable paths
                        // are compared ordinally, ignoring case.
                        if (proc.MainWindowHandle != IntPtr.Zero && string.Compare(strExePath, proc.MainModule.FileName, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            return proc;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                // Returns the first match in enumeration order, or null when none matches.
                return null;
            }

            private readonly ExternalEditorManager<T> _dcParent;
            private readonly T _tID;
            private readonly EditorCmd _editorCmd;
            private readonly object _objLock = new object();
            private readonly string _strFilePath = string.Empty;
            private Process _procEditor;
            /// <summary>
            /// -1 and MinValue mark "no baseline"; both are set by ShowEditor and SyncFileData and
            /// reset by CloseEditor.
            /// </summary>
            private long _lnPreEditSize = -1;
            private DateTime _dtPreEditModified = DateTime.MinValue;
            /// <summary>
            /// Written under _objLock and read through the Error property.
            /// </summary>
            private Exception _expError; 
        }


    }
}
