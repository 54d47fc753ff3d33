/*
 * A control that shows a file through the shell preview handler registered for its extension in
 * HKEY_CLASSES_ROOT. OpenLink tears down any earlier preview, starts the matching Word or Excel
 * helper, creates the handler by CLSID, initialises it with the file path or, failing that, with
 * an open stream, and parents it to this control's window. ClosePreview undoes those steps, and
 * resizing and disposal feed into the same handler and cleanup. The handler, stream and helper
 * stay in fields until ClosePreview, since the handler keeps using them while shown.
 */
using WelmeLio.Core.Forms.Controls.DocumentPreview.Factory;
using WelmeLio.Core.Forms.Controls.DocumentPreview.Helper;
using WelmeLio.Core.Forms.Controls.DocumentPreview.Interfaces;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;

namespace WelmeLio.Core.Forms.Controls.DocumentPreview
{
	/// <summary>
	/// Hosts the shell preview handler registered for a file's extension (the system preview). The
	/// Word and Excel helpers are started before and cleaned up after their documents are shown.
	/// Where no handler is registered (or there is no COM), OpenLink returns false.
	/// </summary>
	public class DefaultPreviewHandlerHost : Control, IPreviewHandlerHost
	{
		/// <summary>
		/// Name of the ShellEx subkey whose default value holds a preview handler's CLSID.
		/// </summary>
		private const string PreviewHandlerGuid = "{8895b1c6-b41f-4c1c-a562-0d564250836f}";

		/// <summary>
		/// Candidates handed to PreviewAppDescriptionFactory, which picks the helper for an
		/// extension, or none.
		/// </summary>
		private readonly List<IPreviewHelper> _lstHelpers = new List<IPreviewHelper> { new WordPreviewHelper(), new ExcelPreviewHelper() };
		private IPreviewHandler _previewHandler;
		private IPreviewHelper _helperCurrent;
		private Stream _streamCurrent;

		public bool OpenLink(string filename)
		{
			// Closing first means a failed open still leaves no earlier preview on screen.
			ClosePreview();
			if (string.IsNullOrEmpty(filename) || !File.Exists(filename)) return false;

			Guid? guidHandler = FindHandler(Path.GetExtension(filename));
			if (guidHandler == null) return false;

			_helperCurrent = PreviewAppDescriptionFactory.Create(Path.GetExtension(filename), _lstHelpers);
			_helperCurrent?.Startup();

			object objHandler = Activator.CreateInstance(Type.GetTypeFromCLSID(guidHandler.Value, true));
			if (objHandler is IInitializeWithFile initFile)
			{
				// Mode 0 asks for read access; a path-based handler opens the file itself, so no
				// stream is kept.
				initFile.Initialize(filename, 0);
			}
			else if (objHandler is IInitializeWithStream initStream)
			{
				// The stream stays open in _streamCurrent for as long as the handler may read it
				// and is disposed in ClosePreview.
				_streamCurrent = File.OpenRead(filename);
				initStream.Initialize(new StreamWrapper(_streamCurrent), 0);
			}
			else
			{
				Marshal.FinalReleaseComObject(objHandler);
				// This also cleans up the helper already started above.
				ClosePreview();
				return false;
			}

			_previewHandler = (IPreviewHandler)objHandler;
			Rectangle rc = ClientRectangle;
			// Reading Handle creates this control's window if it does not exist yet, so the
			// handler has a parent to draw into.
			_previewHandler.SetWindow(Handle, ref rc);
			_previewHandler.DoPreview();
			return true;
		}

		/// <summary>
		/// Shell preview handlers only show files.
		/// </summary>
		public bool ShowContent(string strContent)
		{
			return false;
		}

		public void ClosePreview()
		{
			if (_previewHandler != null)
			{
				// Release and nulling sit in finally so a throwing Unload still frees the COM
				// object; the nulled fields make repeated calls harmless.
				try { _previewHandler.Unload(); }
				finally
				{
					Marshal.FinalReleaseComObject(_previewHandler);
					_previewHandler = null;
				}
			}

			_streamCurrent?.Dispose();
			_streamCurrent = null;

			_helperCurrent?.Cleanup();
			_helperCurrent = null;
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			if (_previewHandler != null)
			{
				Rectangle rc = ClientRectangle;
				_previewHandler.SetRect(ref rc);
				// Only helpers that ask for it get a full DoPreview again; other handlers are just
				// moved to the new rectangle.
				if (_helperCurrent != null && _helperCurrent.DoPreviewOnResize) _previewHandler.DoPreview();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) ClosePreview();
			base.Dispose(disposing);
		}

		/// <summary>
		/// The preview handler CLSID registered under the extension, or else under its file type.
		/// </summary>
		private static Guid? FindHandler(string strExt)
		{
			try
			{
				// For .docx this first tries .docx\ShellEx\{guid}; if that is absent, the default
				// value of .docx gives a file type name whose ShellEx subkey is tried instead.
				string strClsid = ReadDefault(strExt + "\\ShellEx\\" + PreviewHandlerGuid);
				if (strClsid == null)
				{
					string strProgId = ReadDefault(strExt);
					if (!string.IsNullOrEmpty(strProgId)) strClsid = ReadDefault(strProgId + "\\ShellEx\\" + PreviewHandlerGuid);
				}

				// A missing or malformed value fails TryParse and gives null.
				return Guid.TryParse(strClsid, out Guid guid) ? guid : null;
			}
			catch (Exception)
			{
				// No registry here.
				return null;
			}
		}

		private static string ReadDefault(string strKey)
		{
			using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(strKey))
			{
				// GetValue(null) reads the key's default value; a missing key or a non-string
				// value yields null.
				return key?.GetValue(null) as string;
			}
		}

		/// <summary>
		/// Read-only IStream over a .NET stream, for handlers that take a stream.
		/// </summary>
		private class StreamWrapper : IStream
		{
			private readonly Stream _stream;

			public StreamWrapper(Stream stream)
			{
				_stream = stream;
			}

			public void Read(byte[] pv, int cb, IntPtr pcbRead)
			{
				int nRead = _stream.Read(pv, 0, cb);
				if (pcbRead != IntPtr.Zero) Marshal.WriteInt32(pcbRead, nRead);
			}

			public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
			{
				// The cast maps the COM seek origins 0, 1 and 2 onto Begin, Current and End, which
				// share those values.
				long lnPos = _stream.Seek(dlibMove, (SeekOrigin)dwOrigin);
				if (plibNewPosition != IntPtr.Zero) Marshal.WriteInt64(plibNewPosition, lnPos);
			}

			public void Stat(out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, int grfStatFlag)
			{
				// Type 2 marks a stream; only the type and size are filled in.
				pstatstg = new System.Runtime.InteropServices.ComTypes.STATSTG { type = 2, cbSize = _stream.Length };
			}

			/// <summary>
			/// Writing, sizing and cloning throw, while commit, revert and locking do nothing, so
			/// handlers can only read and seek.
			/// </summary>
			public void Clone(out IStream ppstm) { throw new NotSupportedException(); }
			public void Commit(int grfCommitFlags) { }
			public void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten) { throw new NotSupportedException(); }
			public void LockRegion(long libOffset, long cb, int dwLockType) { }
			public void Revert() { }
			public void SetSize(long libNewSize) { throw new NotSupportedException(); }
			public void UnlockRegion(long libOffset, long cb, int dwLockType) { }
			public void Write(byte[] pv, int cb, IntPtr pcbWritten) { throw new NotSupportedException(); }
		}
	}
}
