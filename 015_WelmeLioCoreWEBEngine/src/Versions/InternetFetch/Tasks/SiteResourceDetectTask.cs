/*
 * Checks whether the resource at a URL exists. File URLs get a file reader and all others get an
 * HTML reader that also takes the accept-response value. Once the base class has opened the
 * reader, OnExecute builds a detect result from the manager's factory and completes it with the
 * reader's Exists flag.
 */
using System;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEBEngine.Interfaces;
using WelmeLio.Core.WEBEngine.InternetFetch.Interfaces;
using WelmeLio.Core.WEBEngine.InternetFetch.ResourceRead;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Detect;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Shared;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Tasks
{
	/// <summary>
	/// A task used for checking resources.
	/// Members are not listed here because they should not be used in code.
	/// Do not call any directly, instead use the SiteFetcher
	/// </summary>
	internal class SiteResourceDetectTask : SiteFetchTask<IResourceReaderDetect>
	{
		internal SiteResourceDetectTask( string fetchUrl ) : base( fetchUrl )
		{
		}

		internal SiteResourceDetectTask( string fetchUrl, string acceptResponse ) : base( fetchUrl, acceptResponse )
		{
		}

		internal SiteResourceDetectTask( string fetchUrl, object objParam, Action<Tracker> actComplete ) : base( fetchUrl, objParam, actComplete )
		{
		}

		internal SiteResourceDetectTask( string fetchUrl, string acceptResponse, object objParam, Action<Tracker> actComplete ) : base( fetchUrl, acceptResponse, objParam, actComplete )
		{
		}

		protected override IResourceReaderDetect CreateSource( ISiteResourceManager resourceManager, string strURL, string acceptResponse )
		{
			// acceptResponse only reaches the HTML reader; the file reader is built without it.
			if( URLHelper.IsFile( strURL ) == true )
			{
				return new FileReaderDetect( resourceManager, strURL );
			}

			return new HtmlReaderDetect( resourceManager, strURL, acceptResponse );
		}

		protected override ResultBase OnExecute( ISiteResourceManager resourceManager, IResourceReader resourceReader, object objParam, ISiteFetchTaskMonitor taskMonitor )
		{
			ResultDetect tResult = null;
			// If the reader is not a detect reader, the method returns null, and the base class
			// stores that null with no error result.
			IResourceReaderDetect tReaderDetect = resourceReader as IResourceReaderDetect;
			if(tReaderDetect != null)
			{
				tResult = resourceManager.ResultFactory.CreateDetectResult( resourceReader, objParam );
				// Completion is reported through taskMonitor, which is either the task's tracker
				// or EmptyMonitor.Monitor.
				tResult._DetectComplete( taskMonitor, tReaderDetect.Exists );
			}

			return tResult;

		}
	}
}
