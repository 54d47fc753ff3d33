/*
 * Models one folder in the source profile tree. It owns a child collection bound back to itself,
 * resolves relative paths to items below it, splits its children into files and folders, and
 * flattens its subtree into source descriptors. ResolveSources walks depth-first and yields lazily
 * as the caller enumerates, so a subfolder's descendants come before that subfolder's later
 * siblings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataApp.Shared.Engine.Exchange.Source.Interface;

namespace DataStream.WPFGUI.WindowView.Main.PanelSub.Model.Source
{
    public class ProfileTreeDirectory : ProfileTreeItem
    {
        /// <summary>
        /// Both separators of the running platform are accepted, so on Windows "a\b" and "a/b"
        /// split alike.
        /// </summary>
        public static char[] PathSeparators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };

        private readonly ProfileTreeChildCollection _fcChildren;
        private readonly string _strName;
        private bool _isExpanded;

        protected internal ProfileTreeDirectory(string name)
        {
            _strName = name;
            _fcChildren = new ProfileTreeChildCollection(this);
        }

        public ProfileTreeChildCollection Children => _fcChildren;

        public override string Name => _strName;

        public bool IsRoot => this is ProfileTreeRoot;

        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetAndNotify(ref _isExpanded, value);
        }

        public ProfileTreeItem FromPath(string strPath)
        {
            if (string.IsNullOrEmpty(strPath))
                return this;

            ProfileTreeItem itemFound = null;

            var directorySearch = this;
            // Empty segments from leading, trailing or doubled separators are skipped, so "/a//b"
            // walks "a" then "b"; a path made only of separators returns null.
            var arrNames = strPath.Split(PathSeparators);
            for (var i = 0; directorySearch != null && i < arrNames.Length; i++)
            {
                var strName = arrNames[i];
                if (strName.Length > 0)
                {
                    // An unknown segment sets the result to null and, since null is not a folder,
                    // ends the walk.
                    itemFound = directorySearch.Children.Find(strName);
                    directorySearch = itemFound as ProfileTreeDirectory;
                }
            }

            return itemFound;
        }

        public IEnumerable<ProfileTreeItem> GetFiles()
        {
            return Children.Where(fileCheck => !fileCheck.IsDirectory);
        }

        public IEnumerable<ProfileTreeDirectory> GetDirectories()
        {
            return Children.Where(fileCheck => fileCheck.IsDirectory).Select(fileCheck => fileCheck as ProfileTreeDirectory);
        }

        public override IEnumerable<ISourceDescriptor> ResolveSources()
        {
            foreach (var item in Children)
            {
                // Only descriptor items contribute a source; other leaf items add nothing.
                if (item is ProfileTreeItemDescriptor asDescriptor)
                {
                    yield return asDescriptor.SourceDescriptor;
                }

                if (item is ProfileTreeDirectory asDirectory)
                {
                    foreach (var descriptor in asDirectory.ResolveSources())
                    {
                        yield return descriptor;
                    }
                }
            }
        }
    }
}
