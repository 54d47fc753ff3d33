/*
 * Streams records out of XML text. One enumerator over the parsed XML elements is moved forward by
 * every search and read method, so they all share one position in the input. Each Read may first
 * locate a container element, matched by tag path or by name. It then finds the next record
 * element and walks that record's descendants into a DataRoot tree of named nodes, "@" attributes
 * and text. Finally it expands the tree into the RecordTable exposed by Record. Container and
 * record state are kept in fields, so each Read resumes where the previous one stopped.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.WEB.Markup.HTML.Common;
using WelmeLio.Core.WEB.Markup.ML.Elements;
using WelmeLio.Core.WEB.Markup.XML.Elements;
using WelmeLio.Core.WEB.Markup.XML.Parsing;
using WelmeLio.Core.TextTable.Exceptions;
using WelmeLio.Core.TextTable.Helper;
using WelmeLio.Core.TextTable.Implementation.TableRecord;
using WelmeLio.Core.TextTable.Storage.DataTree;

namespace WelmeLio.Core.TextTable.TableReader.XMLTableReader {

    public class XMLDataReader : IDisposable {
        private bool _bDisposed;

        #region Data

        /// <summary>
        /// Owned by this reader and released by Dispose.
        /// </summary>
        private TextReader _textReader;

        private readonly string _containerPath;
        private readonly string _elementName;
        /// <summary>
        /// Fixed at true, so the attributes of records and of their child elements are always
        /// copied in as "@"-prefixed nodes.
        /// </summary>
        private readonly bool _includeAttributes = true;

        private readonly XMLIterator _xmlIterator;
        /// <summary>
        /// The single forward-only cursor over the parsed elements; the order in which methods move
        /// it decides which element each of them sees.
        /// </summary>
        private readonly IEnumerator<XMLElement> _enumElements;

        /// <summary>
        /// Starts at -1, so after the first successful Read the value is 0.
        /// </summary>
        private long _nRecordNumber = -1;
        /// <summary>
        /// Tree for the record being read, reused for every record and emptied at the start of each
        /// read.
        /// </summary>
        private readonly DataRoot _recordBuffer = new DataRoot("Record");
        /// <summary>
        /// Open container currently searched for records; null means the next container must be
        /// found, and it stays null when no container path is set.
        /// </summary>
        private XMLElementOpen _containerElement;
        private XMLElementOpen _recordElement;
        /// <summary>
        /// Reused output table whose rows are replaced on every read, so a caller must copy a
        /// record before calling Read again.
        /// </summary>
        private readonly RecordTable _recordStore = new RecordTable();
        private readonly TextCleaner _textCleaner = new TextCleaner();

        #endregion Data

        #region .Ctor

        /***
         * XMLDataReader accepts the ordinary file name,
         * in which case the encoding is a guess, and
         * a large buffer - 65K - is used
         */

        public XMLDataReader(string strFileName, string containerPath, string elementName)
            : this(new StreamReader(strFileName, Encoding.Default, true, 65536), containerPath, elementName) {}

        /// <summary>
        /// Unlike the overload above, the given encoding is used with byte-order-mark detection
        /// turned off.
        /// </summary>
        public XMLDataReader(string strFileName, Encoding encFile, string containerPath, string elementName)
            : this(new StreamReader(strFileName, encFile, false, 65536), containerPath, elementName) {}

        /// <summary>
        /// The reader passed in becomes owned by this instance and is disposed with it.
        /// </summary>
        public XMLDataReader(TextReader textReader, string containerPath, string elementName) {
            _containerPath = containerPath;
            _elementName = elementName;
            _textReader = textReader;
            _xmlIterator = new XMLIterator();
            _enumElements = _xmlIterator.ProcessSource(_textReader).GetEnumerator();
        }

        #endregion .Ctor

        #region IDisposable Members

        public void Dispose() {
            DisposeObject(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only an explicit Dispose releases the TextReader; the finalizer path just marks the
        /// object as disposed.
        /// </summary>
        protected virtual void DisposeObject(bool bDisposing) {
            if(!_bDisposed) {
                // If disposing equals true, dispose all managed 
                // and unmanaged resources. 
                if(bDisposing) {
                    // Dispose unmanaged managed resources.
                    if(_textReader != null) {
                        _textReader.Dispose();
                        _textReader = null;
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

        ~XMLDataReader() {
            DisposeObject(false);
        }

        public void Close() {
            Dispose();
        }

        #endregion IDisposable Members

        #region IDataReader Copy

        public long RecordNumber {
            get {
                return _nRecordNumber;
            }
        }

        #endregion IDataReader Copy

        public RecordTable Record {
            get {
                return _recordStore;
            }
        }

        /// <summary>
        /// Returns false once the input holds no further record, and the counter advances only on
        /// success.
        /// </summary>
        public bool Read() {
            var bReturn = false;
            if(ReadNextRecord()) {
                _nRecordNumber++;
                bReturn = true;
            }

            return bReturn;
        }

        /// <summary>
        /// Both stores are cleared first, so a failed read leaves Record empty instead of holding
        /// the previous record.
        /// </summary>
        private bool ReadNextRecord() {
            // ready for the next round yet to happen
            _recordBuffer.Children.DeleteAll();
            _recordStore.Rows.Clear();

            // However, if there's no containing path, we do things differently
            // Records are matched directly, without a container

            if(string.IsNullOrEmpty(_containerPath)) {
                // Without a container path a record is matched anywhere in the document, and no
                // close tag ends the search.
                _recordElement = FindNextRecord();
                if(_recordElement == null)
                    return false;

                return ReadRecord();
            }

            if(_containerElement == null)
                _containerElement = FindNextContainer();

            // A null record means either the container closed, which clears the field so the next
            // container is sought, or the input ended, in which case FindNextContainer also
            // returns null and the loop stops.
            while(_containerElement != null) {
                _recordElement = FindNextRecord();

                // We loop until we finish this container
                if(_recordElement != null)
                    return ReadRecord();

                if(_containerElement == null)
                    _containerElement = FindNextContainer();
            }
            return false;
        }

        private XMLElementOpen FindNextContainer() {
            var nNotFoundCount = 0;
            while(_enumElements.MoveNext()) {
                if(_enumElements.Current is XMLElementOpen) {
                    var xmlOpen = (XMLElementOpen)_enumElements.Current;
                    // A match occurs when the whole current tag path fits the container path as a
                    // wildcard pattern, or when this element's own name equals it ignoring case.
                    if(_xmlIterator.TagStack.Path.IsWildcardMatch(_containerPath, true)
                        || string.Equals(xmlOpen.Name, _containerPath, StringComparison.CurrentCultureIgnoreCase))
                        return xmlOpen;
                }

                // Every element that is not a matching open tag counts, text and close tags
                // included; past 10000 of them the search throws instead of scanning on.
                nNotFoundCount++;
                // Any description size is CRAZY, and might as well be the end of the file
                if(nNotFoundCount > 10000)
                    throw new PathNotFoundException(
                        string.Format("Container node found within {0} nodes", nNotFoundCount), nNotFoundCount);
            }

            _containerElement = null;
            return null;
        }

        private XMLElementOpen FindNextRecord() {
            var nNotFoundCount = 0;
            while(_enumElements.MoveNext()) {
                switch(_enumElements.Current.Structure) {
                    case StructureType.TagSingle:
                    case StructureType.TagOpen:
                        if(_enumElements.Current is XMLElementOpen) {
                            var xmlOpen = (XMLElementOpen)_enumElements.Current;
                            // Both self-closing and opening tags can start a record; the name is
                            // matched as a wildcard pattern or exactly, ignoring case.
                            if(xmlOpen.Name.IsWildcardMatch(_elementName, true)
                                || string.Equals(xmlOpen.Name, _elementName, StringComparison.CurrentCultureIgnoreCase))
                                return xmlOpen;
                        }
                        break;

                    // If we get to the point that the container element has successfully closed,
                    // with no records found, return normal
                    case StructureType.TagClose:
                        if(_enumElements.Current is XMLElementClose) {
                            var xmlClose = (XMLElementClose)_enumElements.Current;
                            // Only the close tag of the current container ends the search;
                            // comparing the IDs of the opening tags keeps a nested element with
                            // the same name from ending it early.
                            if(_containerElement != null && xmlClose.OpenTag.ID == _containerElement.ID) {
                                _containerElement = null;
                                return null;
                            }
                        }
                        break;
                }

                nNotFoundCount++;
                // Any description size is CRAZY, and might as well be the end of the file
                if(nNotFoundCount > 10000)
                    throw new RecordNotFoundException(
                        string.Format("Record node found within {0} nodes", nNotFoundCount), nNotFoundCount);
            }

            // End of input: clearing both fields makes ReadNextRecord stop.
            _containerElement = null;
            _recordElement = null;
            return null;
        }

        private bool ReadRecord() {
            // Moves down into a child on each opening tag and back up through Parent on each
            // close, tracking nesting inside the buffer.
            DataLeaf currentObject = _recordBuffer;
            var sbValue = new StringBuilder();

            if(_includeAttributes)
                AddAttributes(_recordElement, currentObject.Children);

            // The cursor still sits on the record's own tag from FindNextRecord; if that tag is
            // self-closing there is nothing to read, and its attributes alone form the record.
            if(_enumElements.Current.Structure == StructureType.TagSingle) {
                if(_enumElements.Current is XMLElementOpen) {
                    // A self-closing record element is already complete
                    var xmlElementOpen = (XMLElementOpen)_enumElements.Current;
                    if(xmlElementOpen.ID == _recordElement.ID) {
                        _recordElement = null;
                        _recordBuffer.ToExpandedTable(_recordStore);
                        return true;
                    }
                }
            }

            while(_enumElements.MoveNext()) {
                switch(_enumElements.Current.Structure) {
                    case StructureType.TagSingle:
                        if(_enumElements.Current is XMLElementOpen) {
                            var xmlOpen = (XMLElementOpen)_enumElements.Current;
                            var bAttributed = _includeAttributes && xmlOpen.ParsedParamters.Count > 0;
                            // A second child with a name already present turns that node into an
                            // array and adds an entry, so two sibling <phone> tags are kept as a
                            // list instead of one overwriting the other.
                            var objFind = currentObject.CurrentContainer.Find(xmlOpen.Name);
                            if(objFind != null)
                                objFind.ChangeToArray().Add();
                            else
                                objFind = currentObject.CurrentContainer.Add(xmlOpen.Name);

                            if(bAttributed)
                                AddAttributes(xmlOpen, objFind.CurrentContainer);
                        }
                        break;

                    case StructureType.TagOpen:
                        if(_enumElements.Current is XMLElementOpen) {
                            var xmlOpen = (XMLElementOpen)_enumElements.Current;
                            var bAttributed = _includeAttributes && xmlOpen.ParsedParamters.Count > 0;
                            var objFind = currentObject.CurrentContainer.Find(xmlOpen.Name);
                            if(objFind != null)
                                objFind.ChangeToArray().Add();
                            else
                                objFind = currentObject.CurrentContainer.Add(xmlOpen.Name);

                            // Descend so the child's text and sub-elements are stored beneath it.
                            currentObject = objFind;
                            if(bAttributed)
                                AddAttributes(xmlOpen, currentObject.CurrentContainer);
                        }
                        break;

                    case StructureType.Text:
                        if(_enumElements.Current is XMLElementText) {
                            var xmlElementText = (XMLElementText)_enumElements.Current;
                            // Text is gathered until the next close tag, which decides the node it
                            // is stored on.
                            sbValue.Append(xmlElementText.Content);
                        }
                        break;

                    case StructureType.TagClose:
                        if(_enumElements.Current is XMLElementClose) {
                            var xmlElementClose = (XMLElementClose)_enumElements.Current;
                            // Closing the record element completes the record; text gathered since
                            // the last close tag is not stored.
                            if(xmlElementClose.OpenTag.ID == _recordElement.ID) {
                                _recordElement = null;
                                _recordBuffer.ToExpandedTable(_recordStore);
                                return true;
                            }

                            // Cleaned, non-empty text becomes the node's own value while IsEmpty
                            // reports true; otherwise it is stored as an extra child with an empty
                            // name.
                            var strValue = _textCleaner.CleanText(sbValue.ToString());
                            if(!string.IsNullOrEmpty(strValue)) {
                                if(currentObject.IsEmpty())
                                    currentObject.Value = strValue;
                                else
                                    currentObject.CurrentContainer.Add(string.Empty).Value = strValue;
                            }

                            sbValue.Length = 0;
                            currentObject = currentObject.Parent;
                        }
                        break;
                }
            }

            // The input ended inside a record, so the partial record is dropped and false is
            // returned.
            _containerElement = null;
            _recordElement = null;
            return false;
        }

        private void AddAttributes(XMLElementOpen openElement, DataLeafCollection currentObject) {
            foreach(var xmlAttribute in openElement.ParsedParamters) {
                // Prefixing "@" keeps attributes apart from child elements; for example id="7"
                // becomes a node "@id" with the value "7".
                var strAttribute = "@" + xmlAttribute.Key;
                currentObject.Add(strAttribute).Value = xmlAttribute.Value;
            }
        }
    }
}
