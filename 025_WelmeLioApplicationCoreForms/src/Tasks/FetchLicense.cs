using System;
using WelmeLio.ApplicationCore.Common.Maintenance;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Threading;
using WelmeLio.Core.WEB.Direct.API;
using WelmeLio.Core.WEB.ProxyManager.Model;
using WelmeLio.Product.Descriptor.Online;
using WelmeLio.Core.Architecture.Logging.Extentions;

namespace WelmeLio.ApplicationCore.Forms.Tasks;

/// <summary>
/// Asks for an evaluation licence on a background task. A failure becomes a response carrying the
/// error message, so the callback can tell it from a reply.
/// </summary>
public class FetchLicense : NetworkTask {
  readonly FetchLicenseRequest _fetchLicenseRequest;
  readonly Action<FetchLicenseResponse> _actionCallback;

  public FetchLicense(string strURL, ProxyConfig proxyConfig, FetchLicenseRequest fetchLicenseRequest, Action<FetchLicenseResponse> actionCallback)
                    : base(strURL, proxyConfig) {
    _fetchLicenseRequest = fetchLicenseRequest;
    _actionCallback = actionCallback;
  }

  public override void Execute(ITaskManager tmOwner, ITaskExecutor teExecutor) {
    FetchLicenseResponse flrResponse;

    UpdateStarted();
    try {
      APICallXML apiFetch = OpenCall();

      AppLog.Output.WriteActivity("License fetch started", "Maintenance");

      flrResponse = apiFetch.Execute<FetchLicenseRequest, FetchLicenseResponse>("POST", this.CallUrl, _fetchLicenseRequest);

      if (flrResponse != null) {
        AppLog.Output.WriteActivity("License fetch complete", "Maintenance");
      }

      UpdateComplete();
    }
    catch (Exception eError) {
      AppLog.Output.WriteError("License fetch", "Maintenance", eError);

      flrResponse = new FetchLicenseResponse();
      flrResponse.ErrorMessage = eError.Message;

      UpdateComplete(eError);
    }
    finally {
      CloseCall();
    }

    // Runs on the task's thread; LicenseFetch marshals to the UI thread itself.
    _actionCallback(flrResponse);
  }
}
