using System;

namespace WelmeLio.ApplicationCore.Boot.Product.Extensions
{
    /// <summary>
    /// The online licence, version and download service can't be reached from here: web calls go to
    /// the address in the WELMELIO_ONLINE_SERVICE environment setting, which defaults to this machine,
    /// never to the domain named in a licence.
    /// </summary>
    public static class OnlineServiceSetting
    {
        public const string SETTING_NAME = "WELMELIO_ONLINE_SERVICE";
        public const string DEFAULT_ADDRESS = "http://127.0.0.1:47110/";

        public static Uri Address
        {
            get
            {
                string strSetting = Environment.GetEnvironmentVariable(SETTING_NAME);

                return new Uri(string.IsNullOrWhiteSpace(strSetting) ? DEFAULT_ADDRESS : strSetting.TrimEnd('/') + "/");
            }
        }
    }
}
