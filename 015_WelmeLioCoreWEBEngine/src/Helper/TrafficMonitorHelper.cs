/*
 * Extension methods that let callers query and feed an optional ITrafficMonitorService without
 * null checks of their own. The connection queries ask the service to update its internet status
 * and return true only for InternetStatus.Connected. With no service they return true, so callers
 * go ahead as if online. The logging methods add a sample to the service, first mapping exceptions
 * through ProcessNetError, and return false when there is no service.
 */
using System;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEB.Interface;


namespace WelmeLio.Core.WEBEngine.Helper
{
  public static class TrafficMonitorHelper
  {
    public static bool HaveConnection(this ITrafficMonitorService trafficMonitorService)
    {
      if (trafficMonitorService == null)
      {
        return true;
      }

      // Passes false as forceCheck, so no forced check is requested.
      var uiServiceInternetStatus = trafficMonitorService.UpdateInternetStatus(false);

      return (uiServiceInternetStatus == InternetStatus.Connected);
    }

    public static bool HaveConnection(this ITrafficMonitorService trafficMonitorService, bool forceCheck)
    {
      if (trafficMonitorService == null)
      {
        return true;
      }

      var iiServiceInternetStatus = trafficMonitorService.UpdateInternetStatus(forceCheck);

      return (iiServiceInternetStatus == InternetStatus.Connected);
    }

    /// <summary>
    /// Behaves exactly like HaveConnection with forceCheck.
    /// </summary>
    public static bool CheckConnection(this ITrafficMonitorService trafficMonitorService, bool forceCheck)
    {
      if (trafficMonitorService == null)
      {
        return true;
      }

      var iiServiceInternetStatus = trafficMonitorService.UpdateInternetStatus(forceCheck);

      return (iiServiceInternetStatus == InternetStatus.Connected);
    }

    public static bool LogError(this ITrafficMonitorService trafficMonitorService, Exception errorProcess)
    {
      if (trafficMonitorService == null)
      {
        return false;
      }

      // The exception is mapped through ProcessNetError, and the result of AddSample is returned
      // to the caller.
      var srErrorStatus = errorProcess.ProcessNetError();
      return trafficMonitorService.AddSample(srErrorStatus);
    }

    public static bool LogStatus(this ITrafficMonitorService trafficMonitorService, ResponseStatus responseStatus)
    {
      if (trafficMonitorService == null)
      {
        return false;
      }

      return trafficMonitorService.AddSample(responseStatus);
    }
  }
}
