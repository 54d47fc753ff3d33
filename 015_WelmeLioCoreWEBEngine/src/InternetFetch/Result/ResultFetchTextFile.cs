using System;

using WelmeLio.Core.WEB.Extensions;

using WelmeLio.Core.WEBEngine.InternetFetch.Interfaces;

using System.IO;

namespace WelmeLio.Core.WEBEngine.InternetFetch.Result
{
	/// <summary>
	/// Represents a destnation text file
	/// </summary>
	public class ResultFetchTextFile : ResultFetchText
	{
		/// <summary>
		/// The destination text file name
		/// </summary>
		private readonly string _strFileName;
		/// <summary>
		/// The file stream
		/// </summary>
		private FileStream _fileStream;
		/// <summary>
		/// A text writer
		/// </summary>
		private TextWriter _textWriter;

		/// <summary>
		/// Create a text file as target
		/// </summary>
		/// <param name="strURL"></param>
		/// <param name="strFileName"></param>
		protected ResultFetchTextFile(string strURL, string strFileName)
			: base(strURL)
		{
			_strFileName = strFileName;
		}
		/// <summary>
		/// A file name
		/// </summary>
		public string FileName
		{
			get { return _strFileName; }
		}
		/// <summary>
		/// Initialise the operation
		/// </summary>
		protected override void OnFetchInitialise()
		{
			// FileMode.Create truncates an existing file; FileShare.Read lets other readers watch
			// the file while it is written.
			_fileStream = new FileStream(_strFileName, FileMode.Create, FileAccess.Write, FileShare.Read);
			_textWriter = new StreamWriter(_fileStream);
			base.OnFetchInitialise();
		}
		/// <summary>
		/// Accept text reader content
		/// </summary>
		/// <param name="taskMonitor"></param>
		/// <param name="textReader"></param>
		/// <param name="funcRunning"></param>
		protected internal override void OnResource(ISiteFetchTaskMonitor taskMonitor, TextReader textReader, Func<bool> funcRunning)
		{
			char[] charBuffer = new char[1024];
			int intCount = textReader.Read(charBuffer, 0, charBuffer.Length);

			while (intCount > 0)
			{
				// Stops after the current block once running ends; text already written stays in
				// the file.
				if (!funcRunning())
					break;

				_textWriter.Write(charBuffer, 0, intCount);

				intCount = textReader.Read(charBuffer, 0, charBuffer.Length);
			}
		}
		/// <summary>
		/// Fetch is completed
		/// </summary>
		/// <param name="responseStatus"></param>
		protected override void OnFetchComplete(ResponseStatus responseStatus)
		{
			// The writer is closed before the base hook so its buffered text is flushed to the
			// file before completion is reported.
			CloseStream();
			base.OnFetchComplete(responseStatus);
		}
		/// <summary>
		/// Close the stream and free
		/// </summary>
		private void CloseStream()
		{
			if (_textWriter != null)
			{
				// The writer is disposed first so it flushes into the file stream before that
				// stream is closed.
				_textWriter.Dispose();
				_textWriter = null;
			}

			if (_fileStream != null)
			{
				_fileStream.Dispose();
				_fileStream = null;
			}
		}
	}
}
