/*
 * Request with machine ID and product code on top of base fields.
 */
namespace WelmeLio.Internal.Descriptor.API.Model.OnlineV1
{
    public class EvaluationFetchRequest : BaseRequest
    {
        public string MachineID;
        public string ProductCode;
    }
}
