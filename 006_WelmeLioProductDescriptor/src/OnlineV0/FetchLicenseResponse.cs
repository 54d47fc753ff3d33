/*
 * Reply to a license request: the license string, or error and user messages.
 */
using WelmeLio.Core.Architecture.Interface;

namespace WelmeLio.Product.Descriptor.OnlineV0
{
    public class FetchLicenseResponse : IResult
    {
        public string License;
        public string ErrorMessage;
        public string UserMessage;
    }
}
