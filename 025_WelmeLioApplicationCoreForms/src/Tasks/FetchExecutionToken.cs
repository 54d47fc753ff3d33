/*
 * Sends a license check request by POST to the task's call URL and passes the result to the
 * callback given at construction. Success and failure both end in that callback: a thrown error is
 * logged and replaced by a local response with status code "EXP_LOCAL" and the exception message.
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

public class FetchExecutionToken : NetworkTask {
  readonly LicenseCheckRequest _licenseCheckRequest;
  readonly Action<LicenseCheckResponse> _actionCallback;

  public FetchExecutionToken(string strURL, ProxyConfig proxyConfig, LicenseCheckRequest licenseCheckRequest, Action<LicenseCheckResponse> actionCallback) 
                    : base(strURL, proxyConfig) {
    _licenseCheckRequest = licenseCheckRequest;
    _actionCallback = actionCallback;
  }

  public override void Execute(ITaskManager tmOwner, ITaskExecutor teExecutor) {
    Dispatcher dispatcher = (Dispatcher)tmOwner;
    LicenseCheckResponse lcrResponse;

    // UpdateStarted is matched by exactly one UpdateComplete, the overload taking the error on
    // failure, and the finally block closes the call opened here on either path.
    UpdateStarted();
    try {
      APICallXML apiManifestGet = OpenCall();

      AppLog.Output.WriteActivity("License check started", "Maintenance");

      lcrResponse = apiManifestGet.Execute<LicenseCheckRequest, LicenseCheckResponse>("POST", this.CallUrl, _licenseCheckRequest);

      // Execute can return null; then no completion is logged and the callback receives null, so
      // callers must handle a null response.
      if (lcrResponse != null) {
        AppLog.Output.WriteActivity("License check complete - version '" + lcrResponse.LatestVersion + "' detected", "Maintenance");
      }

      UpdateComplete();
    } 
    catch (Exception eError) {
      AppLog.Output.WriteError("License check", "Maintenance", eError);

      // The substitute response lets the callback read the failure through StatusCode and Message
      // instead of an exception.
      lcrResponse = new LicenseCheckResponse();
      lcrResponse.StatusCode = "EXP_LOCAL";
      lcrResponse.Message = eError.Message;

      UpdateComplete(eError);
    }
    finally {
      CloseCall();
    }

    // The callback runs after CloseCall and outside the try, so an exception it throws is not
    // logged or reported as a failed check.
    _actionCallback(lcrResponse);
  }
}
