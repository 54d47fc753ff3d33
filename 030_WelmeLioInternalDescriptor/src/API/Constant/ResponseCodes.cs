/*
 * String constants for response status values: one success code, plus remote, local and
 * not-available failure codes.
 */
namespace WelmeLio.Internal.Descriptor.API.Constant
{
    public static class ResponseCodes
    {
        public const string STS_SUCESS = "SUCESS";


        public const string STS_EXP_REMOTE  = "EXP_REMOTE";
        public const string STS_ERR_REMOTE  = "ERR_REMOTE";
        public const string STS_EXP_LOCAL = "EXP_LOCAL";
        public const string STS_ERR_NOT_AVAILABLE = "ERR_NOT_AVAILABLE";

    }
}
