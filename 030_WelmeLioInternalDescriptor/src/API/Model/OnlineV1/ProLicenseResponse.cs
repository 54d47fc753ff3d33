using System.Linq;

namespace WelmeLio.Internal.Descriptor.API.Model.OnlineV1
{
    /// <summary>Response from the server with a requested Pro license.</summary>
    public class ProLicenseResponse : BaseResponse
    {
        /// <summary>Status code returned when the evaluation for the specified product has expired.</summary>
        public const string STS_ERR_EXPIRED = "ERR_EXPIRED";

        /// <summary>License for the specified product.</summary>
        public string License;
    }
}
