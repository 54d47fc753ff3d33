/*
 * Base for maintenance tasks that hold one network call at a time: a subclass opens it, uses it
 * and clears it, while Abandon can abort the open call from another thread.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using WelmeLio.ApplicationCore.Common.Maintenance;
using WelmeLio.Core.WEB.Direct.Resource;
using WelmeLio.Core.WEB.Model;

namespace WelmeLio.ApplicationCore.Forms.Tasks
{
  public abstract class NetworkTask : MaintenanceTask
  {
    #region Constructors

    protected NetworkTask(String strURL, ProxyConfig proxyConfig)
    {
      _strURL = strURL;
      _proxyConfig = proxyConfig;
    }

    #endregion

    #region Properties

    public String CallUrl => _strURL;

    #endregion

    #region Overrides of MaintenanceTask

    public override void Abandon()
    {
      AbandonCall();
    }

    #endregion

    protected APICallXML OpenCall()
    {
      // A call left open is replaced, so only the newest one can be aborted.
      lock (SyncObject)
        _xmlCallGet = new APICallXML(20, _proxyConfig);

      return _xmlCallGet;
    }

    protected void AbandonCall()
    {
      lock (SyncObject)
      {
        if (_xmlCallGet != null)
          _xmlCallGet.Abort();
      }
    }

    protected void CloseCall()
    {
      // After clearing, Abandon does nothing until the next OpenCall.
      lock (SyncObject)
        _xmlCallGet = null;
    }

    private readonly String _strURL;
    private readonly ProxyConfig _proxyConfig;

    private APICallXML _xmlCallGet;
  }
}
