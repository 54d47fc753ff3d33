/*
 * Models one folder of the output tree, with a child collection that points back to it. It
 * resolves relative paths to descendants and flattens its subtree into source and target
 * descriptor pairs for the job. Because format nodes and the root derive from this class, loaded
 * items under every format are reached by the same recursion, depth-first and lazily.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataApp.Shared.Engine.Exchange.Model;

namespace DataStream.WPFGUI.WindowView.Main.PanelSub.Model.Target
{
    public class OutputTreeDirectory : OutputTreeItem
    {
        public static char[] PathSeparators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };

        private readonly OutputTreeChildCollection _fcChildren;
        private readonly string _strName;
        private bool _isExpanded;

        protected internal OutputTreeDirectory(string name)
        {
            _strName = name;
            _fcChildren = new OutputTreeChildCollection(this);
        }

        public OutputTreeChildCollection Children => _fcChildren;

        public override string Name => _strName;

        public bool IsRoot => this is OutputTreeRoot;

        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetAndNotify(ref _isExpanded, value);
        }

        public OutputTreeItem FromPath(string strPath)
        {
            if (string.IsNullOrEmpty(strPath))
                return this;

            OutputTreeItem itemFound = null;

            var directorySearch = this;
            // Separators are the platform's main and alternate ones; empty segments from doubled
            // or leading separators are skipped, so "a//b" visits "a" then "b".
            var arrNames = strPath.Split(PathSeparators);
            for (var i = 0; directorySearch != null && i < arrNames.Length; i++)
            {
                var strName = arrNames[i];
                if (strName.Length > 0)
                {
                    // An unknown segment leaves the result null, which is not a folder, so the
                    // walk stops; a path of separators alone also returns null.
                    itemFound = directorySearch.Children.Find(strName);
                    directorySearch = itemFound as OutputTreeDirectory;
                }
            }

            return itemFound;
        }

        public IEnumerable<OutputTreeItem> GetFiles()
        {
            return Children.Where(fileCheck => !fileCheck.IsDirectory);
        }

        public IEnumerable<OutputTreeDirectory> GetDirectories()
        {
            // IsDirectory tests for this same class, so the cast yields no nulls.
            return Children.Where(fileCheck => fileCheck.IsDirectory).Select(fileCheck => fileCheck as OutputTreeDirectory);
        }

        public override IEnumerable<DescriptorPair> ResolveDescriptors()
        {
            foreach (var item in Children)
            {
                if (item is OutputTreeItemDescriptor asDescriptor)
                {
                    yield return new DescriptorPair(asDescriptor.SourceDescriptor, asDescriptor.TargetDescriptor);
                }
                if (item is OutputTreeDirectory asDirectory)
                {
                    foreach (var path in asDirectory.ResolveDescriptors())
                    {
                        yield return path;
                    }
                }
            }
        }
    }
}
