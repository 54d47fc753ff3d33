/*
 * Passes every read, write, seek and length call through to a wrapped stream while keeping
 * disposal from reaching it, so a reader or writer built on top can be disposed without closing a
 * stream its caller still owns.
 */
namespace WelmeLio.Core.IO.Common {
	using System.IO;

	public class StreamNoClose : Stream {
		private Stream _streamWrap;

		public StreamNoClose(Stream stream) {
			_streamWrap = stream;
		}

		/// <summary>
		/// Only drops the reference; base.Dispose is not called and the wrapped stream stays open,
		/// owned by whoever created it.
		/// </summary>
		protected override void Dispose(bool disposeManaged) {
			//Close stream within Stream - which means nothing. Do not close contained stream.
			_streamWrap = null;
		}

		#region Properties...
		public override bool CanRead {
			get {
				return _streamWrap.CanRead;
			}
		}

		public override bool CanSeek {
			get {
				return _streamWrap.CanSeek;
			}
		}

		public override bool CanWrite {
			get {
				return _streamWrap.CanWrite;
			}
		}

		public override long Length {
			get {
				return _streamWrap.Length;
			}
		}

		public override long Position {
			get {
				return _streamWrap.Position;
			}
			set {
				_streamWrap.Position = value;
			}
		}
		#endregion //Properties...

		#region Methods...
		public override int Read(byte[] buffer, int offset, int count) {
			return _streamWrap.Read(buffer, offset, count);
		}

		public override void Write(byte[] buffer, int offset, int count) {
			_streamWrap.Write(buffer, offset, count);
		}

		public override void Flush() {
			_streamWrap.Flush();
		}

		public override long Seek(long offset, SeekOrigin origin) {
			return _streamWrap.Seek(offset, origin);
		}

		public override void SetLength(long value) {
			_streamWrap.SetLength(value);
		}
		#endregion //Methods...
	}
}
