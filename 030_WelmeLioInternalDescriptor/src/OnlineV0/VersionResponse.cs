/*
 * Result of a version check; the one-argument constructor builds an error result with an empty
 * latest version and an empty user message.
 */
using WelmeLio.Core.Architecture.Interface;

namespace WelmeLio.Internal.Descriptor.OnlineV0
{
	public class VersionResponse : IResult
	{
		public string LatestVersion;
		public string ErrorMessage;
		public string UserMessage;

		public VersionResponse()
		{
		}

		public VersionResponse(string strErrorMessage)
		{
			this.LatestVersion = string.Empty;
			this.ErrorMessage = strErrorMessage;
			this.UserMessage = string.Empty;
		}
	}
}
