/*
 * Reply to an error report, carrying the latest version and two message strings.
 */
using WelmeLio.Core.Architecture.Interface;

namespace WelmeLio.Product.Descriptor.OnlineV0
{
    public class ErrorResponse : IResult
    {
        public string LatestVersion;
        public string ErrorMessage;
        public string UserMessage;
    }
}
