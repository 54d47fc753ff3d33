using System;
using System.Text;

using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEBEngine.Helper;

using System.IO;

namespace WelmeLio.Core.WEBEngine.InternetFetch.Result
{
	/// <summary>
	/// Represents a resource to be stored into a buffer object
	/// </summary>
	public class ResultFetchBinaryBuffer : ResultFetchBinary
	{
		/// <summary>
		/// The destination buffer
		/// </summary>
		private MemoryStream _memoryStream;
		/// <summary>
		/// Create a destination buffer result
		/// </summary>
		/// <param name="strURL"></param>
		public ResultFetchBinaryBuffer(string strURL)
			: base(strURL) { }
		/// <summary>
		/// Free resources
		/// </summary>
		/// <param name="bDirectCall"></param>
		protected override void DisposeObject(bool bDirectCall)
		{
			// Only a direct Dispose call releases the buffer; from the finalizer the MemoryStream
			// may already be collected, so it is left alone.
			if (bDirectCall)
			{
				CloseStream();
			}

			base.DisposeObject(bDirectCall);
		}
		/// <summary>
		/// Detatch the buffer
		/// </summary>
		/// <returns></returns>
		public MemoryStream DetatchBuffer()
		{
			// The caller takes ownership of the returned stream; after this the result holds no
			// buffer, so a later Dispose will not close it and HasData returns false.
			MemoryStream memoryResult = _memoryStream;

			if (_memoryStream != null)
			{
				// Rewound so the new owner can read from the start without seeking.
				_memoryStream.Seek(0, SeekOrigin.Begin);
				_memoryStream = null;
			}

			return memoryResult;
		}
		/// <summary>
		/// Open a stream
		/// </summary>
		/// <returns></returns>
		public Stream OpenStream()
		{
			// Returns null before the fetch has initialised or after the buffer was detached or
			// disposed.
			if (_memoryStream != null)
			{
				_memoryStream.Seek(0, SeekOrigin.Begin);
				// The BufferedStream wraps the shared MemoryStream, so closing the returned stream
				// also closes the buffer held here.
				return new BufferedStream(_memoryStream);
			}

			return null;
		}
		/// <summary>
		/// Open a text reader
		/// </summary>
		/// <returns></returns>
		public TextReader OpenText()
		{
			if (_memoryStream != null)
			{
				_memoryStream.Seek(0, SeekOrigin.Begin);
				// Encoding detection starts at offset zero, which is why the seek comes first;
				// UTF-8 is the fallback when nothing is detected.
				var encoding = HTMLFileHelper.DetectEncoding(_memoryStream, Encoding.UTF8);
				return new StreamReader(_memoryStream, encoding);
			}

			return null;
		}
		/// <summary>
		/// Determine if the buffer has data
		/// </summary>
		/// <returns></returns>
		public bool HasData()
		{
			if (_memoryStream == null)
				return false;
			return _memoryStream.Length > 0;
		}
		/// <summary>
		/// Initialise the operation
		/// </summary>
		protected override void OnFetchInitialise()
		{
			// A fresh buffer per fetch, so a reused result does not keep bytes from an earlier
			// run.
			_memoryStream = new MemoryStream();
			
			base.OnFetchInitialise();
		}
		/// <summary>
		/// Accept the resource
		/// </summary>
		/// <param name="taskMonitor"></param>
		/// <param name="stream"></param>
		/// <param name="funcRunning"></param>
		protected internal override void OnResource(InternetFetch.Interfaces.ISiteFetchTaskMonitor taskMonitor, Stream stream, Func<bool> funcRunning)
		{
			byte[] readBuffer = new byte[1024];
			int intCount = stream.Read(readBuffer, 0, readBuffer.Length);

			while (intCount > 0)
			{
				// Cancellation is checked after each read, so at most one further 1024-byte block
				// is read but not stored once running stops.
				if (!funcRunning())
					break;

				_memoryStream.Write(readBuffer, 0, intCount);

				intCount = stream.Read(readBuffer, 0, readBuffer.Length);
			}			
		}
		/// <summary>
		/// Fetch is completed
		/// </summary>
		/// <param name="responseStatus"></param>
		protected override void OnFetchComplete(ResponseStatus responseStatus)
		{
			base.OnFetchComplete(responseStatus);
		}
		/// <summary>
		/// Close the stream
		/// </summary>
		private void CloseStream()
		{
			if (_memoryStream != null)
			{
				_memoryStream.Dispose();
				_memoryStream = null;
			}
		}
	}
}
