/*
 * Wraps one file path as a list item whose ID is the full path, and splits out the file name and
 * directory through Path.
 */
using WelmeLio.Core.Collections.List.Record.Interface;
using WelmeLio.Core.Common;
using System.IO;

namespace DataStream.WPFGUI.WindowView.DataBuilder.Model
{
    public class SourceFile : NotificationObject, IListItem<string>
    {
        private readonly string _strFileName;
        public SourceFile(string strFileName)
        {
            _strFileName = strFileName;
        }

        public string ID => _strFileName;

        /// <summary>
        /// Name and Directory are worked out again on every read. Directory is null for a root
        /// path.
        /// </summary>
        public string Name => Path.GetFileName(_strFileName);

        public string Directory => Path.GetDirectoryName(_strFileName);

        public string FullPath => _strFileName;

    }
}
