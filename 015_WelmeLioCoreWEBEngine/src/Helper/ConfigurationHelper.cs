/*
 * Sets process-wide ServicePointManager defaults: OS-chosen TLS protocols, 100 connections per
 * endpoint, and no Expect: 100-continue handshake.
 */
using System.Net;


namespace WelmeLio.Core.WEBEngine.Helper
{
  public static class ConfigurationHelper
  {
    public static void InitInternet()
    {
      ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
      ServicePointManager.DefaultConnectionLimit = 100;
      ServicePointManager.Expect100Continue = false;
    }
  }
}
