using System;
using System.IO;

namespace WelmeLio.Core.WEBEngine.InternetFetch.Result
{
	/// <summary>
	/// Represents a text resource
	/// </summary>
	public abstract class ResultFetchText : ResultFetch
	{
		/// <summary>
		/// Accept the reader
		/// </summary>
		/// <param name="taskMonitor"></param>
		/// <param name="textReader"></param>
		/// <param name="funcRunning"></param>
		protected internal abstract void OnResource(InternetFetch.Interfaces.ISiteFetchTaskMonitor taskMonitor, TextReader textReader, Func<bool> funcRunning);
		/// <summary>
		/// Create a result
		/// </summary>
		/// <param name="strURL"></param>
		protected ResultFetchText(string strURL)
			: base(strURL) { }
	}
}
