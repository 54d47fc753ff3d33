/*
 * Result of a license fetch, holding a license string and two message strings.
 */
using WelmeLio.Core.Architecture.Interface;

namespace WelmeLio.Internal.Descriptor.OnlineV0
{
	public class FetchLicenseResponse : IResult
	{
		public string License;
		public string ErrorMessage;
		public string UserMessage;
	}
}
