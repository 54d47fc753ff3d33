/*
 * Holds the status strings as compile-time constants, so callers compare a response status against
 * these fixed values.
 */
namespace WelmeLio.Internal.Descriptor.Constant
{
    public static class ResponseCodes
	{
		public const string STS_SUCESS = "SUCESS";
		public const string STS_EXP_LOCAL = "EXP_LOCAL";
		public const string STS_EXP_REMOTE = "EXP_REMOTE";
		public const string STS_ERR_LOCAL = "ERR_LOCAL";
		public const string STS_ERR_REMOTE = "ERR_REMOTE";
	}
}
