/*
 * Holds the defaults as plain fields with public getters and internal setters, so code in this
 * assembly fills them and other code only reads them, directly or through IDefaultValues. Nothing
 * validates the values. Until set, each keeps its type's default, such as 0 for MaxCellSize and
 * false for AppendExtraLine.
 */
using DataApp.Shared.Engine.Configuration.Store;
using DataStream.Engine.Job.Interface;
using static WelmeLio.Core.Text.Extensions.LineBreak;
using WelmeLio.Core.Text.TextFile;
using System.Text;

namespace DataStream.WPFGUI.Model
{
    /// <summary>
    /// Default values assigned to new text file rules (e.g destinations and sources that are text file based)
    /// </summary>
    public class JobRuleDefaultValues : IDefaultValues
    {
        TextFileEncoding.EncodingSupported _encoding;
        Format _cellSeparator;
        Format _lineSeparator;
        bool _appendExtraLine;
        int _maxCellSize;

        public JobRuleDefaultValues()
        {
        }

        public TextFileEncoding.EncodingSupported Encoding
        {
            get => _encoding;
            internal set { _encoding = value; }
        }

        public Format CellSeparator
        {
            get => _cellSeparator;
            internal set { _cellSeparator = value; }
        }

        public Format LineSeparator
        {
            get => _lineSeparator;
            internal set { _lineSeparator = value; }
        }

        public bool AppendExtraLine
        {
            get => _appendExtraLine;
            internal set { _appendExtraLine = value; }
        }

        public int MaxCellSize
        {
            get => _maxCellSize;
            internal set { _maxCellSize = value; }
        }
    }
}
