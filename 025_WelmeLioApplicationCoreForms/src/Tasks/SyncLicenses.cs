/*
 * Posts a license sync request to the task's call URL and hands the reply to the callback supplied
 * at construction. When the call throws, the error is logged and a local LicenseSyncResponse with
 * status "EXP_LOCAL" and the exception's message is passed instead.
 */
using System;
using WelmeLio.ApplicationCore.Common.Maintenance;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Threading;
using WelmeLio.Core.WEB.Direct.API;
using WelmeLio.Core.WEB.ProxyManager.Model;
using WelmeLio.Internal.Descriptor.API.Model.OnlineV1;
using WelmeLio.Core.Architecture.Logging.Extentions;

namespace WelmeLio.ApplicationCore.Forms.Tasks;

public class SyncLicenses : NetworkTask {
  readonly LicenseSyncRequest _licenseCheckRequest;
  readonly Action<LicenseSyncResponse> _actionCallback;

  public SyncLicenses(string strURL, ProxyConfig proxyConfig, LicenseSyncRequest licenseCheckRequest, Action<LicenseSyncResponse> actionCallback) 
                    : base(strURL, proxyConfig) {
    _licenseCheckRequest = licenseCheckRequest;
    _actionCallback = actionCallback;
  }

  public override void Execute(ITaskManager tmOwner, ITaskExecutor teExecutor) {
    Dispatcher dispatcher = (Dispatcher)tmOwner;
    LicenseSyncResponse lcrResponse;

    // Progress is reported as started here and completed once, with the error when the post fails,
    // while the finally block closes the call in both cases.
    UpdateStarted();
    try {
      APICallXML apiManifestGet = OpenCall();

      AppLog.Output.WriteActivity("License sync started", "Maintenance");

      lcrResponse = apiManifestGet.Execute<LicenseSyncRequest, LicenseSyncResponse>("POST", this.CallUrl, _licenseCheckRequest);

      // A null reply skips the completion log and reaches the callback as null.
      if (lcrResponse != null) {
        AppLog.Output.WriteActivity("License sync complete", "Maintenance");
      }

      UpdateComplete();
    } 
    catch (Exception eError) {
      AppLog.Output.WriteError("License sync", "Maintenance", eError);

      // Building a response here gives the callback one shape for both outcomes, with the failure
      // carried in StatusCode and Message.
      lcrResponse = new LicenseSyncResponse();
      lcrResponse.StatusCode = "EXP_LOCAL";
      lcrResponse.Message = eError.Message;

      UpdateComplete(eError);
    }
    finally {
      CloseCall();
    }

    // Invoked after the call is closed and outside the try, so errors from the callback propagate
    // to the executor rather than being logged here.
    _actionCallback(lcrResponse);
  }
}
