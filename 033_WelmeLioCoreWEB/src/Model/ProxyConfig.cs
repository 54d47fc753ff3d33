/*
 * Holds a proxy host, port and local-bypass flag that cannot change after construction, plus a
 * shared Empty instance whose blank location makes IsNullOrEmpty return true. The shorter
 * constructors default the port to 8080 and bypass to true.
 */
using System;

namespace WelmeLio.Core.WEB.ProxyManager.Model
{
    public class ProxyConfig
    {
        /// <summary>
        /// Built by the private constructor, so its port stays -1, a value the public constructors
        /// cannot produce.
        /// </summary>
        public static ProxyConfig Empty = new ProxyConfig();

        private readonly string _proxyLocation;
        private readonly int _proxyPort;
        private readonly bool _bypassLocal;

        private ProxyConfig()
        {
            this._proxyLocation = string.Empty;
            this._proxyPort = -1;
            this._bypassLocal = true;
        }
        public ProxyConfig(string proxyLocation) : this(proxyLocation, 8080, true) { }
        public ProxyConfig(string proxyLocation, int proxyPort) : this(proxyLocation, proxyPort, true) { }
        public ProxyConfig(string proxyLocation, int proxyPort, bool bypassLocal)
        {
            this._proxyLocation = proxyLocation;
            this._proxyPort = proxyPort;
            this._bypassLocal = bypassLocal;
            // Clamps the port into 1..65535: for example, 0 becomes 1 and 70000 becomes 65535.
            this._proxyPort = Math.Max(this._proxyPort, 1);
            this._proxyPort = Math.Min(this._proxyPort, 65535);
        }

        public string Location => this._proxyLocation;
        public int Port => this._proxyPort;
        public bool BypassLocal => this._bypassLocal;

        public static bool IsNullOrEmpty(ProxyConfig proxyConfig)
        {
            if (proxyConfig == null)
            {
                return true;
            }
            // Only the location decides emptiness; the port is not checked.
            if (string.IsNullOrEmpty(proxyConfig.Location))
            {
                return true;
            }
            return false;
        }
    }
}
