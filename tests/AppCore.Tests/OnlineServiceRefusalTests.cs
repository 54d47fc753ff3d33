using System;
using System.Net;
using System.Net.Sockets;
using WelmeLio.ApplicationCore.Boot.Product.Extensions;
using WelmeLio.ApplicationCore.Boot.Product.Licensing;
using WelmeLio.Core.WEB.Direct.API;
using WelmeLio.Core.WEB.Direct.API.Helper;
using WelmeLio.Core.WEB.Excpetions;
using WelmeLio.Internal.Descriptor.API.Model.OnlineV1;
using WelmeLio.Stubs.OnlineLicenceService;
using Xunit;

namespace AppCore.Tests
{
    public class OnlineServiceRefusalTests
    {
        [Fact]
        public void VersionCheckIsRefusedByTheStandIn()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string prefix = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();

            string before = Environment.GetEnvironmentVariable(OnlineServiceSetting.SETTING_NAME);
            Environment.SetEnvironmentVariable(OnlineServiceSetting.SETTING_NAME, prefix);
            try
            {
                using (var standIn = new OnlineLicenceServiceStandIn(prefix))
                {
                    // An unsigned licence, as AppOnlineService.CheckVersion would take from the licence service.
                    License licence = License.FromCertificate("<License Version=\"2\"><ProductCode>DATA-CLNR</ProductCode></License>", false);
                    string url = licence.MakeProductWEBCallURL("CheckVersion", true);
                    Assert.StartsWith(prefix, url);

                    var enquiry = new VersionEnquiry { ProductCode = licence.ProductCode, VersionType = "Latest", LicenseID = licence.ID.ToString() };
                    VersionResponse response = null;
                    var error = Assert.Throws<XmlCallException>(() =>
                        response = CallHelper.ExecuteRetry<VersionEnquiry, VersionResponse>(new APICallXML(20, null), "POST", url, enquiry, 5));

                    Assert.Null(response);
                    Assert.Equal(HttpStatusCode.Forbidden, ((HttpWebResponse)((WebException)error.InnerException).Response).StatusCode);
                    Assert.Equal(6, standIn.Refused);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable(OnlineServiceSetting.SETTING_NAME, before);
            }
        }
    }
}
