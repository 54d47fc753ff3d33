using System;
using System.Linq;
using System.Text;

using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEBEngine.InternetFetch.ResourceRead;

using System.IO;

namespace WelmeLio.Core.WEBEngine.InternetFetch.Result
{
	/// <summary>
	/// Represents a destination text buffer
	/// </summary>
	public class ResultFetchTextBuffer : ResultFetchText
	{
		/// <summary>
		/// The text buffer
		/// </summary>
		private StringBuilder _sbBuffer;
		/// <summary>
		/// Create a destination buffer result
		/// </summary>
		/// <param name="strURL"></param>
		public ResultFetchTextBuffer(string strURL)
			: base(strURL) { }
		/// <summary>
		/// The outcome of the operation
		/// </summary>
		public StringBuilder TextBuffer
		{
			get { return _sbBuffer; }
		}
		/// <summary>
		/// Determine if the buffer has data
		/// </summary>
		/// <returns></returns>
		public bool HasText()
		{
			// Null until the fetch initialises, so this returns false before then.
			if (_sbBuffer == null)
				return false;
			return _sbBuffer.Length > 0;
		}
		/// <summary>
		/// Initialise the operation
		/// </summary>
		protected override void OnFetchInitialise()
		{
			// Replaced on each initialise; a StringBuilder taken earlier from TextBuffer keeps the
			// old text.
			_sbBuffer = new StringBuilder();
			
			base.OnFetchInitialise();
		}
		/// <summary>
		/// Accept the resource
		/// </summary>
		/// <param name="taskMonitor"></param>
		/// <param name="textReader"></param>
		/// <param name="funcRunning"></param>
		protected internal override void OnResource(InternetFetch.Interfaces.ISiteFetchTaskMonitor taskMonitor, TextReader textReader, Func<bool> funcRunning)
		{
			char[] charBuffer = new char[1024];
			int intCount = textReader.Read(charBuffer, 0, charBuffer.Length);

			while (intCount > 0)
			{
				// Stops after the current block once running ends; text already appended is kept.
				if (!funcRunning())
					break;

				_sbBuffer.Append(charBuffer, 0, intCount);

				intCount = textReader.Read(charBuffer, 0, charBuffer.Length);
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
	}
}
