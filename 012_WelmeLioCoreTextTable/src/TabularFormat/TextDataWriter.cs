using System;
using System.IO;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.TextTable.Helper;
using WelmeLio.Core.TextTable.Shared;
using Format = WelmeLio.Core.Text.Extensions.LineBreak.Format;

namespace WelmeLio.Core.TextTable.TabularFormat {
    /// <summary>
    /// Writes rows as delimited or fixed-width text. Call order: OutputOpen, optional column
    /// headers, then RowOpen/CellOutput per row, then OutputClose.
    /// </summary>
    public class TextDataWriter : IDisposable {
        private bool _bDisposed;
        private TextWriter _textWriter;
        private readonly string _strLineBreak = string.Empty;
        private readonly DelimeterSet _taSeparators;
        private readonly Format _breakRow;
        private readonly Format _breakCell;
        private CellFormater _fieldProcessor;
        private string _strFieldOpen = string.Empty;
        private string _strFieldClose = string.Empty;
        private string _strFieldSeparate = string.Empty;
        private bool _bIncludeHeaders = true;
        private CSVQuoteMode _quoteMode = CSVQuoteMode.AsNeeded;
        private bool _bAppendExtraLine;

        public TextDataWriter(TextWriter textStorage, DelimeterSet taSeparators)
            : this(textStorage, taSeparators, LineBreak.EnvironmentFormat, LineBreak.EnvironmentFormat) {}

        public TextDataWriter(TextWriter textStorage, DelimeterSet taSeparators, Format breakRow, Format breakCell) {
            _textWriter = textStorage;
            _taSeparators = taSeparators;
            _breakRow = breakRow;
            _strLineBreak = LineBreak.FormatToString(_breakRow);
            _breakCell = breakCell;
        }

        #region IDisposable Members

        public void Dispose() {
            DisposeObject(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void DisposeObject(bool bDisposing) {
            if(!_bDisposed) {
                // If disposing equals true, dispose all managed 
                // and unmanaged resources. 
                if(bDisposing) {
                    // Dispose unmanaged managed resources.
                    if(_textWriter != null) {
                        // Disposing also disposes the TextWriter that was passed in, so the caller
                        // must not use it afterwards.
                        _textWriter.Dispose();
                        _textWriter = null;
                    }
                }
            }

            _bDisposed = true;
        }

        /// <summary>
        /// Disposed Flag
        /// </summary>
        protected bool Disposed {
            get {
                return _bDisposed;
            }
        }

        protected void _CheckDisposed() {
            if(_bDisposed)
                throw new ObjectDisposedException(GetType().FullName);
        }

        ~TextDataWriter() {
            DisposeObject(false);
        }

        #endregion IDisposable Members

        public void Close() {
            Dispose();
        }

        #region Properties

        public TextWriter Storage {
            get {
                return _textWriter;
            }
        }

        /// <summary>
        /// The <see cref="Format"/> to use for Text Delimited File Row
        /// An unknown CRNL will be treated as equal to the identified one
        /// </summary>
        public Format BreakFormatRow {
            get {
                return _breakRow;
            }
        }

        /// <summary>
        /// The <see cref="Format"/> to use for Text Delimited Files
        /// An unknown CRNL will be treated as equal to the identified one
        /// </summary>
        public Format BreakFormatCell {
            get {
                return _breakCell;
            }
        }

        /// <summary>
        /// Should the first row include the headings?
        /// </summary>
        public bool IncludeHeaders {
            get {
                return _bIncludeHeaders;
            }
            set {
                _bIncludeHeaders = value;
            }
        }

        /// <summary>
        /// Should all CSV values be recommended to be surrounded in quotes, even when not required?
        /// </summary>
        public CSVQuoteMode AlwaysSurround {
            get {
                return _quoteMode;
            }
            set {
                _quoteMode = value;
            }
        }

        /// <summary>
        /// Should an extra blank line be appended at the end?
        /// </summary>
        public bool AppendExtraLine {
            get {
                return _bAppendExtraLine;
            }
            set {
                _bAppendExtraLine = value;
            }
        }
        #endregion Properties

        #region Implementation

        public void OutputOpen() {
            // Must run before any cell or column is written, since it creates the cell formatter
            // and separator strings.
            Output_Initialise();
        }

        /// <summary>
        /// Ends with an empty extra line when requested, then flushes the output
        /// </summary>
        public void OutputClose() {
            // Row breaks come before each row, not after, so the output has no trailing break
            // unless this is set.
            if(_bAppendExtraLine)
                _textWriter.Write(_strLineBreak);

            // Flushes only; the writer stays open until Dispose.
            _textWriter.Flush();
        }

        public void ColumnsOpen() {}

        public void ColumnOutput(int intColumn, string colSource) {
            // When headers are off, column names are dropped entirely and no header line is
            // written.
            if(_bIncludeHeaders) {
                if(intColumn > 0)
                    _textWriter.Write(_strFieldSeparate);

                Output_Cell(colSource);
            }
        }

        public void ColumnsClose() {}

        /// <summary>
        /// Add a new line, except for the very first
        /// If headings are required, this first line is for them
        /// </summary>
        public void RowOpen(int intRow) {
            // Row 0 gets a break only if a header line came before it, so the file never starts
            // with an empty line.
            if(_bIncludeHeaders || intRow > 0)
                _textWriter.Write(_strLineBreak);
        }

        public void CellOutput(int intRow, int intColumn, object objValue) {
            if(intColumn > 0)
                _textWriter.Write(_strFieldSeparate);

            string strValue;

            // A null value is written as an empty cell, which may still be quoted depending on the
            // quote mode.
            if(objValue == null)
                strValue = string.Empty;
            else
                strValue = objValue.ToString();

            Output_Cell(strValue);
        }

        public void RowClose(int intRow) {}

        private void Output_Initialise() {
            _strFieldOpen = _taSeparators.FieldOpenString;
            _strFieldClose = _taSeparators.FieldCloseString;
            _strFieldSeparate = _taSeparators.FieldSeparateString;

            // Need to have begin and close match if one specified
            if(_strFieldOpen.Length > 0 && _strFieldClose.Length == 0)
                _strFieldClose = _strFieldOpen;

            // Need to have begin and close match if one specified
            if(_strFieldOpen.Length == 0 && _strFieldClose.Length > 0)
                _strFieldOpen = _strFieldClose;

            _fieldProcessor = new CellFormater(_taSeparators, _breakCell);
        }

        private void Output_Cell(string strContent) {
            bool bNeedSurrounds;
            var strReady = _fieldProcessor.ProcessString(strContent, out bNeedSurrounds);
            // Whether quotes are written comes from the quote mode combined with the formatter's
            // surround flag.
            CSVQuoteModeHelper.WriteQuoted(_textWriter, _strFieldOpen, _strFieldClose, strReady, bNeedSurrounds,
                _quoteMode);
        }

        #endregion Implementation
    }
}
