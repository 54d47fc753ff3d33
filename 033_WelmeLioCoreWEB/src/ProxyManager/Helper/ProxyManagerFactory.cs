/*
 * Picks a proxy manager from the number of records, with the config used only when there are none.
 */
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.WEB.ProxyManager.Interface;
using WelmeLio.Core.WEB.ProxyManager.Model;

namespace WelmeLio.Core.WEB.ProxyManager.Helper
{
  public static class ProxyManagerFactory
  {
    /// <summary>
    /// ToList enumerates once, so the list can be counted and indexed. Zero records give a single
    /// manager from the config, or an empty one without it. One record gives a single manager, and
    /// two or more give a multi manager, ignoring the config.
    /// </summary>
    public static IProxyManager CreateManager(IEnumerable<IProxyRecord> enumRecords, ProxyConfig proxyConfig)
    {
      var colProxies = enumRecords != null ? enumRecords.ToList() : null;

      if (null == colProxies || 0 == colProxies.Count)
      {
        if (null != proxyConfig)
          return new ProxyManagerSingle(proxyConfig);
        return new ProxyManagerEmpty();
      }

      if (1 == colProxies.Count)
        return new ProxyManagerSingle(colProxies[0]);

      return new ProxyManagerMulti(colProxies);
    }
  }
}
