using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Text.SerialObject.SerialJSON.Input;
using WelmeLio.Core.Text.SerialObject.SerialJSON.Parser;
using WelmeLio.Core.TextTable.Exceptions;
using WelmeLio.Core.TextTable.Helper;
using WelmeLio.Core.TextTable.Implementation.TableRecord;
using WelmeLio.Core.TextTable.Storage.DataTree;
using System;
using System.IO;
using System.Text;

namespace WelmeLio.Core.TextTable.TableReader.JSONTableReader
{
    /// <summary>
    /// Streams a JSON document and yields each matching object inside a matching array as one
    /// record of name/value rows.
    /// </summary>
    public class JSONDataReader : IDisposable
    {
        #region Meta-data

        private bool _bDisposed;

        private readonly string _containerPath;
        private readonly string _elementName;

        private TextReader _textReader;

        /// <summary>
        /// Read the JSON in one character at a time.
        /// </summary>
        private readonly JSONIterator _jsonIterator;

        // Nodes that need to be tracked between records.

        /// <summary>
        /// The current container node for the data
        /// </summary>
        private Node _containerNode;

        /// <summary>
        /// The current record base node for the data
        /// </summary>
        private Node _recordNode;

        /// <summary>
        /// Without an explicit encoding, the encoding is detected from a byte order mark, falling
        /// back to the system default code page.
        /// </summary>
        public JSONDataReader( string strFileName, string containerPath, string elementName ) : this( new StreamReader( strFileName, Encoding.Default, true, 65536 ), containerPath, elementName )
        {
        }

        public JSONDataReader( string strFileName, Encoding encFile, string containerPath, string elementName ) : this( new StreamReader( strFileName, encFile, false, 65536 ), containerPath, elementName )
        {
        }

        /// <summary>
        /// The zero-based record number.
        /// </summary>
        private long _nRecordNumber = -1;

        // Schema and Data.

        /// <summary>
        /// Stores the field data.
        /// </summary>
        /// <remarks>
        /// Each tabular record is temporarily stored here until the end of the record object is reached.
        /// </remarks>
        private readonly DataRoot _recordBuffer = new DataRoot( "Record" );

        /// <summary>
        /// Stores the table structure values.
        /// </summary>
        private readonly RecordTable _recordStore = new RecordTable();

        /// <summary>
        /// Initialises a new instance of the <see cref="JSONDataReader" /> class.
        /// </summary>
        /// <param name="textReader">The text reader.</param>
        /// <param name="containerPath">The container path.</param>
        /// <param name="elementName">Name of the element.</param>
        public JSONDataReader( TextReader textReader, string containerPath, string elementName )
        {
            _containerPath = containerPath;
            _elementName = elementName;
            _textReader = textReader;
            // The iterator wraps the same reader and moves forward only, so records must be read
            // in document order.
            _jsonIterator = new JSONIterator( _textReader );
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            DisposeObject( true );
            GC.SuppressFinalize( this );
        }

        /// <summary>
        /// Dispose
        /// </summary>
        protected virtual void DisposeObject( bool bDisposing )
        {
            if ( !_bDisposed )
            {
                if ( bDisposing )
                {
                    if ( _textReader != null )
                    {
                        _textReader.Dispose();
                        _textReader = null;
                    }
                }
            }
            // This is set even when called from the finalizer, so the reader is disposed at most
            // once.
            _bDisposed = true;
        }

        protected bool Disposed
        {
            get { return _bDisposed; }
        }

        protected void _CheckDisposed()
        {
            if ( _bDisposed )
            {
                throw new ObjectDisposedException( GetType().FullName );
            }
        }

        ~JSONDataReader()
        {
            DisposeObject( false );
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public void Close()
        {
            Dispose();
        }

        #region Members

        /// <summary>
        /// Gets the number of the current record.
        /// </summary>
        public long RecordNumber
        {
            get
            {
                return _nRecordNumber;
            }
        }

        /// <summary>
        /// Gets a RecordTable containing the Name's and Value's
        /// of the top level elements of the JSON Node that was processed.
        /// </summary>
        public RecordTable Record
        {
            get { return _recordStore; }
        }

        #endregion Members

        #endregion Meta-data

        #region Read operations

        /// <summary>
        /// Reads the next element in a JSON array.
        /// </summary>
        /// <returns>True or false if the end of the file has been reached.</returns>
        public bool Read()
        {
            bool bSuccess = false;
            if ( ReadNextRecord() )
            {
                // The counter starts at -1, so the first record read is record 0.
                _nRecordNumber++;
                bSuccess = true;
            }
            return bSuccess;
        }

        /// <summary>
        /// Read the next element in an array.
        /// </summary>
        private bool ReadNextRecord()
        {
            // Both buffers are cleared before every attempt, so Record is empty after Read returns
            // false.
            _recordBuffer.Children.DeleteAll();
            _recordStore.Rows.Clear();
            // Without a container path, any object whose name matches is a record, wherever it
            // appears in the document.
            if ( string.IsNullOrEmpty( _containerPath ) )
            {
                _recordNode = FindNextRecord();
                return _recordNode != null && ReadRecord();
            }
            if ( _containerNode == null )
            {
                _containerNode = FindNextContainer();
            }

            // When a container's array ends, FindNextRecord clears _containerNode, and the search
            // moves on to the next matching container.
            while ( _containerNode != null )
            {
                _recordNode = FindNextRecord();
                if ( _recordNode != null )
                {
                    return ReadRecord();
                }
                if ( _containerNode == null )
                {
                    _containerNode = FindNextContainer();
                }
            }

            return false;
        }

        /// <summary>
        /// Read to the begin array of an array.
        /// </summary>
        private Node FindNextContainer()
        {
            int nCount = 0;
            while ( _jsonIterator.Read() )
            {
                Node jnValue = _jsonIterator.Node;
                switch ( jnValue.Type )
                {
                    case NodeType.EnterArray:
                        // Matching is done on the full node path with wildcards; the true argument
                        // is passed through to IsWildcardMatch unchanged.
                        if ( string.IsNullOrEmpty( _containerPath ) || _jsonIterator.NodeStack.Path.IsWildcardMatch( _containerPath, true ) )
                        {
                            return jnValue;
                        }
                        break;
                    case NodeType.ExitArray:
                        if ( _jsonIterator.NodeStack.Count > 0 && _jsonIterator.NodeStack.LastNode == _containerNode )
                        {
                            _containerNode = null;
                            return null;
                        }
                        break;
                }
                nCount++;
                // Scanning more than 10000 nodes without a result throws, which bounds the search
                // but also limits how far apart matches can be.
                if ( nCount > 10000 )
                {
                    throw new PathNotFoundException( $"Container node found within {nCount} nodes", nCount );
                }
            }
            _containerNode = null;
            return null;
        }

        /// <summary>
        /// Read all fields until end of structure.
        /// </summary>
        private Node FindNextRecord()
        {
            int nCount = 0;
            while ( _jsonIterator.Read() )
            {
                Node jnValue = _jsonIterator.Node;
                switch ( jnValue.Type )
                {
                    case NodeType.EnterObject:
                        // The element name is matched against the name of the last node on the
                        // stack.
                        if ( string.IsNullOrEmpty( _elementName ) || _jsonIterator.NodeStack.LastName.IsWildcardMatch( _elementName, true ) )
                        {
                            return jnValue;
                        }
                        break;
                    case NodeType.ExitArray:
                        // The end of the current container array ends its records, so objects
                        // after it are not taken from this container.
                        if ( _jsonIterator.NodeStack.Count > 0 && _jsonIterator.NodeStack.LastNode == _containerNode )
                        {
                            _containerNode = null;
                            return null;
                        }
                        break;
                }
                nCount++;
                // Skipping more than 10000 non-matching nodes between records throws.
                if ( nCount > 10000 )
                {
                    throw new RecordNotFoundException( $"Record node found within {nCount} nodes", nCount );
                }
            }
            _containerNode = null;
            _recordNode = null;
            return null;
        }

        /// <summary>
        /// Turns the array contents into a <see cref="RecordTable"/>.
        /// </summary>
        private bool ReadRecord()
        {
            Node jnValue;

            string strName = string.Empty;

            // Field names persist across values, so array items use the name of the field that
            // opened the array.
            DataLeafCollection dlcParent = _recordBuffer.Children;
            DataLeafArray dlaParent = null;

            while ( _jsonIterator.Read() )
            {
                jnValue = _jsonIterator.Node;
                switch ( jnValue.Type )
                {
                    case NodeType.EnterArray:
                        // Arrays are contained in arrays
                        // {"n":[[1,2,3],["a","b"]]}
                        dlaParent = ( dlaParent != null ? dlaParent.Add() : dlcParent ).Add( strName ).Items;
                        dlcParent = null;
                        break;

                    case NodeType.ExitArray:
                        // When the array ends, set the parent container to the array that is containing this array.
                        DataLeaf dlEnd = dlaParent?.Owner ?? dlcParent?.Owner;
                        DataLeaf dlParent = dlEnd?.Parent;
                        if ( dlParent != null )
                        {
                            dlaParent = dlParent.IsArray() ? dlParent.Items : null;
                            dlcParent = dlParent.IsBranch() ? dlParent.Children : null;
                        }
                        break;

                    case NodeType.Name:
                        strName = jnValue.Value;
                        break;

                    case NodeType.Value:
                        if ( dlaParent != null )
                        {
                            // Each array value becomes its own item holding one leaf named after
                            // the array's field.
                            dlaParent.Add().Add( strName ).Value = jnValue.Value;
                        }
                        else if ( dlcParent != null )
                        {
                            dlcParent.Add( strName ).Value = jnValue.Value;
                        }
                        break;

                    case NodeType.EnterObject:
                        if ( dlaParent != null )
                        {
                            dlcParent = dlaParent.Add();
                            dlaParent = null;
                        }
                        else
                        {
                            dlcParent = dlcParent.Add( strName ).Children;
                        }
                        break;

                    case NodeType.ExitObject:
                        // A close array means the current array closed.
                        // A close object means the close of the current object.
                        // Any open array would mean that parent is the current array.
                        // Any open object would mean the parent would be the current object.
                        if ( _jsonIterator.NodeStack.LastNode == _recordNode )
                        {
                            _recordNode = null;
                            // Required for all record reads
                            DataRootHelper.ToExpandedTable( _recordBuffer, _recordStore );
                            return true;
                        }
                        DataLeaf dlClose = dlaParent?.Owner ?? dlcParent?.Owner;
                        if ( dlClose != null )
                        {
                            dlaParent = dlClose.IsArray() ? dlClose.Items : null;
                            dlcParent = dlClose.IsBranch() ? dlClose.Owner : null;
                        }
                        break;
                }
            }
            // If input ends inside a record, the partial data stays in the buffer, but the read
            // reports failure.
            _containerNode = null;
            _recordNode = null;
            return false;
        }
    }
}
#endregion Read operations
