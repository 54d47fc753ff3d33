using WelmeLio.Core.WEB.Common.MIMETypes;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;

namespace WelmeLio.Core.WEBEngine.InternetFetch.Interfaces
{
	/// <summary>
	/// The manager that runs fetch tasks: it knows the MIME types and makes the results.
	/// </summary>
	public interface ISiteResourceManager
	{
		MIMETypeFileMap MimeTypes { get; }

		ResultFactory ResultFactory { get; }
	}
}
