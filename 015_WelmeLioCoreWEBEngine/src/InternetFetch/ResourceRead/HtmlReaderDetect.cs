using System.Net;

namespace WelmeLio.Core.WEBEngine.InternetFetch.ResourceRead
{
	/// <summary>
	/// Performs a detect
	/// </summary>
	internal class HtmlReaderDetect : HtmlReader, Interfaces.IResourceReaderDetect
	{
		/// <summary>
		/// Indicates if the resource exists
		/// </summary>
		private bool _bExists;
		/// <summary>
		/// The Accept header asked for, if any
		/// </summary>
		private readonly string _strAcceptResponse;

		/// <summary>
		/// Create a binary resource
		/// </summary>
		/// <param name="strURL"></param>
		public HtmlReaderDetect(Interfaces.ISiteResourceManager resourceManager, string strURL)
			: base(resourceManager, strURL) { }
		/// <summary>
		/// Create a detect that asks for a response type
		/// </summary>
		/// <param name="strURL"></param>
		/// <param name="strAcceptResponse"></param>
		public HtmlReaderDetect(Interfaces.ISiteResourceManager resourceManager, string strURL, string strAcceptResponse)
			: base(resourceManager, strURL)
		{
			_strAcceptResponse = strAcceptResponse;
		}
		/// <summary>
		/// Determine if the resource exists
		/// </summary>
		public bool Exists
		{
			get { return _bExists; }
		}
		/// <summary>
		/// Open the stream
		/// </summary>
		public override void Open()
		{
			var webResponse = OpenRequest();
			
			// Only 200 counts as existing; other successful codes such as 204 report false.
			_bExists = (webResponse.StatusCode == HttpStatusCode.OK);
		}
		/// <summary>
		/// Configure a web request
		/// </summary>
		/// <param name="webRequest"></param>
		protected override void ConfigureRequest(WebRequest webRequest)
		{
			// HEAD asks for headers only, so existence is checked without downloading the body.
			webRequest.Method = "HEAD";
			if (!string.IsNullOrEmpty(_strAcceptResponse))
				((HttpWebRequest)webRequest).Accept = _strAcceptResponse;
			base.ConfigureRequest(webRequest);
		}
	}
}
