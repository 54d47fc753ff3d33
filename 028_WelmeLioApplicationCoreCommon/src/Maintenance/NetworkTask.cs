/*
 * Base class for maintenance tasks that make XML API calls through a proxy configuration.
 * Subclasses call OpenCall to create the current call object, use it, and then call CloseCall.
 * Abandon aborts whichever call is still held. All access to the call field is locked on
 * SyncObject, so a call is never aborted at the same moment it is replaced. After CloseCall,
 * abandoning has nothing to abort.
 */
using WelmeLio.Core.WEB.Direct.API;
using WelmeLio.Core.WEB.ProxyManager.Model;

namespace WelmeLio.ApplicationCore.Common.Maintenance
{
    /// <summary>
    /// Defines the base of all network calling tasks
    /// </summary>
    public abstract class NetworkTask : MaintenanceTask
    {
        private readonly string _strURL;
        private readonly ProxyConfig _proxyConfig;

        private APICallXML _xmlCallGet;

        protected NetworkTask(string strURL, ProxyConfig proxyConfig)
        {
            _strURL = strURL;
            _proxyConfig = proxyConfig;
        }

        #region Public Properties

        public string CallUrl{
            get { return _strURL; }
        }

        #endregion

        #region Public methods

        public override void Abandon()
        {
            AbandonCall();
        }

        #endregion

        #region Protected methods

        protected APICallXML OpenCall()
        {
            lock (SyncObject)
            {
                // Each OpenCall replaces any earlier call object without aborting it.
                _xmlCallGet = new APICallXML(20, _proxyConfig);
            }

            return _xmlCallGet;
        }

        protected void AbandonCall()
        {
            lock (SyncObject)
            {
                if (_xmlCallGet != null)
                {
                    _xmlCallGet.Abort();
                }
            }
        }

        protected void CloseCall()
        {
            lock (SyncObject)
            {
                _xmlCallGet = null;
            }
        }
        #endregion
    }
}
