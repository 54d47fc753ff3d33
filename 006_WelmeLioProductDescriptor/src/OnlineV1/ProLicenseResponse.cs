/*
 * License reply: the inherited StatusCode and Message, the License, and one extra expired status.
 */
using WelmeLio.Core.Architecture.Interface;

namespace WelmeLio.Product.Descriptor.OnlineV1
{
    public class ProLicenseResponse : BaseResponse
    {
        public const string STS_ERR_EXPIRED = "ERR_EXPIRED"; // special expired status

        public string License;
    }
}
