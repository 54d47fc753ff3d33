/*
 * Result of an error report, holding a latest version string and two message strings.
 */
using WelmeLio.Core.Architecture.Interface;

namespace WelmeLio.Internal.Descriptor.OnlineV0
{
	public class ErrorResponse : IResult
	{
		public string LatestVersion;
		public string ErrorMessage;
		public string UserMessage;
	}
}
