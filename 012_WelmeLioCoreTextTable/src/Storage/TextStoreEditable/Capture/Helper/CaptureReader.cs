/*
 * Reads back the cell, added-row and deleted-row records of one capture folder, each kind from its
 * own fixed-name file. The Have methods only test whether that file exists. Each enumeration opens
 * its file lazily, reads records in order until the end of the stream, and closes the file when
 * the loop finishes or the enumerator is disposed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Capture.Constant;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Capture.Model;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Capture.Helper
{
	internal sealed class CaptureReader : IDisposable
	{
		private bool _bDisposed;

		#region Paths

		private readonly string _cellsChangePath;
		private readonly string _rowsAddedPath;
		private readonly string _rowsDeletedPath;

		#endregion
		/// <summary>
		/// Only builds the three paths; no file is opened or checked until a method runs.
		/// </summary>
		internal CaptureReader ( string outputPath )
		{
			_cellsChangePath = Path.Combine ( outputPath, "CellChange.dat" );
			_rowsAddedPath = Path.Combine ( outputPath, "RowAdd.dat" );
			_rowsDeletedPath = Path.Combine ( outputPath, "RowDelete.dat" );
		}

		#region IDisposable

		/// <summary>
		/// Only sets the flag; no stream outlives an enumeration, so there is nothing else to
		/// release.
		/// </summary>
		public void Dispose ()
		{
			this.DisposeObject ( true );
			GC.SuppressFinalize ( this );
		}

		public void DisposeObject ( bool bDisposing )
		{
			_bDisposed = true;
		}

		public bool Disposed => _bDisposed;

		private void _CheckDisposed ()
		{
			if ( _bDisposed ) throw new ObjectDisposedException ( this.GetType ().FullName );
		}

		~CaptureReader ()
		{
			this.DisposeObject ( false );
		}

		#endregion
		#region Cell change

		public bool HaveCellChanges ()
		{
			return File.Exists ( _cellsChangePath );
		}

		public IEnumerable<CellRec> CellChanges ()
		{
			if ( !File.Exists ( _cellsChangePath ) ) yield break;
			// FileShare.None holds the file exclusively while the enumeration runs, so opening a
			// second enumeration of the same file at the same time would fail.
			using ( var streamCells = new FileStream ( _cellsChangePath,
			                                           FileMode.Open, FileAccess.Read, FileShare.None, FileConstants.BUFFER_SIZE_READ ) )
			using ( var readerCells = new BinaryReader ( streamCells ) )
			{
				// Each record is a UInt64 cell ID followed by a length-prefixed string value;
				// reading stops once the position reaches the file length.
				while ( streamCells.Position < streamCells.Length )
				{
					CellRec cellRec;
					cellRec.CellID = readerCells.ReadUInt64 ();
					cellRec.Value = readerCells.ReadString ();
					yield return cellRec;
				}
			}
		}

		#endregion
		#region Row Additions

		public bool HaveRowsAdded ()
		{
			return File.Exists ( _rowsAddedPath );
		}

		public IEnumerable<RowRec> RowsAdded ()
		{
			if ( !File.Exists ( _rowsAddedPath ) ) yield break;
			using ( var streamRowsAdded = new FileStream ( _rowsAddedPath,
			                                               FileMode.Open, FileAccess.Read, FileShare.None, FileConstants.BUFFER_SIZE_READ ) )
			using ( var readerRowsAdded = new BinaryReader ( streamRowsAdded ) )
			{
				// Each record is 12 bytes, an Int32 index then a UInt64 row ID, so a 36-byte file
				// yields three records.
				while ( streamRowsAdded.Position < streamRowsAdded.Length )
				{
					RowRec rowRec;
					rowRec.Index = readerRowsAdded.ReadInt32 ();
					rowRec.RowID = readerRowsAdded.ReadUInt64 ();
					yield return rowRec;
				}
			}
		}

		#endregion
		#region Rows Deleted

		public bool HaveRowsDeleted ()
		{
			return File.Exists ( _rowsDeletedPath );
		}

		public IEnumerable<RowRec> RowsDeleted ()
		{
			if ( !File.Exists ( _rowsDeletedPath ) ) yield break;
			using ( var streamRowsDeleted = new FileStream ( _rowsDeletedPath,
			                                                 FileMode.Open, FileAccess.Read, FileShare.None, FileConstants.BUFFER_SIZE_READ ) )
			using ( var readerRowsDeleted = new BinaryReader ( streamRowsDeleted ) )
			{
				// Same 12-byte layout as the added-row file; records come back in the order they
				// were written.
				while ( streamRowsDeleted.Position < streamRowsDeleted.Length )
				{
					RowRec rowRec;
					rowRec.Index = readerRowsDeleted.ReadInt32 ();
					rowRec.RowID = readerRowsDeleted.ReadUInt64 ();
					yield return rowRec;
				}
			}
		}

		#endregion
	}
}
