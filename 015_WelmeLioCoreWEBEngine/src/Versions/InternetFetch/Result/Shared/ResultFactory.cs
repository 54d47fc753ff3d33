using System;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEBEngine.InternetFetch.Interfaces;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Detect;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared
{
    /// <summary>
    /// Makes the results of the fetch tasks; a site resource manager can give its own kinds of
    /// result, using objParam, the parameter the task was queued with.
    /// </summary>
    public class ResultFactory
    {
        public virtual ResultError CreateErrorResult(IResourceReader resourceReader, Exception expError, ResponseStatus responseStatus, object objParam)
        {
            return new ResultError(resourceReader, expError, responseStatus);
        }

        public virtual ResultDetect CreateDetectResult(IResourceReader resourceReader, object objParam)
        {
            return new ResultDetect(resourceReader);
        }
    }
}
