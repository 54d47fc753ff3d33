/*
 * License check result adding product code, latest version and an execution token to the status.
 */
namespace WelmeLio.Internal.Descriptor.OnlineV1
{
	public class LicenseCheckResponse : BaseResponse
	{
		public string ProductCode;
		public string LatestVersion;
		public string ExecutionToken;
	}
}
