using System;
using WelmeLio.ApplicationCore.Common.Maintenance;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Threading;
using WelmeLio.Core.WEB.Direct.API;
using WelmeLio.Core.WEB.ProxyManager.Model;
using WelmeLio.Internal.Descriptor.API.Model.OnlineV1;
using WelmeLio.Core.Architecture.Logging.Extentions;

namespace WelmeLio.ApplicationCore.Forms.Tasks;

/// <summary>
/// Posts a version enquiry on a background task. The callback always receives a response, or null
/// when the server returned none.
/// </summary>
public class GetOnlineVersion : NetworkTask {
  readonly VersionEnquiry _versionEnquiry;
  readonly Action<VersionResponse> _actionCallback;

  public GetOnlineVersion(string strURL, ProxyConfig proxyConfig, VersionEnquiry versionEnquiry, Action<VersionResponse> actionCallback)
                    : base(strURL, proxyConfig) {
    _versionEnquiry = versionEnquiry;
    _actionCallback = actionCallback;
  }

  public override void Execute(ITaskManager tmOwner, ITaskExecutor teExecutor) {
    VersionResponse vrResponse;

    UpdateStarted();
    try {
      APICallXML apiVersionGet = OpenCall();

      AppLog.Output.WriteActivity("Version check started", "Maintenance");

      vrResponse = apiVersionGet.Execute<VersionEnquiry, VersionResponse>("POST", this.CallUrl, _versionEnquiry);

      if (vrResponse != null) {
        AppLog.Output.WriteActivity("Version check complete - version '" + vrResponse.LatestVersion + "' detected", "Maintenance");
      }

      UpdateComplete();
    }
    catch (Exception eError) {
      AppLog.Output.WriteError("Version check", "Maintenance", eError);

      vrResponse = new VersionResponse();
      vrResponse.StatusCode = "EXP_LOCAL";
      vrResponse.Message = eError.Message;

      UpdateComplete(eError);
    }
    finally {
      CloseCall();
    }

    // Runs on the task's thread; callers that touch forms must marshal the call.
    _actionCallback(vrResponse);
  }
}
