/*
 * Plain holder for the default encoding, the cell and line separator formats, an append-extra-line
 * flag and a maximum cell size. The setters are internal, so only code in this assembly, such as
 * RefreshDefaultValues, fills it. Until then every field keeps its type's default, for example
 * MaxCellSize 0 and AppendExtraLine false.
 */
namespace DataCompare.WPFGUI.Model {
    using WelmeLio.Core.Text.Extensions;
    using WelmeLio.Core.Text.TextFile;

    public class ToolDefaultValues {
        private TextFileEncoding.EncodingSupported _encoding;
        private LineBreak.Format _cellSeparator;
        private LineBreak.Format _lineSeparator;
        private bool _appendExtraLine;
        private int _maxCellSize;

        public TextFileEncoding.EncodingSupported Encoding {
            get { return _encoding; }
            internal set { _encoding = value; }
        }

        public LineBreak.Format CellSeparator {
            get { return _cellSeparator; }
            internal set { _cellSeparator = value; }
        }

        public LineBreak.Format LineSeparator {
            get { return _lineSeparator; }
            internal set { _lineSeparator = value; }
        }

        public bool AppendExtraLine {
            get { return _appendExtraLine; }
            internal set { _appendExtraLine = value; }
        }

        public int MaxCellSize {
            get { return _maxCellSize; }
            internal set { _maxCellSize = value; }
        }
    }
}
