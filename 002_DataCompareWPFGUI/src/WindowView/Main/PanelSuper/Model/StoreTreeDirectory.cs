/*
 * A folder node in the lazily loaded file tree. Folders built from a FileRecord start with the
 * shared Empty node as their only child, so the view shows an expander. The first time such a
 * folder is expanded while only that placeholder is present, the placeholder is removed and an
 * Expanding change goes to the root, which LocationItem turns into a fetch of the folder's
 * children. FromPath looks up nodes by relative path, and EnsurePath also creates missing folders
 * along the way.
 */
using DataApp.Shared.Engine.DataLocation.Container.Model;
using DataCompare.WPFGUI.WindowView.Main.PanelSuper.Model.Events;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DataCompare.WPFGUI.WindowView.Main.PanelSuper.Model
{
    public class StoreTreeDirectory : StoreTreeFile
    {
        private readonly StoreTreeFileCollection _fcChildren;
        private bool _isExpanded;
        /// <summary>
        /// Paths are split on both the primary and the alternate separator, so either form resolves
        /// the same way.
        /// </summary>
        public static char[] PathSeparators = new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };

        /// <summary>
        /// Root-style constructor with no placeholder, so expanding such a folder never raises
        /// Expanding.
        /// </summary>
        protected StoreTreeDirectory()
        {
            _fcChildren = new StoreTreeFileCollection(this);
        }

        protected StoreTreeDirectory(string fileName)
            : base(fileName)
        {
            _fcChildren = new StoreTreeFileCollection(this);
        }

        protected internal StoreTreeDirectory(FileRecord fileCopy)
            : base(fileCopy)
        {
            _fcChildren = new StoreTreeFileCollection(this);
            AddPlaceHolder();
        }

        public StoreTreeFileCollection Files
        {
            get { return _fcChildren; }
        }

        public bool IsRoot
        {
            get { return this is StoreTreeRoot; }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (SetAndNotify(ref _isExpanded, value, "IsExpanded"))
                {
                    // Only a change to expanded, on a folder still holding just its placeholder,
                    // raises Expanding. Later expands and all collapses only notify the binding.
                    if (_isExpanded && DetectPlaceHolder())
                    {
                        _fcChildren.Clear();

                        FireFileChangeEvent(FileStoreChangeEventArgs.Action.Expanding, this);
                    }
                }
            }
        }

        #region Helper Method
        /// <summary>
        /// Walks the path one segment at a time and skips empty segments from doubled, leading or
        /// trailing separators. If a file is reached before the path ends, the walk stops and
        /// returns that file, so "a.txt/b" yields the a.txt node. A missing segment, or a path made
        /// only of separators, returns null; an empty path returns this node.
        /// </summary>
        public StoreTreeFile FromPath(string strPath)
        {
            if (string.IsNullOrEmpty(strPath))
                return this;

            StoreTreeFile fileRet = null;
            StoreTreeDirectory treeCurrent = this;
            foreach (string strDir in strPath.Split(PathSeparators))
            {
                if (treeCurrent == null)
                    break;

                if (strDir.Length > 0)
                {
                    fileRet = treeCurrent.Files.Find(strDir);

                    treeCurrent = fileRet as StoreTreeDirectory;
                }
            }
            return fileRet;

        }

        /// <summary>
        /// Like FromPath, but creates a folder for each missing segment and returns the last folder
        /// reached rather than the last node. The result is null when a segment names an existing
        /// file. With expand set, every folder on the way is expanded, which can start fetches for
        /// placeholder folders. A path made only of separators returns this node.
        /// </summary>
        public StoreTreeFile EnsurePath(string strPath, bool expand = false)
        {
            if (string.IsNullOrEmpty(strPath))
                return this;

            StoreTreeFile fileRet = null;
            StoreTreeDirectory treeCurrent = this;
            foreach (string strDir in strPath.Split(PathSeparators))
            {
                if (treeCurrent == null)
                    break;

                if (strDir.Length > 0)
                {
                    fileRet = treeCurrent.Files.Find(strDir);
                    if (fileRet == null)
                    {
                        // Folders created here use the name-only constructor, so they get no
                        // placeholder and expanding them raises no fetch.
                        StoreTreeDirectory treeNew = new StoreTreeDirectory(strDir);
                        treeCurrent.Files.Add(treeNew);
                        treeCurrent = treeNew;
                    }
                    else
                    {
                        treeCurrent = fileRet as StoreTreeDirectory;
                    }
                    if (treeCurrent != null && expand)
                    {
                        treeCurrent.IsExpanded = true;
                    }
                }
            }
            return treeCurrent;
        }

        #endregion Helper Method

        #region Filtered Lists

        /// <summary>
        /// Both filters run lazily over the live child list. The placeholder Empty is not a folder,
        /// so it shows up among the files while it is present.
        /// </summary>
        public IEnumerable<StoreTreeFile> GetFiles()
        {
            return _fcChildren.Where(fileCheck => !fileCheck.IsDirectory);
        }

        public IEnumerable<StoreTreeDirectory> GetDirectories()
        {
            return _fcChildren.Where(fileCheck => fileCheck.IsDirectory).Select(fileCheck => fileCheck as StoreTreeDirectory);
        }

        #endregion 

        #region Helper Methods

        /// <summary>
        /// Adds a placeholder to the children collection, that way IsExpanded can be effectively set to true.
        /// </summary>
        private void AddPlaceHolder()
        {
            _fcChildren.Add(Empty);
        }

        /// <summary>
        /// Detects whether we still have that placeholder.
        /// </summary>
        /// <returns>True if the placeholder still exists. False if it is gone.</returns>
        private bool DetectPlaceHolder()
        {
            // Remove is reached only when the placeholder is the sole child. The call itself
            // removes it, so a true result means the placeholder is already gone.
            return this._fcChildren.Count == 1 && this._fcChildren[0] == Empty && this._fcChildren.Remove(Empty);
        }

        #endregion 
    }
}
