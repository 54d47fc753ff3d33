using System;
using WelmeLio.Core.WEB.ProxyManager.Model;
using WelmeLio.Core.WEB.Resource;

namespace WelmeLio.Core.WEB.Direct.API
{
    /// <summary>
    /// An XML web call (022's XmlCall) set up from a ProxyConfig; a null or empty config calls direct.
    /// </summary>
    public class APICallXML : XmlCall
    {
        public APICallXML(int nTimeOut, ProxyConfig proxyConfig) : base(nTimeOut)
        {
            if (!ProxyConfig.IsNullOrEmpty(proxyConfig))
            {
                ProxyLocation = new UriBuilder(proxyConfig.Location) { Port = proxyConfig.Port }.Uri.ToString();
                ProxyBypassLocal = proxyConfig.BypassLocal;
            }
        }

        /// <summary>
        /// Sends tRequest as XML and reads the XML reply. XmlCall only posts, so "POST" is the one
        /// method taken.
        /// </summary>
        public TReply Execute<TRequest, TReply>(string strMethod, string strURL, TRequest tRequest)
        {
            if (!string.Equals(strMethod, "POST", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("APICallXML: only POST calls are made, not " + strMethod);

            return Execute<TRequest, TReply>(strURL, tRequest);
        }
    }
}
