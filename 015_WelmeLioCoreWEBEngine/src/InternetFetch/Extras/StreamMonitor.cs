using System;
using System.IO;

namespace WelmeLio.Core.WEBEngine.InternetFetch.Extras
{
	/// <summary>
	/// Reads through another stream and counts the bytes read, for progress while a response is
	/// read.
	/// </summary>
	public class StreamMonitor : Stream
	{
		/// <summary>
		/// The stream read through
		/// </summary>
		private Stream _streamSource;
		/// <summary>
		/// The bytes read so far
		/// </summary>
		private long _lngTotalBytesRead;

		/// <summary>
		/// Monitor a stream
		/// </summary>
		/// <param name="streamSource"></param>
		public StreamMonitor(Stream streamSource)
		{
			_streamSource = streamSource;
		}
		/// <summary>
		/// The total bytes read
		/// </summary>
		public long TotalBytesRead
		{
			get { return _lngTotalBytesRead; }
		}

		public override bool CanRead
		{
			get { return true; }
		}

		public override bool CanSeek
		{
			get { return false; }
		}

		public override bool CanWrite
		{
			get { return false; }
		}

		public override long Length
		{
			get { throw new NotSupportedException(); }
		}

		public override long Position
		{
			get { return _lngTotalBytesRead; }
			set { throw new NotSupportedException(); }
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			int intRead = _streamSource.Read(buffer, offset, count);

			_lngTotalBytesRead += intRead;

			return intRead;
		}

		public override void Flush()
		{
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new NotSupportedException();
		}

		public override void SetLength(long value)
		{
			throw new NotSupportedException();
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			throw new NotSupportedException();
		}
		/// <summary>
		/// Closing the monitor closes the stream read through
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && _streamSource != null)
			{
				_streamSource.Dispose();
				_streamSource = null;
			}

			base.Dispose(disposing);
		}
	}
}
