/*
 * Wraps one EditorCmd for display, passing its name, command line, exe path and extension straight
 * through to it. It reads the executable's icon lazily from the icon cache of the view collection
 * that owns it. The owner is set when the view is inserted into that collection and cleared when
 * it is removed, and clearing it disposes any held icon so the next read loads it again.
 */
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace WelmeLio.Core.Forms.ExternalEditor
{
    public class EditorCmdView
    {
        private EditorCmdViewCollection _cmdViewCollection;

        private readonly EditorCmd _editorCmd;
        private bool _bIconLoaded;
        private WelmeLio.Core.Forms.Drawing.IconCache.IIconReference _editorIcon;

        public EditorCmdView(EditorCmd fsiSource)
        {
            _editorCmd = fsiSource;
        }

        public EditorCmd Editor
        {
            get { return _editorCmd; }
        }

        public Icon EditorIcon
        {
            get
            {
                // The flag is set before the lookup, so a missing exe is not checked again until
                // _ResetIcon runs. The view must have an owner at this point, because
                // _cmdViewCollection is used whenever the exe exists.
                if (!_bIconLoaded)
                {
                    _bIconLoaded = true;
                    if (File.Exists(_editorCmd.ExePath))
                        _editorIcon = _cmdViewCollection._GetFileIcon(_editorCmd.ExePath);
                }

                return _editorIcon != null ? _editorIcon.Image : null;
            }
        }

        public string Name
        {
            get { return _editorCmd.Name; }
        }

        public string CommandLine
        {
            get { return _editorCmd.CommandLine; }
        }

        public string ExePath
        {
            get { return _editorCmd.ExePath; }
        }

        public string Extension
        {
            get { return _editorCmd.Extension; }
        }



        internal EditorCmdViewCollection _Owner
        {
            get { return _cmdViewCollection; }
            set
            {
                _cmdViewCollection = value;
                if(_cmdViewCollection == null)
                    _ResetIcon();
            }
        }

        /// <summary>
        /// The collection also calls this on a Changed event, so a new ExePath shows a fresh icon
        /// on the next read.
        /// </summary>
        internal void _ResetIcon()
        {
            if (_editorIcon != null)
            {
                _editorIcon.Dispose();
                _editorIcon = null;
            }
            _bIconLoaded = false;
        }
    }
}
