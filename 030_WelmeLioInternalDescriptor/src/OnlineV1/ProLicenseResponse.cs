/*
 * License request result; it declares its own expired status string next to the license field.
 */
namespace WelmeLio.Internal.Descriptor.OnlineV1
{
	public class ProLicenseResponse : BaseResponse
	{
		public const string STS_ERR_EXPIRED = "ERR_EXPIRED";

		public string License;
	}
}
