/*
 * Reply to a version enquiry, built either empty for filling in or through the error constructor.
 */
using WelmeLio.Core.Architecture.Interface;


namespace WelmeLio.Product.Descriptor.OnlineV0
{
    public class VersionResponse : IResult
    {
        public string LatestVersion;
        public string ErrorMessage;
        public string UserMessage;

        public VersionResponse()
            :base()
        {
        }

        /// <summary>
        /// LatestVersion and UserMessage become empty strings rather than null, so only
        /// ErrorMessage carries content.
        /// </summary>
        public VersionResponse(string strErrorMessage)
        {
            LatestVersion = string.Empty;
            ErrorMessage = strErrorMessage;
            UserMessage = string.Empty;
        }
    }
}
