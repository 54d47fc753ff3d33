using System.Net;
using System.IO;

using WelmeLio.Core.WEBEngine.InternetFetch.Extras;
using WelmeLio.Core.WEBEngine.InternetFetch.Interfaces;

namespace WelmeLio.Core.WEBEngine.InternetFetch.ResourceRead
{
	/// <summary>
	/// Performs a read against a HTML file
	/// </summary>
	internal class HtmlReaderBinary : HtmlReader, IResourceReaderBinary
	{
		/// <summary>
		/// The stream monitor
		/// </summary>
		private StreamMonitor _streamMonitor;

		/// <summary>
		/// Create a binary resource
		/// </summary>
		/// <param name="strURL"></param>
		public HtmlReaderBinary(ISiteResourceManager resourceManager, string strURL)
			: base(resourceManager, strURL) { }
		/// <summary>
		/// Free resources
		/// </summary>
		/// <param name="bDirectCall"></param>
		protected override void DisposeObject(bool bDirectCall)
		{
			// The monitor wraps the response stream, so it is closed before the base closes the
			// response.
			if (bDirectCall)
			{
				if (_streamMonitor != null)
				{
					_streamMonitor.Close();
					_streamMonitor = null;
				}			
			}

			base.DisposeObject(bDirectCall);
		}
		/// <summary>
		/// The data stream can then be read
		/// </summary>
		public Stream DataStream
		{
			// Null until Open succeeds and again after dispose.
			get { return _streamMonitor; }
		}
		/// <summary>
		/// The total amount of data consumed
		/// </summary>
		public override long TotalBytesRead
		{
			get
			{
				if (_streamMonitor == null)
					return 0;
				// Reports bytes consumed so far through the monitor, for progress while reading.
				return _streamMonitor.TotalBytesRead;
			}
		}
		/// <summary>
		/// Open the stream
		/// </summary>
		public override void Open()
		{
			var webResponse = OpenRequest();
			
			// The response stream is wrapped so that bytes read can be counted.
			_streamMonitor = new StreamMonitor(webResponse.GetResponseStream());
		}
		/// <summary>
		/// Configure a web request
		/// </summary>
		/// <param name="webRequest"></param>
		protected override void ConfigureRequest(WebRequest webRequest)
		{
			base.ConfigureRequest(webRequest);
		}
	}
}
