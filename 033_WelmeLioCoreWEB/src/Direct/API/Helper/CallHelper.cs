using System;

namespace WelmeLio.Core.WEB.Direct.API.Helper
{
    public static class CallHelper
    {
        /// <summary>
        /// Makes the call, and again up to nRetryCount more times while it throws; the last error is
        /// passed on.
        /// </summary>
        public static TReply ExecuteRetry<TRequest, TReply>(APICallXML apiCall, string strMethod, string strURL, TRequest tRequest, int nRetryCount)
        {
            for (int nTry = 0; ; nTry++)
            {
                try
                {
                    return apiCall.Execute<TRequest, TReply>(strMethod, strURL, tRequest);
                }
                catch (Exception)
                {
                    if (nTry >= nRetryCount)
                        throw;
                }
            }
        }
    }
}
