/*
 * Settings for reading or writing a delimited text table: whether data profiles and auto-detection
 * are used, how many leading lines to skip, a cell size limit, a header row, the encoding, and the
 * strings that open, close and separate fields. Every setter hands the new value to the base's
 * SetAndNotify rather than assigning the field itself. The executors take a clone of these
 * settings when they are built.
 */
using WelmeLio.Core.Text.TextFile;

namespace DataTools.Engine.Operation.Definition.Shared
{
    /// <summary>
    /// How a text table file is read or written: either by the data profile of its extension or by
    /// the delimiters given here.
    /// </summary>
    public class TextFileDelimeters : OperationElement
    {
        /// <summary>
        /// Defaults are profiles on, a header row, UTF-8, and cells opened and closed by a double
        /// quote and separated by a comma. The skip count and cell size start at zero, and the
        /// specific encoding starts at null.
        /// </summary>
        private bool _profilesEnabled = true;
        private bool _autoDetectEnabled;
        private bool _autoDetectUseProfileOpenClose;
        private bool _autoDetectUseProfileEscape;
        private int _linesToSkip;
        private int _maxCellSize;
        private bool _firstRowIsHeader = true;
        private string _encodingSpecific;
        private TextFileEncoding.EncodingSupported _encoding = TextFileEncoding.EncodingSupported.UTF8;
        private string _fieldOpen = "\"";
        private string _fieldClose = "\"";
        private string _fieldSeparate = ",";

        public bool ProfilesEnabled { get => _profilesEnabled; set => SetAndNotify(ref _profilesEnabled, value); }
        public bool AutoDetectEnabled { get => _autoDetectEnabled; set => SetAndNotify(ref _autoDetectEnabled, value); }
        public bool AutoDetectUseProfileOpenClose { get => _autoDetectUseProfileOpenClose; set => SetAndNotify(ref _autoDetectUseProfileOpenClose, value); }
        public bool AutoDetectUseProfileEscape { get => _autoDetectUseProfileEscape; set => SetAndNotify(ref _autoDetectUseProfileEscape, value); }
        public int LinesToSkip { get => _linesToSkip; set => SetAndNotify(ref _linesToSkip, value); }
        public int MaxCellSize { get => _maxCellSize; set => SetAndNotify(ref _maxCellSize, value); }
        public bool FirstRowIsHeader { get => _firstRowIsHeader; set => SetAndNotify(ref _firstRowIsHeader, value); }
        public string EncodingSpecific { get => _encodingSpecific; set => SetAndNotify(ref _encodingSpecific, value); }
        public TextFileEncoding.EncodingSupported Encoding { get => _encoding; set => SetAndNotify(ref _encoding, value); }
        public string FieldOpen { get => _fieldOpen; set => SetAndNotify(ref _fieldOpen, value); }
        public string FieldClose { get => _fieldClose; set => SetAndNotify(ref _fieldClose, value); }
        public string FieldSeparate { get => _fieldSeparate; set => SetAndNotify(ref _fieldSeparate, value); }
    }
}
