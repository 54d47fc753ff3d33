/*
 * Version check result with a latest version and the licensed and revoked flags.
 */
namespace WelmeLio.Internal.Descriptor.OnlineV1
{
	public class VersionResponse : BaseResponse
	{
		public string LatestVersion;
		public bool Licensed;
		public bool Revoked;
	}
}
