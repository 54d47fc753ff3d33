/*
 * Common result base in OnlineV1: a status code string plus a message string.
 */
using WelmeLio.Core.Architecture.Interface;

namespace WelmeLio.Internal.Descriptor.OnlineV1
{
	public class BaseResponse : IResult
	{
		public string StatusCode;
		public string Message;
	}
}
