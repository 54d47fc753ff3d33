/*
 * Response adding a single License string to the base status fields.
 */
namespace WelmeLio.Internal.Descriptor.API.Model.OnlineV1
{
    public class EvaluationFetchResponse : BaseResponse
    {
        public string License;
    }
}
