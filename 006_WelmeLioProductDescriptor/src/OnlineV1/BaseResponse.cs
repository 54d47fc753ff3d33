using WelmeLio.Core.Architecture.Interface;

namespace WelmeLio.Product.Descriptor.OnlineV1
{
    /// <summary>
    /// Common status reply for the second protocol; StatusCode holds one of the STS_ values below.
    /// </summary>
    public class BaseResponse : IResult
    {
        /// <summary>
        /// The misspelt value is the literal exchanged with the service, so changing it breaks
        /// matching.
        /// </summary>
        public const string STS_SUCESS = "SUCESS"; // operation successful
        public const string STS_EXP_LOCAL = "EXP_LOCAL"; // product expires locally
        public const string STS_EXP_REMOTE = "EXP_REMOTE"; // product expilres remotely
        public const string STS_ERR_LOCAL = "ERR_LOCAL"; // error occured locally
        public const string STS_ERR_REMOTE = "ERR_REMOTE"; // error occured remotely

        public string StatusCode;
        public string Message;
    }
}
