using System;
using System.IO;

namespace WelmeLio.Core.WEBEngine.InternetFetch.Result
{
	/// <summary>
	/// Represents a binary result
	/// </summary>
	public abstract class ResultFetchBinary : ResultFetch
	{
		/// <summary>
		/// Accept the stream
		/// </summary>
		/// <param name="taskMonitor"></param>
		/// <param name="stream"></param>
		/// <param name="funcRunning"></param>
		protected internal abstract void OnResource(InternetFetch.Interfaces.ISiteFetchTaskMonitor taskMonitor, Stream stream, Func<bool> funcRunning);
		/// <summary>
		/// Initialise the fetch
		/// </summary>
		/// <param name="strURL"></param>
		protected ResultFetchBinary(string strURL)
			: base(strURL) { }
	}
}
