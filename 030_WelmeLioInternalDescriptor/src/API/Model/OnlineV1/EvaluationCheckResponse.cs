/*
 * Response giving issue date, expiry date and days available, all as strings.
 */
namespace WelmeLio.Internal.Descriptor.API.Model.OnlineV1
{
    public class EvaluationCheckResponse : BaseResponse
    {
        public string DateIssued;
        public string DateExpires;
        public string DaysAvailable;
    }
}
