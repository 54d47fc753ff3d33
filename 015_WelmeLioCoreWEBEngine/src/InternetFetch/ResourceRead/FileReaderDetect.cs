using System;
using System.IO;

using WelmeLio.Core.WEBEngine.InternetFetch.Interfaces;

namespace WelmeLio.Core.WEBEngine.InternetFetch.ResourceRead
{
	/// <summary>
	/// Performs a detect against a local file
	/// </summary>
	internal class FileReaderDetect : IResourceReaderDetect
	{
		/// <summary>
		/// The file URL
		/// </summary>
		private readonly string _strURL;
		/// <summary>
		/// Indicates if the file exists
		/// </summary>
		private bool _bExists;

		/// <summary>
		/// Create a file detect; a local file needs nothing of the resource manager
		/// </summary>
		/// <param name="resourceManager"></param>
		/// <param name="strURL"></param>
		public FileReaderDetect(ISiteResourceManager resourceManager, string strURL)
		{
			_strURL = strURL;
		}
		/// <summary>
		/// The file URL
		/// </summary>
		public string URL
		{
			get { return _strURL; }
		}
		/// <summary>
		/// Determine if the file exists
		/// </summary>
		public bool Exists
		{
			get { return _bExists; }
		}
		/// <summary>
		/// Look for the file
		/// </summary>
		public void Open()
		{
			_bExists = File.Exists(new Uri(_strURL).LocalPath);
		}
		/// <summary>
		/// Nothing is held open
		/// </summary>
		public void Close()
		{
		}
	}
}
