/*
 * Collects editor programs for file extensions from the Windows registry into a collection kept
 * sorted by executable path. FileEditorFinder takes a '|' separated list of extensions; for each
 * one, AddEditors reads three registry areas and follows ProgIDs and OpenWithList entries to shell
 * verbs whose names contain "edit". It parses each verb's command line, and every command whose
 * executable exists creates or updates a FileEditor in the finder's FileEditorCollection. A
 * FileEditor holds a name, an extension, an exe path and argument text, counts its own changes and
 * points back to its collection, which sets and clears that link as items are added and removed.
 * FileTypeString must be set before AddEditors, because AddEditors only walks the stored list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Threading.Background;

namespace WelmeLio.Core.IO.MIMETypes
{
    /// <summary>
    /// Editors are keyed by ExePath in a SortedList, so a path appears at most once and integer
    /// positions follow the sorted key order, not insertion order.
    /// </summary>
    public class FileEditorCollection: IEnumerable<FileEditor>
    {
        private int _intChangeCount;
        private readonly SortedList<string,FileEditor> _lstFileEditors = new SortedList<string, FileEditor>();

        public FileEditorCollection()
        {
        }

        /// <summary>
        /// Deep copy: each editor is cloned and re-parented to the new collection, so changes to
        /// the copies never reach the source editors. Keys in the source are unique, so the Add
        /// calls here cannot collide.
        /// </summary>
        internal FileEditorCollection(FileEditorCollection ccCopy)
        {
            foreach (FileEditor fe in ccCopy)
            {
                FileEditor feNew = new FileEditor(fe);
                feNew.Parent = this;
                _lstFileEditors.Add(feNew.ExePath, feNew);
            }
        }

        public int Count
        {
            get { return _lstFileEditors.Count; }
        }

        /// <summary>
        /// Index is a position in path order; an out-of-range index throws rather than returning
        /// null.
        /// </summary>
        public FileEditor this[int index]
        {
            get { return _lstFileEditors.Values[index]; }
        }

        /// <summary>
        /// Unlike the integer indexer, a missing path yields null instead of throwing.
        /// </summary>
        public FileEditor this[string strExePath]
        {
            get
            {
                FileEditor editor;
                return _lstFileEditors.TryGetValue(strExePath, out editor) ? editor : null;
            }
        }

        public int ChangeCount
        {
            get { return _intChangeCount; }
            set { _intChangeCount = value; }
        }

        /// <summary>
        /// Overwrites any entry with the same path and does not touch Parent; callers must set it
        /// themselves.
        /// </summary>
        internal void Add(FileEditor fileEditor)
        {
            _lstFileEditors[fileEditor.ExePath] = fileEditor;
        }

        /// <summary>
        /// Idempotent: if the path is already present the existing editor is returned unchanged, so
        /// the finder can call this once per discovered command and merge repeats.
        /// </summary>
        public FileEditor Add(string strExePath)
        {
            FileEditor fileEditor;
            if (!_lstFileEditors.TryGetValue(strExePath, out fileEditor))
            {
                fileEditor = new FileEditor(strExePath);
                fileEditor.Parent = this;
                _lstFileEditors.Add(strExePath, fileEditor);
            }
            return fileEditor;
        }

        public void Remove(FileEditor fileEditor)
        {
            Remove(fileEditor.ExePath);
        }

        /// <summary>
        /// A path that is not present gives IndexOfKey -1 and the call does nothing. The removed
        /// editor's Parent is cleared so that a later Delete on it is a no-op.
        /// </summary>
        public void Remove(string strExePath)
        {
            int index = _lstFileEditors.IndexOfKey(strExePath);
            if (index != -1)
            {
                FileEditor feRemove = _lstFileEditors.Values[index];
                _lstFileEditors.RemoveAt(index);
                feRemove.Parent = null;
            }
        }

        public void RemoveAt(int index)
        {
            FileEditor feRemove = _lstFileEditors.Values[index];
            _lstFileEditors.RemoveAt(index);
            feRemove.Parent = null;
        }

        /// <summary>
        /// Parents are detached before the list is emptied, so no editor keeps pointing at a
        /// collection that no longer holds it.
        /// </summary>
        public void Clear()
        {
            if (_lstFileEditors.Count > 0)
            {
                foreach (FileEditor fileEditor in _lstFileEditors.Values)
                {
                    fileEditor.Parent = null;
                }
                _lstFileEditors.Clear();
            }
        }

        /// <summary>
        /// Looks up by path, so any editor with the same ExePath matches, even a different
        /// instance.
        /// </summary>
        public int IndexOf(FileEditor value)
        {
            return _lstFileEditors.IndexOfKey(value.ExePath);
        }

        public int IndexOf(string strExePath)
        {
            return _lstFileEditors.IndexOfKey(strExePath);
        }

        public bool Contains(FileEditor value)
        {
            return _lstFileEditors.ContainsKey(value.ExePath);
        }

        public bool Contains(string strExePath)
        {
            return IndexOf(strExePath) != -1;
        }

        public IEnumerator GetEnumerator()
        {
            return _lstFileEditors.Values.GetEnumerator();
        }

        IEnumerator<FileEditor> IEnumerable<FileEditor>.GetEnumerator()
        {
            return _lstFileEditors.Values.GetEnumerator();
        }
    }

    public class FileEditor
    {
        #region Constants
        private const int c_intMaxNameLength = 256;
        #endregion

        #region Fields
        private FileEditorCollection _ccParent;
        private int _intChangeCount;

        private string _strName = string.Empty;
        private string _strExtension = string.Empty;
        private readonly string _strExePath = string.Empty;
        private string _strCommandLine = string.Empty;
        #endregion

        #region Static Members
        /// <summary>
        /// Every whitespace character becomes a single space before trimming, but runs are not
        /// collapsed: "My\t\tEditor " becomes "My  Editor". Results longer than 256 characters are
        /// cut to the first 256.
        /// </summary>
        public static string CleanName(string strSource)
        {
            // normalise whitespace
            strSource = Regex.Replace(strSource, @"\s", " ").Trim();

            // truncate
            if (strSource.Length <= c_intMaxNameLength)
            {
                return strSource;
            }
            return strSource.Substring(0, c_intMaxNameLength);
        }
        #endregion

        #region Constructor
        public FileEditor(string strExePath)
        {
            _strExePath = strExePath;
        }

        /// <summary>
        /// Copies values but not Parent; the collection copy constructor assigns that afterwards.
        /// </summary>
        internal FileEditor(FileEditor colCopy)
        {
            _strName = colCopy._strName;
            _strExtension = colCopy._strExtension;
            _strExePath = colCopy._strExePath;
            _strCommandLine = colCopy._strCommandLine;
            _intChangeCount = colCopy._intChangeCount;
        }
        #endregion

        #region Properties
        public FileEditorCollection Parent
        {
            get { return _ccParent; }
            internal set { _ccParent = value; }
        }

        public string Name
        {
            get { return _strName; }
            set
            {
                // The comparison ignores case, so setting "notepad" over "Notepad" keeps the old
                // text and does not count as a change.
                value = CleanName(value);
                if (string.Compare(value,_strName, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    _strName = value;
                    _FireChanged();
                }
            }
        }

        public string Extension
        {
            get { return _strExtension; }
            set
            {
                // Strips every non-word character, so ".txt" is stored as "txt" and "c++" as "c".
                value = Regex.Replace(value, @"\W", string.Empty);
                if (!Equals(value, _strExtension))
                {
                    _strExtension = value;
                    _FireChanged();
                }
            }
        }

        public string ExePath
        {
            get { return _strExePath; }
        }

        public string CommandLine
        {
            get { return _strCommandLine; }
            set
            {
                // Only a real difference after trimming increments ChangeCount.
                value = value.Trim();
                if (!Equals(value, _strCommandLine))
                {
                    _strCommandLine = value;
                    _FireChanged();
                }
            }
        }

        public int ChangeCount
        {
            get { return _intChangeCount; }
            internal set { _intChangeCount = value; }
        }
        #endregion

        #region Functions
        /// <summary>
        /// Both a non-empty extension and an executable present on disk right now are required; the
        /// file check runs each time this is called.
        /// </summary>
        public bool IsValid()
        {
            // extension?
            if (string.IsNullOrEmpty(_strExtension))
            {
                return false;
            }
            // exe exists?
            if (!File.Exists(_strExePath))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only has an effect while the editor is in a collection; Remove also clears Parent.
        /// </summary>
        public void Delete()
        {
            if (_ccParent != null)
            {
                _ccParent.Remove(this);
            }
        }

        private void _FireChanged()
        {
            _intChangeCount++;
        }
        #endregion
        #region Type Overloads
        public override string ToString()
        {
            return _strExePath;
        }

        /// <summary>
        /// Equality is an ordinal, case-sensitive match on ExePath, and a plain string equal to the
        /// path also counts as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return CompareTo(obj) == 0;
        }

        public override int GetHashCode()
        {
            return _strExePath.GetHashCode();
        }

        /// <summary>
        /// Any object that is neither a FileEditor nor a string, null included, compares as -1 and
        /// so is never equal.
        /// </summary>
        public int CompareTo(object obj)
        {
            FileEditor editor = obj as FileEditor;
            if (editor != null)
            {
                return string.CompareOrdinal(_strExePath, editor._strExePath);
            }
            string str = obj as string;
            if (str != null)
            {
                return string.CompareOrdinal(_strExePath, str);
            }
            return -1;
        }
        #endregion

        #region Enumerations
        internal enum Difference
        {
            None=0,
            Visual=1,
            Structure=2
        }
        #endregion
    }

    public class FileEditorFinder
    {
        #region Embiggenation
        private readonly FileEditorCollection _fileEditors = new FileEditorCollection();
        private readonly List<string> _lstFileTypes = new List<string>();
        private readonly MIMETypeCollection _mimeTypes = new MIMETypeCollection();
        #endregion

        #region Properties
        public string FileTypeString
        {
            // The setter below clears the list first, so a null or empty value leaves no file
            // types. In that case the MIME type collection is not rebuilt and keeps its previous
            // contents.
            get { return _lstFileTypes.ToCompiledString('|'); }
            set
            {
                _lstFileTypes.Clear();
                if (!string.IsNullOrEmpty(value))
                {
                    // The pieces are sorted, so the getter returns them in sorted order rather
                    // than as given.
                    _lstFileTypes.AddRange(value.CleanSplit(new[] { "|" }, new[] { ' ', '.' }));
                    _lstFileTypes.Sort();

                    _mimeTypes.Clear();
                    _mimeTypes.AddExtentions(_lstFileTypes);
                }
            }
        }

        public IEnumerable<string> FileTypes
        {
            get { return _lstFileTypes; }
        }

        public FileEditorCollection FileEditors
        {
            get { return _fileEditors; }
        }
        #endregion

        /// <summary>
        /// Each extension is searched separately. One program found for several extensions stays a
        /// single editor, whose Extension ends up as the last one processed.
        /// </summary>
        public void AddEditors(IMonitor monitor)
        {
            foreach (var name in _lstFileTypes)
            {
                AddExtension(monitor, name);
            }
        }

        /// <summary>
        /// Scans every top-level key in HKEY_CLASSES_ROOT, reading a content type from each.
        /// Progress is reported as i + 1, so it reaches names.Length once every key is read, and
        /// the loop stops early as soon as the monitor reports it is no longer executing.
        /// </summary>
        public void FindEditors(IMonitor monitor)
        {
            var names = Registry.ClassesRoot.GetSubKeyNames();
            monitor.Initialise(names.Length);
            for (int i = 0; i < names.Length && monitor.IsExecuting(); i++)
            {
                using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(names[i]))
                {
                    if (key != null)
                    {
                        var contentType = GetContentType(key);
                        if (!string.IsNullOrEmpty(contentType))
                        {
                            // A MIMEType is built only for keys whose content type value is
                            // non-empty.
                            MIMEType mType = new MIMEType(contentType);
                            _mimeTypes.Contains(mType);
                        }
                    }
                }
                monitor.UpdateProgress(i + 1);
            }
            monitor.IsExecuting();
        }

        private void AddExtension(IMonitor monitor, string strExtention)
        {
            // Registry keys for extensions carry a leading dot, so "txt" becomes ".txt" here.
            if (!strExtention.StartsWith("."))
            {
                strExtention = "." + strExtention;
            }
            #region SystemFileAssociations
            using (RegistryKey rkRoot = Registry.ClassesRoot.OpenSubKey("SystemFileAssociations\\" + strExtention))
            {
                // Under SystemFileAssociations the shell verbs sit directly beneath the extension
                // key, and no display name is passed, so names come from the exe file name.
                ProcessCommands(strExtention, null, "SystemFileAssociations\\" + strExtention);
            }
            #endregion
            #region FileExts
            using (RegistryKey rkFileType = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\FileExts\\" + strExtention))
            {
                // The per-user Explorer key lists OpenWithList entries as values, which is why the
                // flag is true here and false for the HKEY_CLASSES_ROOT key below.
                ProcessExtention(strExtention, rkFileType,true);
            }
            #endregion
            #region root
            using (RegistryKey rkFileType = Registry.ClassesRoot.OpenSubKey(strExtention))
            {
                ProcessExtention(strExtention, rkFileType, false);
            }
            #endregion
            monitor.IsExecuting();
        }

        /// <summary>
        /// A null key, meaning the extension key does not exist, is skipped. Otherwise the key's
        /// default value is followed as a ProgID, and each value name under OpenWithProgids is
        /// followed the same way.
        /// </summary>
        private void ProcessExtention(string strExtention, RegistryKey rkFileType,bool bExplorer)
        {
            if (rkFileType != null)
            {
                ProcessLinkToCommand(strExtention, rkFileType.GetValue(null) as string);
                using (RegistryKey rkWithProgids = rkFileType.OpenSubKey("OpenWithProgids"))
                {
                    if (rkWithProgids != null)
                    {
                        foreach (var strValueName in rkWithProgids.GetValueNames())
                        {
                            ProcessLinkToCommand(strExtention, strValueName);
                        }
                    }
                }
                using (RegistryKey key = rkFileType.OpenSubKey("OpenWithList"))
                {
                    if (key != null)
                    {
                        // In the Explorer key each OpenWithList value's data is the entry name; in
                        // HKEY_CLASSES_ROOT the entries are subkey names. Both are then looked up
                        // as ".ext\OpenWithList\entry" under HKEY_CLASSES_ROOT.
                        if (bExplorer)
                        {
                            foreach (var strValueName in key.GetValueNames())
                            {
                                var value = key.GetValue(strValueName) as string;
                                ProcessCommands(strExtention, value, strExtention + "\\OpenWithList\\" + value);
                            }
                        }
                        else
                        {
                            foreach (var strKeyName in key.GetSubKeyNames())
                            {
                                ProcessCommands(strExtention, strKeyName, strExtention + "\\OpenWithList\\" + strKeyName);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The class key's default value becomes the display name offered to any editor found under
        /// that ProgID.
        /// </summary>
        private void ProcessLinkToCommand(string strExtention, string strClass)
        {
            if (string.IsNullOrEmpty(strClass))
            {
                return;
            }
            using (RegistryKey fileTypeKey = Registry.ClassesRoot.OpenSubKey(strClass))
            {
                if (fileTypeKey != null)
                {
                    ProcessCommands(strExtention, fileTypeKey.GetValue(null) as string, strClass);
                }
            }
        }

        /// <summary>
        /// Any verb whose name contains "edit" in any case matches, so "edit", "Edit" and
        /// "EditWithApp" all qualify. Each match reads the default value of its command subkey.
        /// </summary>
        private void ProcessCommands(string strExtention, string strName, string strPath)
        {
            if (string.IsNullOrEmpty(strPath))
            {
                return;
            }
            using (RegistryKey rkShell = Registry.ClassesRoot.OpenSubKey(strPath + "\\shell"))
            {
                if (rkShell != null)
                {
                    foreach (var strActionName in rkShell.GetSubKeyNames())
                    {
                        if (strActionName.IndexOf("edit",StringComparison.InvariantCultureIgnoreCase) != -1)
                        {
                            using (RegistryKey actionCommand = Registry.ClassesRoot.OpenSubKey(strPath + "\\shell\\" + strActionName + "\\command"))
                            {
                                if (actionCommand != null)
                                {
                                    var strCmd = actionCommand.GetValue(null) as string;
                                    ProcessCommandLine(strExtention, strName, strCmd);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parsing example: "\"C:\Tools\ed.exe\" %1" gives intStart 1 and intEnd at the closing
        /// quote. The path becomes C:\Tools\ed.exe and the arguments " %1", which the CommandLine
        /// setter later trims.
        /// </summary>
        private void ProcessCommandLine(string strExtention, string strName, string strCommandLine)
        {
            // we need to solve the command line.
            // we can get a commandline that is ...
            // "C:\Program Files\notepad.exe" %l
            // or
            // "C:\Program Files\notepad.exe %l"
            // or
            // C:\Program Files\notepad.exe %l
            // we therefore need to find the first quote and terminating quote or just the first space term
            if (string.IsNullOrEmpty(strCommandLine))
            {
                return;
            }
            string strExePath;
            string strPassedArgs = string.Empty;
            int intStart = 0;
            int intEnd = 0;
            if (strCommandLine.StartsWith("\""))
            {
                intStart = 1;
                intEnd = strCommandLine.IndexOf("\"", intStart, StringComparison.InvariantCultureIgnoreCase);
            }
            else
            {
                intStart = 0;
                // Unquoted: the path ends at the first space, so C:\ed.exe %1 gives path C:\ed.exe
                // and arguments "%1".
                intEnd = strCommandLine.IndexOf(" ", intStart, StringComparison.InvariantCultureIgnoreCase);
            }
            // With no terminator found, IndexOf returns -1, the difference is negative, and the
            // whole command line is used as the path. A leading quote with no closing quote is
            // therefore kept inside the path.
            if (intEnd - intStart > 0)
            {
                strExePath = strCommandLine.Substring(intStart, intEnd - intStart);
                strPassedArgs = strCommandLine.Substring(intEnd + 1, strCommandLine.Length - intEnd - 1);
            }
            else
            {
                strExePath = strCommandLine;
            }

            if (File.Exists(strExePath))
            {
                // Arguments are stored only when they contain "%1"; anything else is replaced by
                // an empty string.
                if (!strPassedArgs.Contains("%1"))
                {
                    strPassedArgs = string.Empty;
                }
                if (string.IsNullOrEmpty(strName))
                {
                    strName = Path.GetFileNameWithoutExtension(strExePath);
                }
                // Add returns the existing editor for a known path, so the first non-empty name
                // wins. Extension and CommandLine, however, take the latest values.
                FileEditor feNew = _fileEditors.Add(strExePath);
                if (string.IsNullOrEmpty(feNew.Name))
                {
                    feNew.Name = strName;
                }
                feNew.Extension = strExtention;
                feNew.CommandLine = strPassedArgs;
            }
        }

        private string GetContentType(RegistryKey rkFileType)
        {
            // Tries "Content Type" first, then "ContentType". A value that is not a string becomes
            // null through the as cast and falls through to the second lookup, so the result can
            // be null as well as empty.
            string strContentType = rkFileType.GetValue("Content Type", string.Empty) as string;
            if (string.IsNullOrEmpty(strContentType))
            {
                strContentType = rkFileType.GetValue("ContentType", string.Empty) as string;
            }
            return strContentType;
        }
    }
}
